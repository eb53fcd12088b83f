/*
 * Monster AI for a Charactor2D. Without an attack target it walks to TargetPos, then keeps
 * stepping along its last heading; with one, it chases the target unless that target is protected.
 * The model's AttackBox records contacts with the target in the owner's m_AttackTargetList. The
 * first contact starts an m_fDelayTime wait before the index-0 skill. FinishUseSkill, hooked as
 * the owner's skill-finished callback, deals the damage and resets the wait. Awake does all the
 * wiring, so the owner and its AttackBox child must exist by then.
 */
using System.Collections.Generic;
using UnityEngine;

class Monster : MonoBehaviour
{
    //AI行为
    private Charactor2D m_pAttackTarget;                    //AI攻击目标
    private Vector3     m_vTargetPos = Vector3.zero;        //生成 移动目标

    private float       m_fStartAttackTime;                 //开始攻击的时间点
    public float        m_fDelayTime;                       //接触目标后延迟间隔

    private Vector3     m_vLastDir = Vector3.zero;          //上一次行走位置

    /// <summary>
    /// Time of the first contact with the target; 0 means no contact is being timed.
    /// </summary>
    private float       m_fCollisionStartTime;              //碰撞触发开启时间
    private bool        m_bHasApproach;                     //是否紧靠目标


	public Charactor2D m_pOwner;
	private float m_fLastAttackTime;

    public Charactor2D AttackTarget
    {
        set
        {
            m_pAttackTarget = value;
            m_fStartAttackTime = Time.time;
        }
    }

    void Awake()
    {
		//AI行为角色
		m_pOwner = GetComponent<Charactor2D>();
        m_pOwner.m_vAutoDir = Vector3.zero;
        
        //武器碰撞盒子
        ColliderNotify pColliderNotify = m_pOwner.m_pModel.transform.Find("AttackBox").gameObject.AddComponent<ColliderNotify>();
        pColliderNotify.m_OnTriggerEnter = OnAttackTrigger;
		pColliderNotify.m_OnTriggerStay = OnAttackTrigger;
        pColliderNotify.m_OnTriggerExit = OnAttackExit;

        //技能运行完后的回调
        m_pOwner.m_OnFinishUseSkill = FinishUseSkill;
    }

    public Vector3 TargetPos
    {
        get { return m_vTargetPos; }
        // Assigning a destination starts moving at once, clears the approach latch and drops any
        // attack target.
        set
        {
            m_vTargetPos = value;
            m_pOwner.Move(m_vTargetPos);
            m_bHasApproach = false;
            m_pAttackTarget = null;
        }
    }

	// Update is called once per frame
	void Update () {

        if (!m_pAttackTarget)
        {
            //有可能怪物根本不需要移动 也就是初始运动目标点和出生点是一样的
            if (!m_pOwner.IsAttacking() && m_pOwner.m_bCanMove)
            {
                // Walks toward the destination until within 0.5 units. After that m_bHasApproach
                // latches, and each frame aims one unit ahead along the last heading: heading
                // (1,0,0) from (3,2,0) moves toward (4,2,0). If the monster spawned on the target,
                // m_vLastDir is zero and it moves toward its own position.
                if (Vector3.Distance(m_vTargetPos, transform.position) > 0.5f && !m_bHasApproach)
                {
                    m_pOwner.Move(m_vTargetPos);
                    m_vLastDir = (m_vTargetPos - transform.position).normalized;
                }
                else
                {
                    m_bHasApproach = true;
                    m_pOwner.Move(transform.position + m_vLastDir);
                }
            }
		}
		else
		{
			if (m_pOwner.m_bCanMove) {
				// A protected target is dropped entirely rather than waited for.
				if (!m_pAttackTarget.m_bIsProtected) {//在出生保护过程中 持续不再追踪
					m_pOwner.Move(m_pAttackTarget.transform.position);
				} else {
					m_pAttackTarget = null;
				}
			}
		}

		// Fires MoveForward only when the owner is not attacking, sprinting, hurt or moving.
		if (!m_pOwner.IsAttacking() && !m_pOwner.IsRunning() && !m_pOwner.IsHurt() && !m_pOwner.IsMoving()) {
			m_pOwner.FireEvent(Charactor2D.eEventType.MoveForward, null);
		}



        CheckTargetValid();
    }


