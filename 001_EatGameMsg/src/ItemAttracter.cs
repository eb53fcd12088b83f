/*
 * Each frame moves the item toward its target. Once close enough, it gives the item's value to the
 * target as HP and EXP and removes the item.
 */
using UnityEngine;

/// <summary>
/// 物品吸附: pulls the item to the target, which eats it on arrival.
/// </summary>
public class ItemAttracter : MonoBehaviour
{
    public Charactor2D m_pTarget;
    public float m_fSpeed = 8f;
    public float m_fEatDistance = 0.3f;

    void Update()
    {
        if (!m_pTarget || m_pTarget.IsDead())
        {
            // Only this component is removed, so the item stays where it is.
            Destroy(this);
            return;
        }

        Vector3 dir = m_pTarget.transform.position - transform.position;
        dir.z = 0;
        float fStep = m_fSpeed * Time.deltaTime;
        // Adding the step keeps the last move from passing through the target.
        if (dir.magnitude > m_fEatDistance + fStep)
        {
            transform.position += dir.normalized * fStep;
            return;
        }

        int nValue = GetComponent<Item>().m_nValue;
        m_pTarget.AddHp(nValue, m_pTarget);
        m_pTarget.AddExp(nValue);
        Destroy(gameObject);
    }
}
