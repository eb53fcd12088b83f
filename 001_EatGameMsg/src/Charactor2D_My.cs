/*
 * Drives the locally controlled character. Each frame it reads joystick or auto-direction input,
 * moves, chases an attack target and fires motion events. It sends player info over the network on
 * a 1/15 s timer, on input change, on hp loss and on death. An attack trigger sphere fills
 * m_AttackTargetList through ColliderNotify callbacks; CheckTargetVaild prunes that list and
 * OnFinishUseSkill spends it through BattleUtil.OnDamage. Init must run first, since it creates
 * the UI bars, the camera reference and the collider hookups that later methods use.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

public class Charactor2D_My : Charactor2D
{
    /// <summary>
    /// While set, TrackingTarget skips chasing during an attack. The flag is cleared whenever the
    /// character is not attacking.
    /// </summary>
    private bool m_bAutoAttack;
    public Transform m_pPower;
    public Image m_pPowerContent;
    private Image m_pAttackCD;
    private Camera m_pMainCamera;
    public SphereCollider m_pAttackBox;
    private MyFollowTarget m_MyFollowTarget;
    private JsonData pBuffCfg;
    private JsonData m_pCurrentRoleCfg;
    /// <summary>
    /// The fan angle and radius for the sight check come from the buff config in GetConfig. Both
    /// stay 0 until that method runs.
    /// </summary>
    private float m_fAngle;
    private float m_fRadius;
    /// <summary>
    /// Holds the position recorded at each periodic sync in AutoSyncPos.
    /// </summary>
    private Vector3 m_OldPos = Vector3.zero;
    private Vector3 m_vPos = Vector3.zero;
    /// <summary>
    /// Init fills this with every ItemSpawner object in the scene. CheckGridVisiable then shows or
    /// hides each one by distance.
    /// </summary>
    public List<GameObject> m_GridObjList = new List<GameObject>();
    /// <summary>
    /// Holds the last value read from GetInput. When the input changes, Update sends an extra sync
    /// right away.
    /// </summary>
    private Vector2 m_LastInput = Vector2.zero;

    /// <summary>
    /// Init starts this on a repeating timer about 15 times a second. These sends come on top of
    /// the ones triggered by events.
    /// </summary>
    private void AutoSyncPos()
    {
        this.m_OldPos = base.transform.position;
        NetMsg_Game.SendPlayerInfo(this, false);
    }

    /// <summary>
    /// Each spawner is shown within 10 units of the player and hidden farther away.
    /// </summary>
    private void CheckGridVisiable()
    {
        foreach (GameObject gridObj in this.m_GridObjList)
        {
            bool visible = true;
            float distance = Vector3.Distance(base.transform.position, gridObj.transform.position);
            if (distance > 10f)
            {
                visible = false;
            }
            if (visible != gridObj.activeSelf)
            {
                gridObj.SetActive(visible);
            }
        }
    }

    public override void Init(int nTemplateId)
    {
        base.Init(nTemplateId);
        // The method is named as a string, so renaming AutoSyncPos would silently stop the
        // periodic sync. The timer starts with no initial delay.
        base.InvokeRepeating("AutoSyncPos", 0f, 0.066666669f);
        if (!this.m_pAttackBox)
        {
            // Expects the model to have a child named AttackBox with a SphereCollider. If there is
            // none, Find returns null and this line throws.
            this.m_pAttackBox = m_pModel.transform.Find("AttackBox").GetComponent<SphereCollider>();
        }
        ColliderNotify notify = this.m_pAttackBox.GetComponent<ColliderNotify>();
        if (!notify)
        {
            notify = this.m_pAttackBox.gameObject.AddComponent<ColliderNotify>();
        }
        // Both Enter and Stay add the collider to the target list. As a result, a target still
        // inside the sphere is added again after the list is cleared.
        notify.m_OnTriggerEnter = new Action<Collider>(this.OnAttackTrigger);
        notify.m_OnTriggerStay = new Action<Collider>(this.OnAttackTrigger);
        notify.m_OnTriggerExit = new Action<Collider>(this.OnAttackExit);
        if (!this.m_pPower)
        {
            // The UI bars are created only when missing, so a repeated Init keeps the existing
            // ones.
            this.m_pPower = AssetMgr.instance.LoadInstance("Prefabs/UI/power").transform;
            this.m_pPower.SetParent(MySingleton<UIBattle>.instance.transform, false);
            this.m_pPowerContent = this.m_pPower.GetChild(0).GetComponent<Image>();
        }
        if (!this.m_pAttackCD)
        {
            Transform attackCD = AssetMgr.instance.LoadInstance("Prefabs/UI/canattack").transform;
            attackCD.SetParent(MySingleton<UIBattle>.instance.transform, false);
            this.m_pAttackCD = attackCD.GetChild(0).GetComponent<Image>();
        }
        // A leading slash makes Find search from the scene root, so a root object named Main
        // Camera with a Camera component must exist.
        this.m_pMainCamera = base.transform.Find("/Main Camera").GetComponent<Camera>();
        MySingleton<UIBattle>.instance.RefreshSkillBtns();
        MySingleton<UIBattle>.instance.RefreshRankList();
        // The auto-attack component is added only when slot 0 holds a skill id above zero, and
        // never twice.
        if (!base.GetComponent<AutoAttackDetector>() && base.GetSkillIdByIndex(0) > 0)
        {
            base.gameObject.AddComponent<AutoAttackDetector>();
        }
        ItemSpawner[] spawners = UnityEngine.Object.FindObjectsOfType<ItemSpawner>();
        for (int i = 0; i < spawners.Length; i++)
        {
            ItemSpawner itemSpawner = spawners[i];
            this.m_GridObjList.Add(itemSpawner.gameObject);
        }
    }

    protected override void OnEventAttack(object arg)
    {
        base.OnEventAttack(arg);
    }

    public override void OnFinishUseSkill(int nSkillId)
    {
        base.OnFinishUseSkill(nSkillId);
        // m_bApplyedDamage keeps damage from being applied twice for the same finish. It is set
        // here and never cleared in this class.
        if (this.m_AttackTargetList.Count > 0 && !this.m_bApplyedDamage)
        {
            this.m_bApplyedDamage = true;
            int skillDamage = this.GetSkillDamage(nSkillId);
            // The loop walks backwards so that RemoveAt on destroyed targets does not skip the
            // next entry.
            for (int i = this.m_AttackTargetList.Count - 1; i >= 0; i--)
            {
                Charactor2D target = this.m_AttackTargetList[i];
                if (!target)
                {
                    this.m_AttackTargetList.RemoveAt(i);
                }
                else
                {
                    if (skillDamage > 0)
                    {
                        BattleUtil.OnDamage(this, target, skillDamage);
                    }
                }
            }
            // With zero damage the list is kept, so its targets are still there for the next
            // skill.
            if (skillDamage > 0)
            {
                this.m_AttackTargetList.Clear();
            }
        }
    }

    /// <summary>
    /// Removes the character whose rigidbody left the attack sphere. Colliders without an attached
    /// rigidbody are ignored.
    /// </summary>
    private void OnAttackExit(Collider other)
    {
        if (!other.attachedRigidbody)
        {
            return;
        }
        Charactor2D target = other.attachedRigidbody.GetComponent<Charactor2D>();
        if (!target)
        {
            return;
        }
        if (this.m_AttackTargetList.Contains(target))
        {
            this.m_AttackTargetList.Remove(target);
        }
    }

    /// <summary>
    /// Drops null, dead or zero-hp targets. It walks backwards for the same reason as
    /// OnFinishUseSkill.
    /// </summary>
    private void CheckTargetVaild()
    {
        for (int i = this.m_AttackTargetList.Count - 1; i >= 0; i--)
        {
            Charactor2D target = this.m_AttackTargetList[i];
            // Charactor2D is a component, so this comparison uses Unity's overloaded operator and
            // treats destroyed objects as null too.
            if (target != null)
            {
                if (target.IsDead() || target.m_nHp <= 0)
                {
                    this.m_AttackTargetList.RemoveAt(i);
                }
            }
            else
            {
                this.m_AttackTargetList.RemoveAt(i);
            }
        }
    }

    private void OnAttackTrigger(Collider other)
    {
        // Colliders named AttackBox are ignored, so other attack spheres never register; only body
        // colliders become targets.
        if (other.name == "AttackBox")
        {
            return;
        }
        if (other.attachedRigidbody == null)
        {
            return;
        }
        Charactor2D target = other.attachedRigidbody.GetComponent<Charactor2D>();
        // The target == this check stops the character's own body, overlapping its own attack
        // sphere, from becoming a target.
        if (target == null || target == this)
        {
            return;
        }
        if (!this.m_AttackTargetList.Contains(target))
        {
            this.m_AttackTargetList.Add(target);
        }
        this.CheckTargetVaild();
        // Outside an attack, the newest contact becomes the tracking target. This happens even
        // when a protection flag then cancels the steps that follow.
        if (!this.IsAttacking())
        {
            this.m_TrackingTarget = target;
            if (target.m_bIsProtected || this.m_bIsProtected)
            {
                return;
            }
            // Running into a target ends the sprint: every Buff_2 on this object is destroyed and
            // the character goes idle.
            if (this.IsRunning())
            {
                Buff_2[] sprintBuffs = base.GetComponents<Buff_2>();
                for (int i = 0; i < sprintBuffs.Length; i++)
                {
                    Buff_2 sprintBuff = sprintBuffs[i];
                    sprintBuff.RealDestroyMyself();
                }
                this.ChangeMotionState(Charactor2D.eMotionState.Idle);
            }
            // Clearing m_vAutoDir ends the auto-movement that CheckAutoDir started from the last
            // input.
            if (this.m_vAutoDir != Vector2.zero)
            {
                this.m_vAutoDir = Vector2.zero;
            }
        }
    }

    public override void OnHit()
    {
        base.OnHit();
    }

    public override void OnKill()
    {
        base.OnKill();
    }

    /// <summary>
    /// Joystick axes win when they are nonzero. When they are zero, or movement is disabled, the
    /// stored auto direction is returned instead. e.g. joystick (0,0) with auto (1,0) gives (1,0),
    /// and the auto direction is returned even when m_bCanMove is false.
    /// </summary>
    public Vector2 CalcInput()
    {
        float horizontal = ETCInput.GetAxis("Horizontal");
        float vertical = ETCInput.GetAxis("Vertical");
        Vector2 input = new Vector2(horizontal, vertical);
        if (!this.m_bCanMove)
        {
            input = Vector2.zero;
        }
        if (input == Vector2.zero)
        {
            input = this.m_vAutoDir;
        }
        return input;
    }

    /// <summary>
    /// A click that is not on the UI toggles auto-move. When auto-move is off, the click starts it
    /// in the last nonzero input direction. When it is on, the click stops it unless the joystick
    /// is visible. Any joystick input copies m_vInput into the auto direction.
    /// </summary>
    private void CheckAutoDir()
    {
        if (Input.GetMouseButtonDown(0) && !GameUtil.CheckMouseOnUI())
        {
            if (this.m_vAutoDir == Vector2.zero)
            {
                this.m_vAutoDir = this.m_vLastNoneZeroInput;
            }
            else
            {
                // The joystick is looked up by absolute scene path on every such click, and this
                // line throws if that object is missing.
                ETCJoystick joystick = base.transform.Find("/LuaGameMain/UIRoot/Canvas/joystick").GetComponent<ETCJoystick>();
                if (joystick.visible)
                {
                    return;
                }
                this.m_vAutoDir = Vector2.zero;
            }
        }
        else
        {
            float horizontal = ETCInput.GetAxis("Horizontal");
            float vertical = ETCInput.GetAxis("Vertical");
            Vector2 joystickInput = new Vector2(horizontal, vertical);
            if (joystickInput != Vector2.zero)
            {
                this.m_vAutoDir = this.m_vInput;
            }
        }
    }

    public override bool IsMouseDown()
    {
        return Input.GetMouseButton(0);
    }

    protected override void Update()
    {
        base.Update();
        // The follow camera is found once and cached. FindObjectOfType runs again each frame only
        // while none has been found.
        if (this.m_MyFollowTarget == null)
        {
            this.m_MyFollowTarget = UnityEngine.Object.FindObjectOfType<MyFollowTarget>();
        }
        if (this.IsDead())
        {
            return;
        }
        this.CheckAutoDir();
        Vector2 input = this.GetInput();
        Vector3 moveDir = new Vector3(input.x, input.y);
        // The direction is normalized, so Move gets a point one unit away in the input direction.
        // Zero input normalizes to zero and gives the current position.
        this.Move(base.transform.position + moveDir.normalized);
        this.TrackingTarget();
        if (input == Vector2.zero)
        {
            // Idle is fired only when the character is not already idle, and never while it is
            // attacking, running or hurt.
            if (!this.IsAttacking() && !this.IsRunning() && !this.IsHurt() && !this.IsIdle())
            {
                this.FireEvent(Charactor2D.eEventType.Idle, null);
            }
        }
        else if (!this.IsAttacking() && !this.IsRunning() && !this.IsHurt())
        {
            // MoveForward is fired only from a state that is not running, not attacking and not
            // hurt, so it marks the start of movement.
            this.FireEvent(Charactor2D.eEventType.MoveForward, null);
        }
        // An extra sync is sent only when input changes, in addition to the 1/15 s timer.
        if (input != this.m_LastInput)
        {
            this.m_LastInput = input;
            if (this != null)
            {
                NetMsg_Game.SendPlayerInfo(this, false);
            }
        }
    }

    /// <summary>
    /// During an attack that is not an auto attack, the character keeps moving toward a live
    /// tracking target unless the current action is Sprintattack. Leaving the attack state clears
    /// the target, the auto flag and the tracking direction.
    /// </summary>
    private void TrackingTarget()
    {
        if (this.IsAttacking() && !this.m_bAutoAttack)
        {
            if (this.m_TrackingTarget && !this.m_TrackingTarget.IsDead() && this.m_CurrActionName != "Sprintattack")
            {
                this.Track(this.m_TrackingTarget);
            }
        }
        else
        {
            this.m_TrackingTarget = null;
            this.m_bAutoAttack = false;
            this.m_vTrackingDir = Vector3.zero;
        }
    }

    /// <summary>
    /// A protected target is not approached: the character faces its last nonzero input direction
    /// and stays where it is.
    /// </summary>
    public void Track(Charactor2D target)
    {
        if (!target.m_bIsProtected)
        {
            this.m_vTrackingDir = (target.transform.position - base.transform.position).normalized;
            this.Move(target.transform.position);
        }
        else
        {
            this.m_vTrackingDir = this.m_vLastNoneZeroInput;
            this.Move(base.transform.position);
        }
    }

    [DebuggerHidden]
    private IEnumerator BaseOnDie()
    {
        return base.OnDie();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (this.m_fMp < this.m_fMaxMp)
        {
            // Mp grows by recoveryTime per second of frame time; e.g. recoveryTime 2 with a
            // deltaTime of 0.5 adds 1.
            this.AddMp(Time.deltaTime * (float)(double)this.m_pRoleCfg["recoveryTime"]);
        }
        if (this.m_fSp < this.m_fMaxSp)
        {
            this.AddSp(Time.deltaTime * (float)(double)this.m_pRoleCfg["SkillrecoveryTime"]);
        }
        // Targets are pruned again every frame, so a target that dies between trigger events does
        // not stay in the list.
        this.CheckTargetVaild();
        if (this.m_pPower)
        {
            this.m_pPower.gameObject.SetActive(MySingleton<UIBattle>.instance.m_bShowRoleInfo);
        }
        if (this.m_pAttackCD)
        {
            this.m_pAttackCD.transform.parent.gameObject.SetActive(MySingleton<UIBattle>.instance.m_bShowRoleInfo);
        }
        if (MySingleton<UIBattle>.instance.m_bShowRoleInfo)
        {
            if (this.m_pPower)
            {
                // The power bar sits 80 UI units above the character's converted canvas point. Its
                // fill is mp over max mp; e.g. 30 of 100 gives 0.3.
                this.m_pPower.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z)) + Vector3.up * 80f;
                this.m_pPowerContent.fillAmount = this.m_fMp / this.m_fMaxMp;
            }
            if (this.m_pAttackCD)
            {
                // The attack-cooldown icon sits at the same height as the power bar, 70 units to
                // its left.
                this.m_pAttackCD.transform.parent.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(base.transform.position.x, base.transform.position.y, base.transform.position.z)) + new Vector3(-70f, 80f);
                // While the slot-0 skill is in use the icon reads empty. Otherwise it shows
                // GetSkillCoolTime for that skill.
                if (this.IsAttacking() && this.m_nCurrentSkillId == this.GetSkillIdByIndex(0))
                {
                    this.m_pAttackCD.fillAmount = 0f;
                }
                else
                {
                    this.m_pAttackCD.fillAmount = base.GetSkillCoolTime(this.GetSkillIdByIndex(0));
                }
            }
        }
    }

    /// <summary>
    /// Acts only for a slot-0 skill with no mp or sp cost, and only when the character is not hurt
    /// or attacking. While cooldown remains, the skin is tinted black with a lerp ratio that pulses
    /// once per second. e.g. 2.25 s left gives fraction 0.25, Lerp(0.35,0.7,0.5)=0.525 and a ratio
    /// of 0.475. The ratio ranges from 0.3 at a whole second to 0.65 at each half second.
    /// </summary>
    private void BitCoolDown()
    {
        if (this.IsHurt() || this.IsAttacking())
        {
            return;
        }
        int skillId = this.GetSkillIdByIndex(0);
        if (skillId < 0)
        {
            return;
        }
        float skillMpCost = this.GetSkillMpCost(skillId);
        if (skillMpCost > 0f)
        {
            return;
        }
        float skillSpCost = this.GetSkillSpCost(skillId);
        if (skillSpCost > 0f)
        {
            return;
        }
        SkillData skillData = this.FindSkill(skillId);
        // The cool time is read from the shared skill config, keyed by the skill id as a string.
        float coolTime = (float)(double)GameUtil.m_pSkillCfg[string.Concat(skillId)]["coolTime"];
        float elapsed = Time.time - skillData.m_fLastUseTime;
        float remaining = coolTime - elapsed;
        if (remaining > 0.0)
        {
            float fraction = remaining - (int)remaining;
            float lerpRatio = Mathf.Lerp(0.35f, 0.7f, Mathf.Abs(0.5f - fraction) * 2f);
            lerpRatio = 1f - lerpRatio;
            Color color = new Color(0f, 0f, 0f, 1f);
            if (this.m_pSkin && this.m_pSkin.material)
            {
                this.m_pSkin.material.SetColor("_Color", color);
                this.m_pSkin.material.SetFloat("_LerpRatio", lerpRatio);
            }
        }
        else
        {
            this.ShowHurtHighLight(0f);
        }
    }

    protected override void Show(bool needShow)
    {
        // Assumes Init has already created both bars; if it has not, the SetActive calls below
        // throw.
        base.Show(needShow);
        this.m_pPower.gameObject.SetActive(needShow);
        this.m_pAttackCD.transform.parent.gameObject.SetActive(needShow);
    }

    public override void SetLevel(int lv)
    {
        base.SetLevel(lv);
        // Runs after base.SetLevel, so the camera size uses CameraScale from the role config as it
        // stands after the level change. It also relies on Init having set m_pMainCamera.
        this.m_pMainCamera.GetComponent<MyFollowTarget>().SetTargetSize((float)(double)this.m_pRoleCfg["CameraScale"]);
    }

    public void PlayGameResultSound(bool bWin)
    {
        if (bWin)
        {
            GameUtil.SafePlaySound((string)this.m_pRoleCfg["winSound"]);
        }
        else
        {
            GameUtil.SafePlaySound((string)this.m_pRoleCfg["loseSound"]);
        }
    }

    /// <summary>
    /// The death sync is sent only after the base death coroutine, reached through BaseOnDie, has
    /// finished.
    /// </summary>
    protected override IEnumerator OnDie()
    {
        yield return this.BaseOnDie();
        NetMsg_Game.SendPlayerInfo(this, true);
    }

    public override void AddHp(int nHp, Charactor2D pAttacker)
    {
        base.AddHp(nHp, pAttacker);
        // Only hp losses trigger an immediate sync; healing waits for the periodic one.
        if (nHp < 0)
        {
            NetMsg_Game.SendPlayerInfo(this, false);
        }
    }

    /// <summary>
    /// Reads the buff of the slot-1 skill, taking param4 as the sight angle and param5 as the
    /// radius. The method does nothing while the shared skill config is null.
    /// </summary>
    private void GetConfig()
    {
        if (Charactor2D.m_pSkillCfg == null)
        {
            return;
        }
        this.m_pCurrentRoleCfg = this.m_pRoleCfg;
        int skillId = this.GetSkillIdByIndex(1);
        JsonData skillCfg = Charactor2D.m_pSkillCfg[skillId.ToString()];
        int buffId = (int)skillCfg["buffId"];
        this.pBuffCfg = GameUtil.m_pBuffCfg[string.Concat(buffId)];
        this.m_fAngle = (float)(double)this.pBuffCfg["param4"];
        this.m_fRadius = (float)(double)this.pBuffCfg["param5"];
    }

    /// <summary>
    /// Players and NPCs are both checked against the same fan.
    /// </summary>
    private void CheckEnemyInSight()
    {
        this.MarkSelectedPlayer(GameUtil.GetAllPlayer());
        this.MarkSelectedPlayer(NPCSpawner.m_pNpcList);
    }

    /// <summary>
    /// Sets m_bIsSelected on every non-null entry: true if CheckInSightEnemy returned that entry,
    /// false otherwise, so entries that leave the fan are cleared.
    /// </summary>
    private void MarkSelectedPlayer(List<Charactor2D> players)
    {
        if (this.IsDead())
        {
            return;
        }
        Dictionary<Charactor2D, float> inSight = GameUtil.CheckInSightEnemy(this, players, this.m_fRadius, this.m_fAngle);
        for (int i = 0; i < players.Count; i++)
        {
            Charactor2D player = players[i];
            if (!player)
            {
                continue;
            }
            if (inSight.ContainsKey(player))
            {
                player.m_bIsSelected = true;
            }
            else
            {
                player.m_bIsSelected = false;
            }
        }
    }
}
