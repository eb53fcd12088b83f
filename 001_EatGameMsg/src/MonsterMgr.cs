/*
 * Keeps the server's monsters by id. CreateNpc builds one from the hero config's model with the
 * server's name and HP, and NPCDead removes it. Moves and attacks only set the Monster's target
 * position and attack target. Ids that are not in the map are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 怪物管理: the server's monsters (1500-1503), each a Charactor2D run by Monster under this object.
/// </summary>
public class MonsterMgr : MySingleton<MonsterMgr>
{
    private Dictionary<int, Monster> m_pMonsters = new Dictionary<int, Monster>();

    /// <summary>
    /// nLength is the monster's HP as the server counts it.
    /// </summary>
    public void CreateNpc(int nId, Vector3 pos, int nTemplateId, string szName, int nLength)
    {
        // Any monster already under this id is removed first, so a repeated create leaves no
        // duplicate.
        NPCDead(nId);
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/Role/" + GameUtil.m_pHeroCfg[nTemplateId.ToString()]["model"]);
        go.transform.SetParent(transform, false);
        go.transform.position = pos;

        Charactor2D pRole = go.AddComponent<Charactor2D>();
        pRole.m_nRoleId = nId;
        // Only the model child and the objects below it go on the Enemy layer.
        GameUtil.SetLayer(go.transform.Find("model").gameObject, LayerMask.NameToLayer("Enemy"));
        pRole.Init(nTemplateId);
        pRole.SetName(szName);
        pRole.m_nHp = nLength;
        pRole.LifeChanged(true);

        Monster pMonster = go.AddComponent<Monster>();
        pMonster.TargetPos = pos;
        m_pMonsters[nId] = pMonster;
    }

    public void NPCDead(int nId)
    {
        Monster pMonster;
        if (m_pMonsters.TryGetValue(nId, out pMonster))
        {
            m_pMonsters.Remove(nId);
            if (pMonster)
            {
                Destroy(pMonster.gameObject);
            }
        }
    }

    public Charactor2D FindNpc(int nId)
    {
        Monster pMonster;
        // A destroyed Monster still in the map counts as absent.
        return m_pMonsters.TryGetValue(nId, out pMonster) && pMonster ? pMonster.m_pOwner : null;
    }

    public void OnMonsterMove(int nId, Vector3 pos)
    {
        Monster pMonster;
        if (m_pMonsters.TryGetValue(nId, out pMonster) && pMonster)
        {
            // The monster keeps its own z, so only x and y follow the server.
            pMonster.TargetPos = new Vector3(pos.x, pos.y, pMonster.transform.position.z);
        }
    }

    public void StartAttack(int nMonsterId, int nRoleId, float fHP)
    {
        Monster pMonster;
        if (m_pMonsters.TryGetValue(nMonsterId, out pMonster) && pMonster)
        {
            // The server's float HP is truncated, so 12.9 becomes 12.
            pMonster.m_pOwner.m_nHp = (int)fHP;
            // The target is looked up among the players first, then among the monsters.
            pMonster.AttackTarget = GameUtil.FindPlayer(nRoleId);
        }
    }
}
