using UnityEngine;

/// @file AttractTrigger.cs
/// @brief 范围吞噬脚本
///
//开始几秒因为太大 会一口直接能够吞掉
public class AttractTrigger : MonoBehaviour
{
	public Charactor2D m_Owner; // 该Prefab的父层控制脚本 Charactor2D.cs

	void Start(){
		m_Owner = GetComponentInParent<Charactor2D> ();
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	private void OnTriggerEnter(Collider other)
	{
		//必须是Charactor2D类型 并不能是自己
		if (!other.attachedRigidbody)
			return;

		Charactor2D psc = other.attachedRigidbody.GetComponent<Charactor2D>();
		if (!psc || psc ==m_Owner)
			return;

		//死亡/已死 无敌状态不可以 QTE技能不具备攻击能力 无视
		if (psc.IsDead () || psc.m_nHp < 0) {
			return;
		}
		if (psc.m_bIsProtected) {
			return;
		}
        
		//主角
		if (!(m_Owner is Charactor2D_My))
			return;

		// Example: at level 12 against level 8 the gap is 4, so it attacks; against level 7 the
		// gap is 5, so it swallows.
		if ((m_Owner.m_nLevel - psc.m_nLevel) < 5) {
			int nSkillId = m_Owner.GetSkillIdByIndex(0);
			if (m_Owner.CheckCanUseSkill(nSkillId)!=null) {
				return;
			}
			m_Owner.UseSkill(nSkillId);
		}else{ //满足条件的时候 直接吞噬
			BattleUtil.OnDamageSwallow(m_Owner,psc);
		}
	}
}
