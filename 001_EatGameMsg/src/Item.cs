using UnityEngine;

/// <summary>
/// 可吃的物品: what eating it adds to HP and EXP.
/// </summary>
public class Item : MonoBehaviour
{
    public int m_nValue = 1;
}
