/*
 * Every m_fInterval seconds, after a first second, tops this object's children up to m_nCount.
 * Each new fish is loaded from the hero config, named from the monster name config and given
 * AI_NPC2. The static list gathers NPCs across all spawners for sight checks, and it is cleared
 * when any spawner is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NPC刷新点: keeps m_nCount computer fish (AI_NPC2) alive as children of this object.
/// </summary>
public class NPCSpawner : MonoBehaviour
{
    public static List<Charactor2D> m_pNpcList = new List<Charactor2D>();

    public int m_nTemplateId = 1001;
    public int m_nCount = 2;
    public float m_fInterval = 5f;

    void Start()
    {
        InvokeRepeating("Spawn", 1f, m_fInterval);
    }

    void OnDestroy()
    {
        m_pNpcList.Clear();
    }

    void Spawn()
    {
        m_pNpcList.RemoveAll(npc => npc == null);
        // Children are counted, not the list, so any child of this object fills a slot.
        for (int i = transform.childCount; i < m_nCount; ++i)
        {
            SpawnNpc();
        }
    }

    void SpawnNpc()
    {
        GameObject go = AssetMgr.instance.LoadInstance("Prefabs/Role/" + GameUtil.m_pHeroCfg[m_nTemplateId.ToString()]["model"]);
        go.transform.SetParent(transform, false);
        Vector2 offset = Random.insideUnitCircle * 5f;
        go.transform.position = transform.position + new Vector3(offset.x, offset.y);

        Charactor2D pNpc = go.AddComponent<Charactor2D>();
        // Ids count down from -1 by the shared list's size at spawn time.
        pNpc.m_nRoleId = -1 - m_pNpcList.Count;
        GameUtil.SetLayer(go.transform.Find("model").gameObject, LayerMask.NameToLayer("Enemy"));
        pNpc.Init(m_nTemplateId);
        SetNpcName(pNpc);
        pNpc.LifeChanged(true);
        go.AddComponent<AI_NPC2>();
        m_pNpcList.Add(pNpc);
    }

    void SetNpcName(Charactor2D pNpc)
    {
        // Both name halves come from the same random config row.
        int n = Random.Range(0, GameUtil.m_pMonster_NameCfg.Count);
        pNpc.SetName((string)GameUtil.m_pMonster_NameCfg[n]["liftname"] + (string)GameUtil.m_pMonster_NameCfg[n]["rightname"]);
    }
}
