/*
 * Holds a fish's life stats and applies HP changes. Healing only raises HP. Damage clamps HP at
 * zero, tells the attacker of the hit, runs OnHurt, and tells the attacker of a kill when this hit
 * emptied HP. OnHurt fires Dead on a Charactor2D whose HP is gone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 生命体: HP/MP, level, name label, camp and role id of a fish; Charactor2D builds on it.
/// </summary>
public class LifeObj : MonoBehaviour
{
    public int m_nRoleId;
    public eCamp m_eCamp = eCamp.None;

    public int m_nHp;
    public int m_nMaxHp;
    public float m_fMp;
    public float m_fMaxMp;
    public int m_nLevel;

    public bool m_bVisable = true;
    public bool m_bUnbeatable;          //无敌
    public float m_fLastReliveTime;

    // 名字
    public Text m_pName;
    private string m_strName;

    public virtual void Init()
    {
        m_nLevel = 0;
        m_bUnbeatable = false;
        m_fLastReliveTime = Time.time;
    }

    protected virtual void Update()
    {
    }

    protected virtual void LateUpdate()
    {
    }

    //击中对方
    public virtual void OnHit()
    {
    }

    //受到攻击; the hit that empties HP kills
    public virtual void OnHurt(Charactor2D pAttacker)
    {
        Charactor2D self = this as Charactor2D;
        if (m_nHp <= 0 && self && !self.IsDead())
        {
            self.FireEvent(Charactor2D.eEventType.Dead);
        }
    }

    //杀死对方
    public virtual void OnKill()
    {
    }

    protected virtual void Show(bool needShow)
    {
        m_bVisable = needShow;
    }

    /// <summary>
    /// HP never drops below 0; an unbeatable one takes no damage from others.
    /// </summary>
    public virtual void AddHp(int nHp, Charactor2D pAttacker)
    {
        // The unbeatable guard skips only damage from another attacker; self-damage and damage
        // with no attacker still apply.
        if (nHp < 0 && m_bUnbeatable && pAttacker != null && pAttacker != this)
        {
            return;
        }
        // Read before the change, so a kill is counted once: a fish already at 0 HP that is hit
        // again gives no second OnKill.
        bool bAlive = m_nHp > 0;
        // For example, 5 HP and -8 gives 0, not -3.
        m_nHp = Mathf.Max(0, m_nHp + nHp);
        if (nHp >= 0)
        {
            return;
        }
        if (pAttacker && pAttacker != this)
        {
            pAttacker.OnHit();
        }
        OnHurt(pAttacker);
        if (bAlive && m_nHp <= 0 && pAttacker && pAttacker != this)
        {
            pAttacker.OnKill();
        }
    }

    public void AddMp(float fMp)
    {
        m_fMp = Mathf.Clamp(m_fMp + fMp, 0, m_fMaxMp);
    }

    public virtual void SetLevel(int lv)
    {
        m_nLevel = lv;
    }

    public void SetName(string strName)
    {
        m_strName = strName;
        // The label is looked up once, on a direct child called name, and kept. If there is none,
        // the name is only stored.
        if (!m_pName)
        {
            Transform label = transform.Find("name");
            m_pName = label ? label.GetComponent<Text>() : null;
        }
        if (m_pName)
        {
            m_pName.text = strName;
        }
    }

    public string GetName()
    {
        return m_strName;
    }

    public void SetNameVisiable(bool bVisiable)
    {
        if (m_pName)
        {
            m_pName.gameObject.SetActive(bVisiable);
        }
    }
}
