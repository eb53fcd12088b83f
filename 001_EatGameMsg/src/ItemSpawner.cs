/*
 * Every m_fInterval seconds, starting at once, drops destroyed items and loads new ones at random
 * points within m_fRadius until m_nCount are held.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品刷新点: keeps m_nCount items scattered around itself, replacing the eaten ones.
/// </summary>
public class ItemSpawner : MonoBehaviour
{
    public string m_strItemPrefab = "Prefabs/Item/item";
    public int m_nCount = 8;
    public float m_fRadius = 3f;
    public float m_fInterval = 2f;

    private List<GameObject> m_pItems = new List<GameObject>();

    void Start()
    {
        InvokeRepeating("Spawn", 0f, m_fInterval);
    }

    void Spawn()
    {
        // Destroyed Unity objects compare equal to null, so eaten items free their slots here.
        m_pItems.RemoveAll(item => item == null);
        while (m_pItems.Count < m_nCount)
        {
            GameObject item = AssetMgr.instance.LoadInstance(m_strItemPrefab);
            item.transform.SetParent(transform, false);
            Vector2 offset = Random.insideUnitCircle * m_fRadius;
            // The world position is set after parenting, so the spawner's scale does not stretch
            // the offset.
            item.transform.position = transform.position + new Vector3(offset.x, offset.y);
            m_pItems.Add(item);
        }
    }
}
