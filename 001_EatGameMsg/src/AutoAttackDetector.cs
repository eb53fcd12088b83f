using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auto attack client detector.
/// 自动攻击隐身扫描类
/// </summary>
public class AutoAttackDetector : MonoBehaviour {


	Charactor2D m_pOwner;

	float m_fAngle;
	float m_fRadius;


	// Use this for initialization
	void Start () {
		m_pOwner = GetComponent<Charactor2D> ();
		//扫描范围配置
		m_fAngle = (float)(double)GameUtil.m_pGeneralCfg["TurnTestingAngle"];
		m_fRadius = (float)(double)GameUtil.m_pGeneralCfg["TurnTestingDistance"];
		InvokeRepeating ("CheckFollowTarget", 0.2f, 0.2f);
	}

	// Update is called once per frame
	void Update () {

	}


	/// <summary>
	/// 检查自动追踪目标
	/// 
	/// 
	/// 
	/// 过滤对象有各种负面效果的、大小不在可隐身的、被普通攻击的
	/// 
	/// </summary>
	void CheckFollowTarget(){

		if (m_pOwner.IsAttacking ()) {
			return;
		}

		if (!m_pOwner.m_bCanMove || !m_pOwner.m_bCanUseSkill) {
			return;
		}

		//普通攻击的cd
		if (m_pOwner.CheckCanUseSkill (m_pOwner.GetSkillIdByIndex (0)) != null) {
			return;
		}

		//弱化的时候 搜索不到人
		if (GetComponent<Buff_13> ()) {
			return;
		}

		List<Charactor2D> dets = GameUtil.CheckInSightEnemy (m_pOwner, transform.position, m_fRadius, m_fAngle);
		if (dets.Count <= 0)
			return;

		//追逐目标
		m_pOwner.m_TrackingTarget = dets[0];
		//固定冲锋的ID 22110
		m_pOwner.UseSkill(22110);
	}


}
