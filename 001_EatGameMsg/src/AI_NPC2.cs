/*
 * Drives a non-player Charactor2D. It wanders in a random direction that is re-rolled every
 * DIR_SWITCH_TIME seconds and scans for a nearby character every half second. Once a character is
 * locked, CloseToTarget repeatedly faces it and may start TurnToTarget, which casts the index-1
 * skill once the model faces the target. The lock ends on leaving CHECK_REDIUS, on a random
 * give-up roll, after LOCK_KEEP_TIME, or on death. Any character touching the model's AttackBox
 * triggers the index-0 skill through OnAttackTrigger, which Start wires up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// @file AI_NPC.cs
/// @brief 客户端NPC角色行为控制器
///

//! NPC行为AI
public class AI_NPC2 : MonoBehaviour {

	Charactor2D m_pOwner;
	Charactor2D m_pTarget;

	public float CHECK_REDIUS = 5.0f;
	public float TARGET_IN_SIGHT_TIME = 3.0f;
	public float DIR_SWITCH_TIME = 5.0f;
	public float LOCK_KEEP_TIME = 8.0f;

	float m_fLastDirTime;
	float m_fLastTargetTime;
	float m_fLastSkillTime;

	/// <summary>
	/// Handle of the running TurnToTarget coroutine. Non-null means a turn-then-cast is pending:
	/// CheckAndUseSkill will not start another, and a basic attack stops it.
	/// </summary>
	Coroutine m_pTurnCoroutine;

    private void Start()
    {
		m_pOwner = GetComponent<Charactor2D> ();

		//原地生成，改变朝向
		ChangeDir ();


        //武器碰撞盒子
        ColliderNotify pColliderNotify = m_pOwner.m_pModel.transform.Find("AttackBox").gameObject.AddComponent<ColliderNotify>();
        pColliderNotify.m_OnTriggerEnter = OnAttackTrigger;
		pColliderNotify.m_OnTriggerStay = OnAttackTrigger;
    }

	private void Update() {
		// Runs in this order: direction timer, target scan, lock timeout, death. When the owner is
		// not attacking, sprinting or hurt, MoveForward is fired on every such frame.
		CheckDirTime ();
		CheckTargetTime ();
		CheckLockTime ();
		CheckDead ();
		if (!m_pOwner.IsAttacking() && !m_pOwner.IsRunning() && !m_pOwner.IsHurt()) {
			m_pOwner.FireEvent(Charactor2D.eEventType.MoveForward, null);
		}
	}

	void CheckDead(){

		if (m_pOwner.m_nHp <= 0) {

			GameObject.Destroy (gameObject);
            NPCSpawner.m_pNpcList.Remove(m_pOwner);
        }
	}

	//方向定期判断
	void CheckDirTime(){

		// m_fLastDirTime starts at 0, so an NPC created after DIR_SWITCH_TIME seconds of play
		// re-rolls its direction on its first frame as well as in Start.
		if (Time.time - m_fLastDirTime < DIR_SWITCH_TIME)
			return;

		ChangeDir ();
		m_fLastDirTime = Time.time;
	}

	//目标判断定期检测
	void CheckTargetTime(){
		if (Time.time - m_fLastTargetTime < 0.5f) {
			return;
		}

		CheckTarget();
		m_fLastTargetTime = Time.time;
	}

	void CheckTarget(){

		if (m_pOwner.IsDead ()) {
			return;
		}

		if (m_pOwner.IsRunning()) {
			return;
		}

		if (m_pTarget) {
			return;
		}

		// Takes the first collider in the sphere whose parent chain holds a Charactor2D other than
		// the owner, so the owner's own colliders are passed over.
		Collider[] dets = Physics.OverlapSphere (transform.position, CHECK_REDIUS);
		foreach (Collider c in dets) {
			Charactor2D psc = c.GetComponentInParent<Charactor2D> ();
			if (psc && psc != m_pOwner) {
				m_pTarget = psc;
				// Repeats every TARGET_IN_SIGHT_TIME until CloseToTarget or a skill cancels it.
				InvokeRepeating ("CloseToTarget", TARGET_IN_SIGHT_TIME, TARGET_IN_SIGHT_TIME);
				// Starts the lock clock. CheckLockTime drops the target LOCK_KEEP_TIME seconds (8
				// by default) after this point, because this is the only place the file sets it.
				m_fLastSkillTime = Time.time;
				break;
			}
		}
	}

	void CheckLockTime(){

		if (m_pOwner.IsDead ()) {
			m_pTarget = null;
			CancelInvoke ("CloseToTarget");
			return;
		}

		if (!m_pTarget) {
			return;
		}
			
		if (Time.time - m_fLastSkillTime >LOCK_KEEP_TIME) {
			//超时 切换目标
			m_pTarget = null;
			CancelInvoke ("CloseToTarget");
			ChangeDir ();
		}

	}

	void CloseToTarget(){

		if (! m_pTarget) {
			CancelInvoke ("CloseToTarget");
			return;
		}

		if (Vector3.Distance (transform.position, m_pTarget.transform.position) > CHECK_REDIUS) {
			CancelInvoke ("CloseToTarget");
			m_pTarget = null;
			return;
		}

		//朝向敌人
		m_pOwner.m_vLastNoneZeroInput = m_pTarget.transform.position - transform.position;
		// Makes one roll per call. Below 0.3 (30%) it tries the skill, above 0.5 (about 50%) it
		// gives up and wanders, and between 0.3 and 0.5 (20%) it keeps the lock for the next
		// repeat.
		float random = Random.value;
		if (random < 0.3f) {
			CheckAndUseSkill ();
		} else if(random >0.5f){
			m_pTarget = null;
			CancelInvoke ("CloseToTarget");
			ChangeDir ();
		}
	}

	void CheckAndUseSkill(){
		//未超过隐藏大小时 不主动释放技能
		float scale = (float)(double)GameUtil.m_pHerosLevelCfg [m_pOwner.m_nProfession] [1]["size"];
		// The NPC only casts once its m_fSizeScale exceeds the "size" value read from the level
		// config for its profession at key 1. At or below that value the call does nothing.
		if (m_pOwner.m_fSizeScale <= scale)
			return;
		
		int nSkillId = m_pOwner.GetSkillIdByIndex (1);
		int nOpType = m_pOwner.GetSkillHandleType (nSkillId);
		if (nOpType == 1) {
			// A non-null result from CheckCanUseSkill means the skill cannot be used now, so the
			// repeating check keeps running.
			if (m_pOwner.CheckCanUseSkill (nSkillId)!=null) {
				return;
			}

			// Stops the repeat so CloseToTarget cannot roll again while the turn is in progress.
			CancelInvoke ("CloseToTarget");

			if (m_pTurnCoroutine == null) {
				m_pTurnCoroutine = StartCoroutine (TurnToTarget (nSkillId));
			}
		}
	}

	IEnumerator TurnToTarget(int skillId){
		float cosine = 0f;
		// Steers one frame at a time until the model's facing and the target direction are within
		// about 8 degrees (cosine 0.99). The facing is flattened to the XY plane before comparing.
		while (cosine < 0.99f) {
			if (!m_pTarget || !m_pOwner) {
				m_pTarget = null;
				m_pTurnCoroutine = null;
				yield break;
			}
			Vector3 curDir = m_pOwner.m_pModel.transform.right;
			curDir.z = 0f;
			curDir.Normalize ();
			Vector3 targetDir = (m_pTarget.transform.position - m_pOwner.transform.position).normalized;

			cosine = Vector3.Dot (curDir, targetDir);
			m_pOwner.m_vLastNoneZeroInput = targetDir;
			yield return null;
		}

		// The handle is cleared before casting so a later CheckAndUseSkill can start a new turn.
		// The target is released after the cast, which lets CheckTarget pick again.
		m_pTurnCoroutine = null;
		m_pOwner.UseSkill (skillId);
		m_pTarget = null;
	}

	void ChangeDir(){

		if (m_pOwner.IsDead ()) {
			return;
		}

		if (m_pTarget) {
			return;
		}

		//确定当前朝向
		Vector3 curDir = m_pOwner.m_pModel.transform.right;
		curDir.z = 0f;
		curDir.Normalize ();
		if (curDir == Vector3.zero) {
			curDir = Vector3.right;
		}
		//夹角
		float curAngle = GameUtil.FromToAngle(Vector3.right, curDir);

		//向某个随机方向走 
		float newAngle = Random.value  *360f + curAngle;
		// The heading is the current angle plus a uniform 0 to 360 degree offset, so any direction
		// can result. For example, facing 90 with a roll of 0.25 gives 180, which becomes the
		// vector (-1, 0, 0) below.
		newAngle = GameUtil.Clamp180 (newAngle);
		float newRadian = newAngle * Mathf.Deg2Rad;

		var newDirVec = new Vector3 (Mathf.Cos (newRadian), Mathf.Sin (newRadian), 0);

		// The facing input and the auto-walk direction both get the same unit vector.
		m_pOwner.m_vLastNoneZeroInput = newDirVec;
		m_pOwner.m_vAutoDir = newDirVec;
	}
		
    /// 触发碰撞盒
    void OnAttackTrigger(Collider other)
    {
        // Contacts from another attack box are ignored. Only colliders whose attached rigidbody
        // carries a Charactor2D count as hits.
        if (other.name == "AttackBox")
            return;

        if (other.attachedRigidbody == null)
            return;

        //受击判定居于碰撞盒而不是角色本身
        Charactor2D psc = other.attachedRigidbody.GetComponent<Charactor2D>();

        if (psc == null || psc == m_pOwner)
            return;

        
        if (!m_pOwner)
            return;

		if (m_pOwner.IsAttacking ()) {
			return;
		}

		if (psc.IsDead () || psc.m_nHp < 0) {
			return;
		}

		if (psc.m_bIsProtected) {
			return;
		}

		//击中目标后，需要清除冲刺buff 不会出现 同时播放两个动作
		if (m_pOwner.IsRunning ()){
			Buff_2[] buffs = GetComponents<Buff_2> ();
			foreach(Buff_2 b in buffs){
				b.RealDestroyMyself ();
			}
		}

        if (m_pOwner.m_bCanUseSkill)
        {
            m_pOwner.UseSkill(m_pOwner.GetSkillIdByIndex(0));
			// Cancels a pending turn-then-cast so the index-1 skill does not follow the basic
			// attack; m_pTarget is left as it is.
			if(m_pTurnCoroutine != null) {
				StopCoroutine (m_pTurnCoroutine);
				m_pTurnCoroutine = null;
			}
        }
    }
        
}
