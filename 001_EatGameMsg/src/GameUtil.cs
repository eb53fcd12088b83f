using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 游戏工具: the players of the battle, the configs ConfigMgr loads, and the small helpers the game calls.
/// </summary>
public class GameUtil
{
    // 配置
    public static JsonData m_pGeneralCfg;
    public static JsonData m_pHeroCfg;
    public static JsonData m_pSkillCfg;
    public static JsonData m_pBuffCfg;
    public static JsonData m_pMonster_NameCfg;
    public static JsonData m_pInvaildNameCfg;
    // 职业 -> 等级(1..Count) -> 英雄配置
    public static Dictionary<int, Dictionary<int, JsonData>> m_pHerosLevelCfg = new Dictionary<int, Dictionary<int, JsonData>>();

    // 战斗中的玩家
    public static List<Charactor2D> m_CharList = new List<Charactor2D>();

    public static List<Charactor2D> GetAllPlayer()
    {
        m_CharList.RemoveAll(c => c == null);
        return m_CharList;
    }

    public static Charactor2D FindPlayer(int nRoleId)
    {
        foreach (Charactor2D c in GetAllPlayer())
        {
            if (c.m_nRoleId == nRoleId)
            {
                return c;
            }
        }
        // 服务器的怪物 answer to their ids too (a 1181 names them as attacker or target)
        MonsterMgr pMgr = MonsterMgr.instance;
        return pMgr ? pMgr.FindNpc(nRoleId) : null;
    }

    public static void ClearAllPlayers()
    {
        foreach (Charactor2D c in GetAllPlayer())
        {
            UnityEngine.Object.Destroy(c.gameObject);
        }
        m_CharList.Clear();
    }

    /// <summary>
    /// 按经验排名, highest first
    /// </summary>
    public static Charactor2D[] GetRankingByExp()
    {
        List<Charactor2D> list = new List<Charactor2D>(GetAllPlayer());
        list.Sort((a, b) => b.m_nExp.CompareTo(a.m_nExp));
        return list.ToArray();
    }

    /// <summary>
    /// Signed angle in degrees (-180..180] turning from one direction to the other in the x/y plane.
    /// </summary>
    public static float FromToAngle(Vector3 from, Vector3 to)
    {
        return Clamp180((Mathf.Atan2(to.y, to.x) - Mathf.Atan2(from.y, from.x)) * Mathf.Rad2Deg);
    }

    public static float Clamp180(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle <= -180f)
        {
            angle += 360f;
        }
        return angle;
    }

    /// <summary>
    /// 限制在场景内: the arena is SceneWidth x SceneHeight around the origin.
    /// </summary>
    public static Vector3 ClampInScene(Vector3 pos)
    {
        float halfW = (float)(double)m_pGeneralCfg["SceneWidth"] / 2f;
        float halfH = (float)(double)m_pGeneralCfg["SceneHeight"] / 2f;
        return new Vector3(Mathf.Clamp(pos.x, -halfW, halfW), Mathf.Clamp(pos.y, -halfH, halfH), pos.z);
    }

    /// <summary>
    /// World scale of a transform (x axis).
    /// </summary>
    public static float GetScale(Transform t)
    {
        float scale = 1f;
        for (; t != null; t = t.parent)
        {
            scale *= t.localScale.x;
        }
        return scale;
    }

    /// <summary>
    /// An offset given facing right, turned to face dir.
    /// </summary>
    public static Vector3 GetRealOffset(Vector3 offset, Vector3 dir)
    {
        return Quaternion.Euler(0, 0, FromToAngle(Vector3.right, dir)) * offset;
    }

    public static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// 世界坐标转UI坐标, relative to the centre of the canvas.
    /// </summary>
    public static Vector3 WorldToUIPoint(Canvas canvas, Vector3 worldPos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        return new Vector3(screen.x - Screen.width / 2f, screen.y - Screen.height / 2f, 0);
    }

    public static Vector3 WorldToScreenPos0To1(Vector3 worldPos)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(worldPos);
        return new Vector3(screen.x / Screen.width, screen.y / Screen.height, 0);
    }

    /// <summary>
    /// 视野内的敌人: living, unprotected players within radius of from (the owner's position when not given)
    /// and within angle/2 of the owner's facing, with their distance.
    /// </summary>
    public static Dictionary<Charactor2D, float> CheckInSightEnemy(Charactor2D pOwner, List<Charactor2D> players, float radius, float angle, Vector3? from = null)
    {
        Dictionary<Charactor2D, float> ret = new Dictionary<Charactor2D, float>();
        foreach (Charactor2D c in players)
        {
            if (!c || c == pOwner || c.IsDead() || c.m_bIsProtected)
            {
                continue;
            }
            Vector3 dir = c.transform.position - (from ?? pOwner.transform.position);
            dir.z = 0;
            if (dir.magnitude <= radius && Mathf.Abs(FromToAngle(pOwner.m_vCurrentDir, dir)) <= angle / 2f)
            {
                ret[c] = dir.magnitude;
            }
        }
        return ret;
    }

    /// <summary>
    /// The players and NPCs in sight of pos, nearest first.
    /// </summary>
    public static List<Charactor2D> CheckInSightEnemy(Charactor2D pOwner, Vector3 pos, float radius, float angle)
    {
        List<Charactor2D> all = new List<Charactor2D>(GetAllPlayer());
        all.AddRange(NPCSpawner.m_pNpcList);
        Dictionary<Charactor2D, float> inSight = CheckInSightEnemy(pOwner, all, radius, angle, pos);
        List<Charactor2D> ret = new List<Charactor2D>(inSight.Keys);
        ret.Sort((a, b) => inSight[a].CompareTo(inSight[b]));
        return ret;
    }

    public static void SafePlaySound(string strName)
    {
        if (string.IsNullOrEmpty(strName))
        {
            return;
        }
        AudioClip clip = AssetMgr.instance.LoadRes("Sounds/" + strName, typeof(AudioClip)) as AudioClip;
        if (clip)
        {
            AudioSource.PlayClipAtPoint(clip, Camera.main ? Camera.main.transform.position : Vector3.zero);
        }
    }

    public static int GetTimeStamp()
    {
        return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
    }

    public static double GetMillisecond()
    {
        return DateTime.Now.Ticks / (double)TimeSpan.TicksPerMillisecond;
    }

    /// <summary>
    /// mm:ss
    /// </summary>
    public static string GetTimeFormat(float fSeconds)
    {
        int nSeconds = (int)Mathf.Clamp(fSeconds, 0f, 5999f);
        return string.Format("{0:D2}:{1:D2}", nSeconds / 60, nSeconds % 60);
    }

    public static void DOTweenScale(GameObject go, Vector3 scale, float t)
    {
        go.transform.DOScale(scale, t);
    }

    public static bool CheckMouseOnUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            SetLayer(go.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// 玩家行为统计
    /// </summary>
    public static void OnPlayerEvent(string strEventId)
    {
        DCEvent.onEvent("PlayerEvent", strEventId);
    }

    /// <summary>
    /// 断线: tells the player and goes back to the server choice.
    /// </summary>
    public static void OnDisconnect()
    {
        UITips.Instance().Show("与服务器断开连接");
        UILoading.LoadNewScene("GameStart");
    }
}