    //主要修正所有目标的状态是否有效
    void CheckTargetValid() {

        // Iterates backwards so RemoveAt does not skip the next entry. Null or destroyed entries
        // are removed, as are dead targets with hp at or below 0.
        for (int i = m_pOwner.m_AttackTargetList.Count - 1; i >= 0;--i) {
            Charactor2D pTarget = m_pOwner.m_AttackTargetList[i];
            if (pTarget != null)
            {
                //对方是否已死
                if (pTarget.IsDead () || pTarget.m_nHp <= 0)
                {
                    m_pOwner.m_AttackTargetList.RemoveAt(i);
                }
            }
            else
            {
                m_pOwner.m_AttackTargetList.RemoveAt(i);
            }
        }
    }
        
    void OnAttackTrigger(Collider other)
    {
        if (!m_pAttackTarget)//模型正确
            return;
        //怪物的碰撞判定直接是角色本身
        Charactor2D psc =  other.GetComponentInParent<Charactor2D>();

        // psc comes from the collider's parents, while OnAttackExit resolves the character through
        // the attached rigidbody.
        if (!psc)
            return;
        
        if (psc != m_pAttackTarget)
            return;

        if (!m_pOwner.m_AttackTargetList.Contains(psc))
        {
            m_pOwner.m_AttackTargetList.Add(psc);
        }
        
        // For example, with m_fDelayTime 0.5 and first contact at t=10, a contact at 10.3 does
        // nothing. From 10.5 on, the skill fires if the owner is not attacking and
        // CheckCanUseSkill returns null.
        if (m_fCollisionStartTime <= 0f)
        {
            m_fCollisionStartTime = Time.time;
            return;   //---怪物的必须延迟一下再攻击
        }

        if (Time.time - m_fCollisionStartTime < m_fDelayTime)
        {
            return;   //---怪物的必须延迟一下再攻击
        }

        if (!m_pOwner.IsAttacking())
        {
            int skillId = m_pOwner.GetSkillIdByIndex(0);
			if (m_pOwner.CheckCanUseSkill(skillId)!=null) {
				return;
			}
            m_pOwner.UseSkill(skillId);
        }
    }
    
    void FinishUseSkill(int nSkillId)
    {
        // Damage is dealt only when targets were collected and the owner reports none applied yet.
        if (m_pOwner.m_AttackTargetList.Count > 0 && !m_pOwner.IsApplyedDamage())
        {
			int nDamadeBaes = m_pOwner.GetSkillDamage(nSkillId);
            for (int i = m_pOwner.m_AttackTargetList.Count - 1; i >= 0; --i)
            {
                Charactor2D pTarget = m_pOwner.m_AttackTargetList[i];
                if (!pTarget)
                {
                    // Destroyed targets are pruned in the same backward pass.
                    m_pOwner.m_AttackTargetList.RemoveAt(i);
                    continue;
                }

				if(nDamadeBaes>0)
                	BattleUtil.OnDamage(m_pOwner, pTarget, nDamadeBaes);
            }

            // With no positive damage the list is kept, but the contact timer is still reset
            // below.
            if (nDamadeBaes > 0)
            {
                m_pOwner.m_AttackTargetList.Clear();
            }

            //重置碰撞检测时间
            m_fCollisionStartTime = 0;
        }
    }

    void OnAttackExit(Collider other)
    {
        if (!other.attachedRigidbody)
            return;

        Charactor2D psc = other.attachedRigidbody.GetComponent<Charactor2D>();

        if (!psc)
            return;


        if (m_pOwner.m_AttackTargetList.Contains(psc))
        {
            m_pOwner.m_AttackTargetList.Remove(psc);
        }

        //没有目标了 重置碰撞检测时间
        if (m_pOwner.m_AttackTargetList.Count == 0)
        {
            // Resetting here makes a re-entering target wait m_fDelayTime again.
            m_fCollisionStartTime = 0;
        }
    }
}
