/*
 * Each frame makes a UI dot the first time a player is seen: green for Charactor2D_My, red for the
 * rest. It places each dot at the player's world x/y times m_fMapScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 小地图: a dot for each player, placed by its position in the arena.
/// </summary>
public class MiniMap : MySingleton<MiniMap>
{
    public float m_fMapScale = 2f;
    private Dictionary<Charactor2D, GameObject> m_pPoints = new Dictionary<Charactor2D, GameObject>();

    void Update()
    {
        foreach (Charactor2D pRole in GameUtil.GetAllPlayer())
        {
            GameObject point;
            if (!m_pPoints.TryGetValue(pRole, out point))
            {
                point = new GameObject("point_" + pRole.m_nRoleId);
                point.AddComponent<Image>().color = pRole is Charactor2D_My ? Color.green : Color.red;
                point.transform.SetParent(transform, false);
                m_pPoints[pRole] = point;
            }
            // For example, a player at (3, -1.5) with scale 2 sits at (6, -3) from this object's
            // pivot.
            point.transform.localPosition = new Vector3(pRole.transform.position.x, pRole.transform.position.y) * m_fMapScale;
        }
    }

    /// <summary>
    /// Update never removes dots, so a player's dot stays until ClearPlayer is called for it.
    /// </summary>
    public void ClearPlayer(Charactor2D pRole)
    {
        GameObject point;
        if (m_pPoints.TryGetValue(pRole, out point))
        {
            Destroy(point);
            m_pPoints.Remove(pRole);
        }
    }
}
