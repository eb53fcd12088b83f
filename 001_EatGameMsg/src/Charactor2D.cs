/*
 * Drives one battle character: it loads stats and a skill list from the hero configuration for a
 * template id, steers the character each frame toward a destination point at a limited turn speed,
 * and plays animations through a motion state machine. Changing motion state stops any pending
 * finish coroutine and may start a new one, which fires events back into FireEvent, and FireEvent
 * picks the next state. A skill passes through UseSkill, the CheckCanUseSkill checks and
 * UseSkillCoutine, which pays its costs, starts the action and stores a pending effect.
 * DeploySkillEffect later turns that pending effect into buff components on the caster, on its
 * camp or on its attack targets. Current HP selects the level entry and the model size through
 * LifeChanged, which is throttled and completed from Update; HP at zero or below starts a timed
 * death and rebirth. For the Charactor2D_My subclass, state changes, player info and added buffs
 * are also sent through NetMsg_Game.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using Debug = UnityEngine.Debug;
using DG.Tweening;

/// <summary>
/// Init must run before the first Update, because Update reads m_pModelHolder, m_Rigidbody and
/// m_pRoleCfg, and all three are first set in Init.
/// </summary>
[System.Serializable]
public class Charactor2D : LifeObj
{
    public bool m_bFlip;

    /// <summary>
    /// Value set from the config field InitialSkill, spent by each skill's skillconsumption and
    /// kept between 0 and m_fMaxSp by AddSp.
    /// </summary>
    public float m_fSp;
    /// <summary>
    /// Upper bound for m_fSp, reloaded from SkillMax whenever UpgradeInit switches the config
    /// entry.
    /// </summary>
    public float m_fMaxSp;
    public Rigidbody m_Rigidbody;
    public Animator m_Animator;
    [System.NonSerialized]
    public CharacterAnimator m_CharacterAnimator;
    /// <summary>
    /// First Renderer found under the character; ShowHurtHighLight writes the red tint and the lerp
    /// ratio into its material.
    /// </summary>
    protected Renderer m_pSkin;
    public int m_nExp;

    public int m_nTemplateId;
    /// <summary>
    /// Set when a LifeChanged call is deferred; Update keeps calling LifeChanged while this is
    /// true, until the throttle interval has passed.
    /// </summary>
    private bool m_bNeedRefreshLife;

    /// <summary>
    /// Read from the general config MaxLevel; GetNextLv caps levels at this value, and LifeChanged
    /// uses it for HP above the top level's life.
    /// </summary>
    public int m_nMaxLevel;

    /// <summary>
    /// Hero config entry currently in effect. RefreshLevelCfg and UpgradeInit replace it when HP
    /// moves the character into another level band.
    /// </summary>
    public JsonData m_pRoleCfg;

    /// <summary>
    /// Reciprocal of the config speed, so a speed of 5.0 gives 0.2 per second along the move
    /// direction.
    /// </summary>
    public float m_fMoveSpeed = 0.2f;
    /// <summary>
    /// When this is approximately 1, HandleMove uses m_fMoveSpeed; any other value replaces it with
    /// 1 / m_fBuffMoveSpeed, so larger values move slower.
    /// </summary>
    public float m_fBuffMoveSpeed = 1f;
    /// <summary>
    /// Multiplier applied to the per-frame step in both branches of HandleMove.
    /// </summary>
    public float m_fSyncMoveSpeed = 1f;

    public Charactor2D m_TrackingTarget;

    public GameObject m_pModel;

    public Transform m_pModelHolder;

    public bool m_bIsSelected;   //是否被选中
    public bool m_bIsProtected;  //是否保护（无敌）
    /// <summary>
    /// While true, HandleMove leaves the position unchanged.
    /// </summary>
    public bool m_bAttackSuccess;
    public int m_nPortraitId;

    /// <summary>
    /// Handle of the OnDie coroutine started by AddHp when HP reaches zero or below.
    /// </summary>
    public Coroutine m_pPlayerDie;
    /// <summary>
    /// AddHp starts the delayed death tips only while this is null, so at most one tips coroutine
    /// is started while it stays set.
    /// </summary>
    public Coroutine m_pPlayerDieTipsCor = null;

    protected Vector3 m_MoveVector = Vector3.zero;

    /// <summary>
    /// While non-zero, Update places the destination one unit ahead of the current position along
    /// this direction every frame, so HandleMove's 0.25 stop distance is never reached and the
    /// character keeps going.
    /// </summary>
    public Vector2 m_vAutoDir = Vector2.right;
    /// <summary>
    /// Destination point, not a direction; Move writes it and HandleDir and HandleMove steer toward
    /// it.
    /// </summary>
    public Vector3 m_vDstPos = Vector3.zero;

    public List<Tweener> m_pTweener = new List<Tweener>();
    /// <summary>
    /// Time at which a deferred LifeChanged was first requested; the later refresh waits about a
    /// third of a second from here.
    /// </summary>
    private float m_fCallRefreshTime;

    public Vector3 m_vEulerAngles = Vector3.zero;


    /// <summary>
    /// Events that FireEvent turns into motion state changes or handler calls; ActionFinishCoutine
    /// fires them as timed action phases.
    /// </summary>
    public enum eEventType
    {
        None,
        AimTarget,
        AttackStart,
        Attack,
        AttackFinish,
        MoveForward,
        MoveBackward,
        MoveFinish,
        Idle,
        RunFinish,
        Jump,
        Dead,
        BigSkill1,
    };

    /// <summary>
    /// Gates HandleMove; when false, the character turns but does not change position.
    /// </summary>
    public bool m_bCanMove = true;
    /// <summary>
    /// When false, CheckCanUseSkill refuses the skill in list slot 0.
    /// </summary>
    public bool m_bCanUseSkill = true;
    /// <summary>
    /// When false, CheckCanUseSkill refuses the skill in list slot 1, which UseSkillCoutine plays
    /// as a Run.
    /// </summary>
    public bool m_bCanSprint = true;

    public enum eMotionState
    {
        Idle,
        Run,
        MoveForward,
        MoveBackward,
        Attack,
        AttackPrepare,
        Skill,
        BigSkill1,
        Dead,
        Jump,
        JumpDown,
        AimTarget,
        Hurt,
        Pose,
    }
    /// <summary>
    /// Written only at the end of ChangeMotionState, after an animation was started for a known
    /// state; every Is* predicate below reads it.
    /// </summary>
    public eMotionState m_MotionState;
    /// <summary>
    /// The single pending ActionFinishCoutine. ChangeMotionState stops it so that finish events of
    /// an older action never fire into a newer state.
    /// </summary>
    protected Coroutine m_pActionFinishCoroutine;
    private bool m_bAttacked;
    private float m_fAttackTotalTime;

    /// <summary>
    /// Set to this in InitBuff; AddBuff attaches buff components to this object's GameObject.
    /// </summary>
    public Charactor2D m_Owner;

    /// <summary>
    /// Time of the last ChangeMotionState, read by GetSinceLastChangeStateTime.
    /// </summary>
    private float m_fLastChangeStateTime;

    public Vector2 m_vInput = new Vector2();   //输入
    /// <summary>
    /// Fallback target direction in HandleDir when the character already stands on its destination.
    /// </summary>
    public Vector2 m_vLastNoneZeroInput = Vector2.right;

    /// <summary>
    /// Rotation the model holder eases toward in Rotate for characters that are neither NPCs nor
    /// Charactor2D_My; CalcRotation fills it.
    /// </summary>
    public Quaternion m_TargetRotation = Quaternion.identity;

    /// <summary>
    /// Recomputed every Update as HP over max HP, for example 150 / 200 gives 0.75.
    /// </summary>
    public float m_fHpPercent = 1;
    /// <summary>
    /// Target scale that RefreshScale eases the model holder toward; LifeChanged sets it from HP.
    /// </summary>
    public float m_fSizeScale = 1;

    /// <summary>
    /// Multiplies the experience computed by GetScoreFormula.
    /// </summary>
    public float m_fExpRatio = 1f;
    /// <summary>
    /// Multiplies the HP-derived model size in LifeChanged.
    /// </summary>
    public float m_fSkillRatio = 1f;

    /// <summary>
    /// Receivers of Monster-type buffs in DeploySkillEffect; null and dead entries are skipped
    /// there.
    /// </summary>
    public List<Charactor2D> m_AttackTargetList = new List<Charactor2D>();
    public string m_CurrActionName = string.Empty;

    private static JsonData m_pBulletCfg = null;
    /// <summary>
    /// Stays -1 until Init finds the hero entry whose key matches the template id; indexes the
    /// per-profession level config.
    /// </summary>
    public int m_nProfession = -1;

    GameObject m_pSkillCD;
    /// <summary>
    /// Destroyed by UseSkillError and at the start of every UseSkillCoutine, so a failed or new
    /// skill clears any leftover charge effect.
    /// </summary>
    GameObject m_pSkillChargeEffect;

    private float m_fSkillAimingTime;

    /// <summary>
    /// Handle of the last started UseSkillCoutine; while set, UseSkill refuses new skills unless
    /// the current one is outranked by priority.
    /// </summary>
    private Coroutine m_UseSkillCoroutine;

    /// <summary>
    /// Cleared at the start of every skill and exposed through IsApplyedDamage.
    /// </summary>
    protected bool m_bApplyedDamage;
    // 全局技能表
    public static JsonData m_pSkillCfg = null;
    /// <summary>
    /// Config of the last started skill; its priority decides whether a new skill may interrupt an
    /// attack or a run.
    /// </summary>
    private JsonData m_LastUseSkillData = null;

    /// <summary>
    /// Skill whose action is playing; OnEventAttackFinish uses it to restart a PostCD cooldown.
    /// </summary>
    public int m_nCurrentSkillId;

    /// <summary>
    /// Current facing, which HandleDir turns a step at a time toward the target; it is also the
    /// direction HandleMove walks in.
    /// </summary>
    public Vector3 m_vCurrentDir = Vector3.right;

    // 角色技能表
    public List<SkillData> m_SkillIdList = new List<SkillData>();

    /// <summary>
    /// Maps the buff config field type to the component class to add; InitBuff fills it, and
    /// AddBuff and RejectBuff read it.
    /// </summary>
    private Dictionary<int, System.Type> m_BuffTypeMap = new Dictionary<int, System.Type>();

    /// <summary>
    /// Callback invoked by OnFinishUseSkill with the id of the skill whose effect was just
    /// deployed.
    /// </summary>
    public Action<int> m_OnFinishUseSkill;

    private int m_nLastUseSkillId = -1;

    /// <summary>
    /// When non-zero, replaces the movement direction as the facing target in HandleDir.
    /// </summary>
    protected Vector3 m_vTrackingDir = Vector3.zero;

    /// <summary>
    /// Effect of a started skill that is held until DeploySkillEffect applies it. m_BuffList maps a
    /// buff id to its target type; because ids are keys, a second buff with the same id as the
    /// first is dropped.
    /// </summary>
    private class WillUseSkillData
    {
        public Dictionary<int, int> m_BuffList;
        public int m_nSkillId = -1;
        public int m_nBulletID = -1;
        public float m_fPowerPercent = 1;
        public float m_fAimTargetAngle = -1;
    }
    /// <summary>
    /// Non-null from UseSkillCoutine until DeploySkillEffect consumes it; DeploySkillEffect clears
    /// it without applying anything if the character is dead.
    /// </summary>
    private WillUseSkillData m_WillUseSkillData;

    private bool CheckWillDestory(GameObject pObj)
    {
        return false;
    }

    protected void OnEventAttackStart(object arg)
    {
    }

    protected virtual void OnEventAttack(object arg)
    {
    }

    /// <summary>
    /// Returns the character to Idle. For a skill with PostCD equal to 1, it also sets the last-use
    /// time to the end of the action, so the cooldown that UseSkillCoutine started at the beginning
    /// of the action is restarted from its end.
    /// </summary>
    protected virtual void OnEventAttackFinish(object arg)
    {
        ChangeMotionState(eMotionState.Idle);
        for (int i = 0; i < m_SkillIdList.Count; ++i)
        {
            SkillData skilldata = m_SkillIdList[i];
            if (skilldata.m_nSkillId == m_nCurrentSkillId && (int)m_pSkillCfg[skilldata.m_nSkillId + ""]["PostCD"] == 1)
            {
                skilldata.m_fLastUseTime = Time.time;
                break;
            }
        }
    }

    protected void OnEventMoveFinish(object arg)
    {

    }

    protected void OnEventDead(object arg)
    {

    }

    /// <summary>
    /// Translates events into state changes. None does nothing, and any value without a case is
    /// logged and ignored.
    /// </summary>
    public void FireEvent(eEventType eEvent, object arg = null)
    {
        switch (eEvent)
        {
            case eEventType.AttackStart:
                OnEventAttackStart(arg);
                break;
            case eEventType.Attack:
                OnEventAttack(arg);
                break;
            case eEventType.AttackFinish:
                OnEventAttackFinish(arg);
                break;
            case eEventType.MoveFinish:
                OnEventMoveFinish(arg);
                break;
            case eEventType.MoveForward:
                // Skipped while already moving, since ChangeMotionState would call DoRunForward or
                // DoRunBackward again.
                if (!IsMoving())
                {
                    ChangeMotionState(eMotionState.MoveForward);
                }
                break;
            case eEventType.MoveBackward:
                if (!IsMoving())
                {
                    ChangeMotionState(eMotionState.MoveBackward);
                }
                break;
            case eEventType.Jump:
                ChangeMotionState(eMotionState.Jump);
                break;

            case eEventType.Idle:
                // An Idle request cannot cut short Attack, Skill or BigSkill1.
                if (!IsAttacking())
                {
                    ChangeMotionState(eMotionState.Idle);
                }
                break;

            case eEventType.AimTarget:
                ChangeMotionState(eMotionState.AimTarget);
                break;

            case eEventType.Dead:
                ChangeMotionState(eMotionState.Dead);
                break;
            case eEventType.BigSkill1:
                ChangeMotionState(eMotionState.BigSkill1);
                break;
            case eEventType.RunFinish:
                ChangeMotionState(eMotionState.Idle);
                break;
            case eEventType.None:
                break;
            default:
                Debug.LogError("ChangeMotionState error " + eEvent.ToString());
                return;
        }
    }

    public int ModelId { get; set; }

    /// <summary>
    /// The order matters. UpgradeInit loads m_pRoleCfg before any field is read from it, and the
    /// model hierarchy must be found before the Animator wrapper is built. CheckVisable starts
    /// last, once m_pModelHolder exists.
    /// </summary>
    public virtual void Init(int nTemplateId)
    {
        base.Init();
        m_nTemplateId = nTemplateId;
        UpgradeInit(nTemplateId);

        if (m_nProfession == -1)
        {
            // The first hero entry whose key string equals the template id gives the profession;
            // if none matches, the profession stays -1.
            for (int i = 0; i < GameUtil.m_pHeroCfg.Count; ++i)
            {
                string key = GameUtil.m_pHeroCfg[i]["key"].ToString();
                if (key == nTemplateId + "")
                {
                    m_nProfession = (int)GameUtil.m_pHeroCfg[i]["id"];
                    break;
                }
            }
        }
        // Setting the destination to the current position keeps HandleMove from walking until
        // something else moves it.
        Move(this.transform.position);

        name = (string)m_pRoleCfg["model"];

        // Current values restart from the config's initial values, while UpgradeInit above set
        // only the maxima.
        m_nHp = (int)m_pRoleCfg["life"];
        m_nExp = (int)m_pRoleCfg["experience"];
        m_fMp = (int)m_pRoleCfg["InitialEnergy"];
        m_fSp = (int)m_pRoleCfg["InitialSkill"];

        m_pModelHolder = transform.Find("model");
        // Expects the hierarchy model, then a child, then its first child, which carries the
        // Animator.
        m_pModel = m_pModelHolder.GetChild(0).GetChild(0).gameObject;

        m_Animator = m_pModel.GetComponent<Animator>();

        m_Rigidbody = gameObject.GetComponent<Rigidbody>();
        m_Rigidbody.useGravity = false;

        // Only logged; without an Animator, m_CharacterAnimator stays null.
        if (m_Animator == null)
        {
            Debug.LogError("没发现Animator");
        }

        if (m_Animator != null)
        {
            m_CharacterAnimator = new CharacterAnimator(m_Animator, transform, this);
        }

        m_nMaxLevel = (int)GameUtil.m_pGeneralCfg["MaxLevel"];

        InitSkill();
        InitBuff();

        m_pSkin = GetComponentInChildren<Renderer>();


        // Called by name right away and then every 0.2 seconds.
        InvokeRepeating("CheckVisable", 0, 0.2f);
    }

    /// <summary>
    /// Switches the config entry and reloads the maxima and the skill list; current HP, MP and SP
    /// are untouched. The double casts require those JSON numbers to be stored as doubles.
    /// </summary>
    public void UpgradeInit(int nTemplateId)
    {
        m_pRoleCfg = GameUtil.m_pHeroCfg[nTemplateId.ToString()];

        // For example, speed 4.0 gives m_fMoveSpeed 0.25.
        m_fMoveSpeed = 1 / (float)(double)m_pRoleCfg["speed"];
        m_nMaxHp = (int)m_pRoleCfg["life"];
        m_fMaxMp = (int)m_pRoleCfg["energyMax"];
        m_fMaxSp = (int)m_pRoleCfg["SkillMax"];

        // BuildSkillList creates new SkillData objects, which drops the old last-use times;
        // RefreshLevelCfg restores them for the first three slots.
        BuildSkillList();
    }

    /// <summary>
    /// Culls characters by distance from the player's own role. The own role itself, or the case
    /// with no role, is never hidden here; farther than 10 units, or while protected, the model
    /// holder and name label are hidden. A visible character that is not hurt gets its red
    /// highlight reset to 0.
    /// </summary>
    private void CheckVisable()
    {
        if (UIBattle.instance.m_MyRole == null || UIBattle.instance.m_MyRole == this)
        {
            return;
        }

        float fDis = Vector3.Distance(UIBattle.instance.m_MyRole.transform.position, this.transform.position);
        if (fDis > 10)
        {
            m_bVisable = false;
        }
        else
        {
            m_bVisable = (!m_bIsProtected);
            if (m_bVisable)
            {
                if (!IsHurt())
                {
                    ShowHurtHighLight(0f);
                }
            }

        }
        m_pModelHolder.gameObject.SetActive(m_bVisable);

        if (m_pName)
        {
            m_pName.gameObject.SetActive(m_bVisable);
        }
    }

    /// <summary>
    /// Slot order matters, because slots 0, 1 and 2 are the ones checked by CheckCanUseSkill,
    /// UseSkillCoutine and RefreshLevelCfg. The list holds skill_1 up to skill_N from the role
    /// config, where N is UIBattle.CONST_MAX_SKILL_ICON, followed by the pipe-separated ids in
    /// FixedSkill. AddSkill skips duplicates, so "10|20" appends 10 and 20 only if they are not
    /// already present.
    /// </summary>
    public void BuildSkillList()
    {
        m_SkillIdList.Clear();
        int nSkillId = -1;
        for (int i = 1; i <= UIBattle.CONST_MAX_SKILL_ICON; ++i)
        {
            nSkillId = (int)m_pRoleCfg[string.Format("skill_{0}", i)];
            AddSkill(nSkillId);
        }
        string szFixedSkill = (string)GameUtil.m_pGeneralCfg["FixedSkill"];
        string[] arrSkill = szFixedSkill.Split('|');
        for (int i = 0; i < arrSkill.Length; ++i)
        {
            // int.Parse throws on an empty or non-numeric entry, such as one left by a trailing
            // '|'.
            AddSkill(int.Parse(arrSkill[i]));
        }
    }


    /// <summary>
    /// Scales Random.value by the number of children under /Scene/BornPoint and adds 1. For
    /// example, 4 children and 0.6 give 2.4, truncated to 2, then 3, so the position of the object
    /// named BornPoint3 is returned.
    /// </summary>
    public Vector3 GetBornPos()
    {
        Transform parent = transform.Find("/Scene/BornPoint");
        int nIndex = (int)(UnityEngine.Random.value * parent.childCount) + 1;
        return GameObject.Find("BornPoint" + nIndex).transform.position;
    }

    //判断鼠标是否按下
    public virtual bool IsMouseDown()
    {
        return false;
    }

    public virtual Vector2 GetInput()
    {
        return m_vInput;
    }

    protected void DestroyMyself()
    {
        GameObject.Destroy(this.gameObject);
    }

    public virtual void MoveDone()
    {
    }

    /// <summary>
    /// The parameter is a destination point, despite its name.
    /// </summary>
    public void Move(Vector3 dir)
    {
        m_vDstPos = dir;
    }

    public float GetMoveSpeed()
    {
        float speed = m_fMoveSpeed;
        return speed;
    }

    /// <summary>
    /// NPCs and Charactor2D_My face m_vCurrentDir; every other character eases toward
    /// m_TargetRotation by deltaTime * 10 of the remaining angle per frame, about 17 percent at 60
    /// fps.
    /// </summary>
    protected virtual void Rotate()
    {
        if (IsNpc() || this is Charactor2D_My)
        {
            RotateByAngleAxis();
        }
        else
        {
            Quaternion pre = this.m_pModelHolder.transform.rotation;
            m_pModelHolder.rotation = Quaternion.Lerp(pre, m_TargetRotation, Time.deltaTime * 10.0f);
        }
    }

    /// <summary>
    /// Builds a twist around the in-plane axis pointing along the facing, combined with a roll
    /// about z by the same angle, and eases the model holder toward it. A zero facing leaves the
    /// rotation unchanged.
    /// </summary>
    protected void RotateByAngleAxis()
    {
        if (m_vCurrentDir == Vector3.zero)
        {
            return;
        }
        float fAngleZ = GameUtil.FromToAngle(Vector3.right, m_vCurrentDir);
        float fAngleZRadian = fAngleZ * Mathf.Deg2Rad;
        Vector3 rotateAxis = new Vector3(Mathf.Cos(fAngleZRadian), Mathf.Sin(fAngleZRadian));
        Quaternion rotation = Quaternion.AngleAxis(fAngleZ, rotateAxis);

        Quaternion modelRotation = Quaternion.Euler(0, 0, fAngleZ);
        var pre = m_pModelHolder.rotation;
        var target = rotation * modelRotation;
        m_pModelHolder.rotation = Quaternion.Lerp(pre, target, Time.deltaTime * 10.0f);
    }

    /// <summary>
    /// Samples a pose instead of computing one. The Container animator's Blend is set to the
    /// direction angle, evaluated at once with Update(0), the body's local rotation is stored as
    /// the target, and Blend goes back to 0.
    /// </summary>
    protected virtual void CalcRotation()
    {
        float y = MathUtil.Angle_360(m_vDstPos - transform.position, Vector2.right);

        Transform pBody = m_pModelHolder.GetChild(0);
        Animator animator = m_pModelHolder.Find("Container").GetComponent<Animator>();
        animator.SetFloat("Blend", y);
        animator.Update(0);
        m_TargetRotation = pBody.transform.localRotation;
        animator.SetFloat("Blend", 0);
    }

    /// <summary>
    /// Turns the facing toward the target by a limited step each frame, then moves along the new
    /// facing. The target is the direction to the destination, or m_vLastNoneZeroInput when
    /// standing on it, and m_vTrackingDir overrides both.
    /// </summary>
    protected void HandleDir()
    {
        Vector3 dir = (m_vDstPos - transform.position).normalized;

        // At the destination the normalized direction is zero, so Vector3.right stands in as the
        // facing unless an NPC or own role already has one.
        Vector3 ForWard = (dir == Vector3.zero ? Vector3.right : dir);
        if (this is Charactor2D_My && m_vCurrentDir != Vector3.zero)
        {
            ForWard = m_vCurrentDir;
        }
        else if (IsNpc() && m_vCurrentDir != Vector3.zero)
        {
            ForWard = m_vCurrentDir;
        }
        Vector3 TargetDir = (dir == Vector3.zero ? (Vector3)m_vLastNoneZeroInput : dir);
        if (m_vTrackingDir != Vector3.zero)
        {
            TargetDir = m_vTrackingDir.normalized;
        }
        float dot = Vector3.Dot(ForWard, TargetDir);

        float angleWithRight1 = GameUtil.FromToAngle(Vector3.right, TargetDir);
        float angleWithRight0 = GameUtil.FromToAngle(Vector3.right, ForWard);
        // Signed difference of the two angles from the right axis, wrapped by Clamp180 so the turn
        // takes the short way round.
        float totalAngle = angleWithRight1 - angleWithRight0;

        totalAngle = GameUtil.Clamp180(totalAngle);
        // The step is 90 degrees per second divided by turnspeed, converted to radians. For
        // example, deltaTime 0.02 and turnspeed 0.5 give 3.6 degrees, about 0.063 rad.
        float turnAngle = 90 * Time.deltaTime * Mathf.Sign(totalAngle);
        turnAngle /= (float)(double)m_pRoleCfg["turnspeed"];
        turnAngle *= Mathf.Deg2Rad;
        // A dot product above 0.95 means the two directions are within about 18 degrees, and the
        // facing snaps straight to the target.
        if (dot > 0.95f)
        {
            m_vCurrentDir = TargetDir;
        }
        else if (Mathf.Abs(turnAngle) > Mathf.Abs(totalAngle))
        {
            m_vCurrentDir = TargetDir;
        }
        else
        {
            // Standard 2D rotation of the facing by turnAngle; a positive step turns
            // counter-clockwise.
            float cos = Mathf.Cos(turnAngle);
            float sin = Mathf.Sin(turnAngle);
            Vector3 ret = new Vector3();
            ret.x = cos * ForWard.x - sin * ForWard.y;
            ret.y = sin * ForWard.x + cos * ForWard.y;
            ret.Normalize();
            ForWard = ret;
            m_vCurrentDir = ret;
        }

        Vector3 newDir = m_vCurrentDir;
        // Stops movement when the target direction is shorter than 0.2, for example a zero
        // fallback input at the destination, except in Run so a dash keeps going.
        if (TargetDir.magnitude < 0.2f && !IsRunning())
        {
            newDir = Vector3.zero;
        }

        // Velocity is zeroed because position is set directly in HandleMove, and leftover physics
        // motion would add to it.
        m_Rigidbody.velocity = Vector3.zero;
        HandleMove(newDir);
    }


    public bool IsNpc()
    {
        return transform.parent && transform.parent.name.Contains("NPC");
    }

    /// <summary>
    /// Steps along a direction by a per-frame distance. Hurt characters, an attack success flag or
    /// m_bCanMove false freeze the position. With m_fMoveSpeed 0.25, sync 1 and deltaTime 0.02, the
    /// step is 0.005 along pos.
    /// </summary>
    void HandleMove(Vector3 pos)
    {
        if (m_bAttackSuccess)//攻击成功（）不移动
        {
        }
        else if (IsHurt())
        {
            //受伤不移动
        }
        else if (!m_bCanMove)
        {
        }
        else
        {
            float fDelta;
            float moveSpeed = m_fBuffMoveSpeed;
            if (Mathf.Approximately(m_fBuffMoveSpeed, 1f))
            {
                moveSpeed = GetMoveSpeed() * m_fSyncMoveSpeed * Time.deltaTime;
            }
            else
            {
                moveSpeed = 1 / m_fBuffMoveSpeed * m_fSyncMoveSpeed * Time.deltaTime;
            }
            float fDst0 = Vector3.Distance(this.transform.position, m_vDstPos);
            // Within 0.25 of the destination the character holds still, which stops jitter around
            // the point.
            if (fDst0 > 0.25f)
            {
                this.transform.position = GameUtil.ClampInScene(this.transform.position + pos * moveSpeed);
                float fDst1 = Vector3.Distance(this.transform.position, m_vDstPos);
                fDelta = fDst1 - fDst0;
                // If the step moved the character 0.5 or more away from the destination, it snaps
                // onto the clamped destination.
                if (fDelta >= 0.5f)
                {
                    this.transform.position = GameUtil.ClampInScene(m_vDstPos);
                }
            }
        }
    }

    /// <summary>
    /// The order is base update, revive check, HP ratio, then movement. A Dead state with positive
    /// HP is moved back to Idle first; a dead character with no HP stops here. An invisible
    /// character still walks toward its destination but skips turning, rotation, the deferred life
    /// refresh and scaling.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_nHp > 0 && IsDead())
        {
            FireEvent(eEventType.Idle, null);
        }

        // Float division, so a zero max HP gives infinity or NaN rather than an exception.
        m_fHpPercent = (float)m_nHp / m_nMaxHp;

        if (IsDead())
        {
            return;
        }

        if (m_vAutoDir != Vector2.zero)
        {
            Vector3 dir = new Vector3(m_vAutoDir.normalized.x, m_vAutoDir.normalized.y);
            Move(transform.position + dir);

        }

        if (!m_bVisable)
        {
            Vector3 dir = (m_vDstPos - transform.position);
            HandleMove(dir.normalized);
            return;
        }

        HandleDir();
        Rotate();
        if (m_bNeedRefreshLife)
        {
            LifeChanged();
        }
        RefreshScale();
    }

    /// <summary>
    /// Eases the uniform scale by 3 percent of the remaining gap each frame and snaps once within
    /// 0.01. For example, from 1.0 toward 2.0 the scale goes 1.03, then about 1.059.
    /// </summary>
    private void RefreshScale()
    {
        if (Mathf.Approximately(m_pModelHolder.localScale.x, m_fSizeScale))
        {
            return;
        }
        m_pModelHolder.localScale = Vector3.one * Mathf.Lerp(m_pModelHolder.localScale.x, m_fSizeScale, 0.03f);
        if (Mathf.Abs(m_pModelHolder.localScale.x - m_fSizeScale) < 0.01f)
        {
            m_pModelHolder.localScale = Vector3.one * m_fSizeScale;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }

    //击中对方
    public override void OnHit()
    {
        base.OnHit();
    }

    //受到攻击
    public override void OnHurt(Charactor2D pAttacker)
    {

        // After the base handling, a living character that was hit by a real attacker tries fixed
        // skill 20600 as a response; if CheckCanUseSkill returns a reason, nothing happens.
        base.OnHurt(pAttacker);
        if (m_nHp <= 0)
        {
            return;
        }
        if (!pAttacker)
        {
            return;
        }
        int skillid = 20600;
        var failCode = CheckCanUseSkill(skillid);
        if (failCode != null)
        {
            return;
        }
        UseSkill(skillid);
    }

    /// <summary>
    /// Accessing Renderer.material gives this renderer its own material instance, so the tint
    /// affects only this character; a ratio of 0 is used to clear the highlight.
    /// </summary>
    public void ShowHurtHighLight(float ratio = 0f)
    {
        if (m_pSkin)
        {
            if (m_pSkin.material)
            {
                m_pSkin.material.SetColor("_Color", Color.red);
                m_pSkin.material.SetFloat("_LerpRatio", ratio);
            }
        }

    }

    public override void OnKill()
    {
        base.OnKill();
        GameUtil.SafePlaySound((string)m_pRoleCfg["killPlayerSound"]);
    }

    /// <summary>
    /// Death sequence: the model moves to the DeadBody layer, the name is hidden and the character
    /// is protected, and the coroutine waits while a Buff_5 is attached. It then shows the model
    /// only for the own role and swaps in an additive shader. Ten seconds later it restores stats
    /// from level index 10 and calls SetReborn.
    /// </summary>
    virtual protected IEnumerator OnDie()
    {
        int nOldLayer = gameObject.layer;
        GameUtil.SetLayer(m_pModelHolder.gameObject, LayerMask.NameToLayer("DeadBody"));
        SetNameVisiable(false);
        m_bIsProtected = true;
        Buff_5 buff5 = GetComponent<Buff_5>();
        // The component reference turns false through Unity's null check once it is destroyed, so
        // the loop ends when that Buff_5 is removed; without one, there is no wait.
        while (buff5)
        {
            yield return null;
        }
        Show(this is Charactor2D_My);

        SkinnedMeshRenderer skin = GetComponentInChildren<SkinnedMeshRenderer>();
        Shader deadShader = Shader.Find("Particles/Additive");
        if (skin && skin.material && deadShader)
        {
            skin.material.shader = deadShader;
        }
        yield return new WaitForSeconds(10);
        // 10 is used as the level index into the profession's level config, not as a duration.
        SetFullHp(10);

        if (this is Charactor2D_My)
            LifeChanged(false);
        SetReborn();
    }


    /// <summary>
    /// For characters other than the own role, the model is shown and size and level are refreshed
    /// at once. Every character then restarts in MoveForward, loses protection, gets the MatCap
    /// shader back (Standard if that shader is missing) and returns to the Enemy layer.
    /// </summary>
    public void SetReborn()
    {
        if (!(this is Charactor2D_My))
        {
            Show(true);
            LifeChanged(true);
        }
        ChangeMotionState(eMotionState.MoveForward);

        m_bIsProtected = false;

        SkinnedMeshRenderer skin = GetComponentInChildren<SkinnedMeshRenderer>();
        var shader = Shader.Find("Kola/MatCap/Diffuse(Vertex)");
        if (!shader)
        {
            shader = Shader.Find("Standard");
        }
        if (skin && skin.material && shader)
        {
            skin.material.shader = shader;
        }
        ShowHurtHighLight(0);
        SetNameVisiable(true);
        GameUtil.SetLayer(m_pModelHolder.gameObject, LayerMask.NameToLayer("Enemy"));
    }

    /// <summary>
    /// Records the relive time and switches to the level entry at index lv, whose key string is
    /// parsed as a template id. Current HP, experience, MP and SP are then reset to that entry's
    /// initial values.
    /// </summary>
    public void SetFullHp(int lv)
    {
        m_fLastReliveTime = Time.time;
        RefreshLevelCfg(int.Parse((string)GameUtil.m_pHerosLevelCfg[m_nProfession][lv]["key"]));
        m_nHp = (int)m_pRoleCfg["life"];
        m_nExp = (int)m_pRoleCfg["experience"];
        m_fMp = (int)m_pRoleCfg["InitialEnergy"];
        m_fSp = (int)m_pRoleCfg["InitialSkill"];
    }

    /// <summary>
    /// The base Show plus the model holder, since CheckVisable and OnDie hide the model through the
    /// holder.
    /// </summary>
    protected override void Show(bool needShow)
    {
        base.Show(needShow);
        m_pModelHolder.gameObject.SetActive(needShow);
    }

    /// <summary>
    /// HP at zero or below starts OnDie and, for the own role, the delayed death tips once; any
    /// other change only requests a deferred LifeChanged.
    /// </summary>
    public override void AddHp(int nHp, Charactor2D pAttacker)
    {
        base.AddHp(nHp, pAttacker);
        if (m_nHp <= 0)
        {
            if (this is Charactor2D_My && m_pPlayerDieTipsCor == null)
            {
                m_pPlayerDieTipsCor = StartCoroutine(DelayOpenDieTips(pAttacker));
            }
            m_pPlayerDie = StartCoroutine(OnDie());
        }
        else
            LifeChanged();
    }
    /// <summary>
    /// After 2 seconds, creates the death tips panel under the UI root, attaches UIDietips, passes
    /// it the attacker's name and resets the panel's local position and scale.
    /// </summary>
    private IEnumerator DelayOpenDieTips(Charactor2D pAttacker)
    {
        yield return new WaitForSeconds(2f);
        GameObject DieTipsPanel = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Dietips");
        DieTipsPanel.transform.SetParent(LuaGameMain.instance.m_UIRoot.transform, false);
        DieTipsPanel.AddComponent<UIDietips>();
        UIDietips.GetAttackerName(pAttacker.GetName());
        DieTipsPanel.transform.localPosition = Vector3.zero;
        DieTipsPanel.transform.localScale = Vector3.one;
    }
    /// <summary>
    /// Experience is recomputed from current HP through GetScoreFormula.
    /// </summary>
    public void AddExp(int exp)
    {
        m_nExp = GetScoreFormula();
    }

    /// <summary>
    /// Interpolates experience linearly by HP between this level and the next. With current life
    /// 100, next 200, current experience 10, next 30 and HP 150, the result is 20 / 100 * 50 + 10 =
    /// 20, then scaled by m_fExpRatio. At the top level both lives are equal, and the stored
    /// experience is returned unchanged.
    /// </summary>
    int GetScoreFormula()
    {
        int nRet = 0;
        int nNextLv = GetNextLv(m_nLevel);
        int maxExp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nNextLv]["experience"];
        int maxLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nNextLv]["life"];
        int currLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nLevel]["life"];
        int currExp = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nLevel]["experience"];
        int nowLife = m_nHp;
        if (Mathf.Approximately(maxLife, currLife))
        {
            return m_nExp;
        }

        nRet = (int)((maxExp - currExp) / (float)(maxLife - currLife) * (nowLife - currLife)) + currExp;
        nRet = (int)(nRet * m_fExpRatio);

        return nRet;
    }

    /// <summary>
    /// For example, with a maximum of 10, 8 + 5 clamps to 10 and 8 - 20 clamps to 0.
    /// </summary>
    public void AddSp(float deltaSp)
    {
        m_fSp += deltaSp;
        m_fSp = Mathf.Clamp(m_fSp, 0, m_fMaxSp);
    }

    /// <summary>
    /// A call without changeNow arms a refresh and returns; Update calls again each frame and
    /// proceeds once about a third of a second has passed since arming. The refresh first
    /// re-selects the level entry when HP has left the current band. It then interpolates size by
    /// HP, applies it directly or leaves it to RefreshScale, and syncs the level.
    /// </summary>
    public void LifeChanged(bool changeNow = false)
    {
        if (!changeNow)
        {
            if (!m_bNeedRefreshLife)
            {
                m_bNeedRefreshLife = true;
                m_fCallRefreshTime = Time.time;
                return;
            }
            else
            {
                // 0.33333334 seconds is one third of a second.
                if (Time.time - m_fCallRefreshTime < 0.33333334f)
                    return;
            }
        }
        m_bNeedRefreshLife = false;

        int currLife = (int)m_pRoleCfg["life"];
        int nextLv = GetNextLv((int)m_pRoleCfg["level"]);
        int nextLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextLv]["life"];


        // HP below this level's life or above the next level's life means the config entry must
        // change.
        if (m_nHp < currLife || m_nHp > nextLife)
        {
            // Index Count is treated as the top level and index 1 as the lowest, here and in the
            // size clamp below.
            int nMaxLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][GameUtil.m_pHerosLevelCfg[m_nProfession].Count]["life"];
            if (m_nHp > nMaxLife)
            {
                // HP above the top level's life selects the entry at m_nMaxLevel.
                RefreshLevelCfg(int.Parse((string)GameUtil.m_pHerosLevelCfg[m_nProfession][m_nMaxLevel]["key"]));
            }
            else
            {
                for (int i = 0; i < GameUtil.m_pHerosLevelCfg[m_nProfession].Count; ++i)
                {
                    JsonData levelCfg = GameUtil.m_pHerosLevelCfg[m_nProfession][i + 1];
                    currLife = (int)levelCfg["life"];
                    nextLv = GetNextLv((int)levelCfg["level"]);
                    nextLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextLv]["life"];
                    // Only entries with the same hero id as the current config can match, and the
                    // band is [life, next level life).
                    if ((int)m_pRoleCfg["id"] == (int)levelCfg["id"] &&
                       m_nHp >= currLife && m_nHp < nextLife)
                    {

                        RefreshLevelCfg(int.Parse((string)levelCfg["key"]));
                        break;
                    }
                }
            }
        }
        float currSize = (float)(double)m_pRoleCfg["size"];

        float nextSize;
        currLife = (int)m_pRoleCfg["life"];
        int nowLife = m_nHp;
        nextLv = GetNextLv((int)m_pRoleCfg["level"]);
        nextLife = (int)GameUtil.m_pHerosLevelCfg[m_nProfession][nextLv]["life"];
        nextSize = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][nextLv]["size"];
        float newSize = 1f;
        float maxSize = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][GameUtil.m_pHerosLevelCfg[m_nProfession].Count]["size"];
        // Equal lives occur at the top level, where GetNextLv returns the same level, so the
        // maximum size is used.
        if (currLife == nextLife)
        {
            newSize = maxSize;
        }
        else
        {
            // For example, size 1.0 at life 100 and 1.5 at life 200 give 1.25 at HP 150, clamped
            // between the level 1 size and the top size.
            newSize = currSize + (nextSize - currSize) * (nowLife - currLife) / (nextLife - currLife);
            float lv1Size = (float)(double)GameUtil.m_pHerosLevelCfg[m_nProfession][1]["size"];
            newSize = Mathf.Clamp(newSize, lv1Size, maxSize);
        }
        newSize = newSize * m_fSkillRatio;
        m_fSizeScale = newSize;
        // Only an immediate refresh sets the scale directly; a deferred one lets RefreshScale ease
        // toward m_fSizeScale.
        if (changeNow)
            this.m_pModelHolder.localScale = Vector3.one * newSize;
        if ((int)m_pRoleCfg["level"] != m_nLevel)
            SetLevel((int)m_pRoleCfg["level"]);
    }

    /// <summary>
    /// UpgradeInit rebuilds the skill list, so the last-use times of slots 0 to 2 are saved and
    /// written back to keep their cooldowns. Both lists need at least three skills, since FindSkill
    /// returns null for -1.
    /// </summary>
    private void RefreshLevelCfg(int templateId)
    {
        float t1 = FindSkill(GetSkillIdByIndex(0)).m_fLastUseTime;
        float t2 = FindSkill(GetSkillIdByIndex(1)).m_fLastUseTime;
        float t3 = FindSkill(GetSkillIdByIndex(2)).m_fLastUseTime;
        UpgradeInit(templateId);
        FindSkill(GetSkillIdByIndex(0)).m_fLastUseTime = t1;
        FindSkill(GetSkillIdByIndex(1)).m_fLastUseTime = t2;
        FindSkill(GetSkillIdByIndex(2)).m_fLastUseTime = t3;
    }

    /// <summary>
    /// With a maximum of 10, 3 gives 4, while 10 and 12 both give 10.
    /// </summary>
    public int GetNextLv(int lv)
    {
        if (lv >= m_nMaxLevel)
        {
            return m_nMaxLevel;
        }
        return lv + 1;
    }

    /// <summary>
    /// Fires eStart, waits fEffectTime, fires eEffect, waits the remaining fValue - fEffectTime,
    /// fires eFinish and clears the handle. StartCoroutine runs the body up to the first wait at
    /// once, so eStart fires before ChangeMotionState records the new state.
    /// </summary>
    protected IEnumerator ActionFinishCoutine(float fValue, float fEffectTime, eEventType eStart, eEventType eEffect, eEventType eFinish)
    {
        float fBlend = 0.5f;
        FireEvent(eStart);
        yield return new WaitForSeconds(fEffectTime);
        FireEvent(eEffect);

        yield return new WaitForSeconds(fValue - fEffectTime);
        FireEvent(eFinish);
        m_pActionFinishCoroutine = null;
    }

    public bool IsAttacking()
    {
        // Skill and BigSkill1 count as attacking, so FireEvent's Idle request and UseSkill treat
        // them like Attack.
        return m_MotionState == eMotionState.Attack || m_MotionState == eMotionState.Skill || m_MotionState == eMotionState.BigSkill1;
    }

    public bool IsRunning()
    {
        return m_MotionState == eMotionState.Run;
    }

    public bool IsJumping()
    {
        return m_MotionState == eMotionState.Jump || m_MotionState == eMotionState.JumpDown;
    }

    public bool IsJumpingUp()
    {
        return m_MotionState == eMotionState.Jump;
    }

    public bool IsMoving()
    {
        return m_MotionState == eMotionState.MoveForward || m_MotionState == eMotionState.MoveBackward;
    }

    public bool IsIdle()
    {
        return m_MotionState == eMotionState.Idle;
    }

    public bool IsHurt()
    {
        return m_MotionState == eMotionState.Hurt;
    }

    public bool IsDead()
    {
        return m_MotionState == eMotionState.Dead;
    }

    public bool IsAimingTarget()
    {
        return m_MotionState == eMotionState.AimTarget;
    }

    /// <summary>
    /// Checks the animator up to 20 times and waits 0.01 seconds after each check that is not yet
    /// in readyattack; once that state is seen, the remaining checks run without waiting.
    /// </summary>
    IEnumerator AimTargetCoutine(float fValue)
    {
        for (int i = 0; i < 20; ++i)
        {
            bool bRet = m_CharacterAnimator.GetCurrAnimatorState().IsName("readyattack");
            if (!bRet)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }
    }

    public float GetSinceLastChangeStateTime()
    {
        return Time.time - m_fLastChangeStateTime;
    }

    public void ChangeMotionState(eMotionState eState)
    {
        // Default animation, no action time, speed 1.
        ChangeMotionState(eState, null, 0f, 1f);
    }

    /// <summary>
    /// The own role sends the state before it is validated. Action time is divided by speed, so 1.2
    /// seconds at speed 2 gives a 0.6 second timer. Any pending finish coroutine is stopped before
    /// the new one starts.
    /// </summary>
    public void ChangeMotionState(eMotionState eState, string ActionName, float ActionTime, float ActionSpeed)
    {
        if (this as Charactor2D_My)
        {
            NetMsg_Game.SendMotionState(m_nRoleId, eState, ActionName, ActionTime, ActionSpeed);
        }

        m_CurrActionName = ActionName;
        m_fLastChangeStateTime = Time.time;
        m_Animator.speed = ActionSpeed;
        ActionTime /= ActionSpeed;
        if (m_pActionFinishCoroutine != null)
        {
            StopCoroutine(m_pActionFinishCoroutine);
            m_pActionFinishCoroutine = null;
        }

        switch (eState)
        {
            case eMotionState.Idle:
                m_CharacterAnimator.DoIdle();
                break;
            case eMotionState.Hurt:
                {
                    float fTime = m_CharacterAnimator.DoHurt();
                    // The events are all None, so this timer does not leave Hurt by itself; it
                    // only clears the handle when the animation time ends.
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fTime, 0, eEventType.None, eEventType.None, eEventType.None));
                }
                break;
            case eMotionState.MoveForward:
                m_CharacterAnimator.DoRunForward();
                break;
            case eMotionState.MoveBackward:
                m_CharacterAnimator.DoRunBackward();
                break;
            case eMotionState.Jump:
                m_CharacterAnimator.DoJump();
                break;
            case eMotionState.JumpDown:
                m_CharacterAnimator.DoJumpDown();
                break;

            case eMotionState.AimTarget:
                {
                    float fTime = m_CharacterAnimator.DoAimTarget();
                    StartCoroutine(AimTargetCoutine(fTime));
                }
                break;
            case eMotionState.Dead:
                m_CharacterAnimator.DoDie();
                break;
            case eMotionState.Attack:
                {
                    // Effect and finish both happen at the end of the action; AttackFinish then
                    // returns to Idle and handles PostCD.
                    float fTime = 0;
                    if (ActionName == null)
                    {
                        fTime = m_CharacterAnimator.DoAttack();
                    }
                    else
                    {
                        fTime = ActionTime;
                        m_CharacterAnimator.Play(ActionName);
                    }
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fTime, fTime, eEventType.AttackStart, eEventType.Attack, eEventType.AttackFinish));
                }
                break;
            case eMotionState.Skill:
                {
                    float fTime = m_CharacterAnimator.DoSkill1();
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fTime, 0, eEventType.None, eEventType.None, eEventType.None));
                }
                break;
            case eMotionState.BigSkill1:
                {
                    float fTime = m_CharacterAnimator.DoBigSkill1();
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fTime, 0, eEventType.None, eEventType.None, eEventType.None));
                }
                break;

            case eMotionState.Run:
                {
                    float fTime = 0;
                    // A named action plays that clip for the scaled config time; otherwise the
                    // default run animation supplies the time. RunFinish returns to Idle.
                    if (ActionName == null)
                    {
                        fTime = m_CharacterAnimator.DoRun();
                    }
                    else
                    {
                        fTime = ActionTime;
                        m_CharacterAnimator.Play(ActionName);
                    }
                    m_pActionFinishCoroutine = StartCoroutine(ActionFinishCoutine(fTime, 0, eEventType.None, eEventType.None, eEventType.RunFinish));
                }
                break;
            // An unknown state returns here, so m_MotionState keeps its old value.
            default:
                Debug.LogError("ChangeMotionState error " + eState.ToString());
                return;
        }
        m_MotionState = eState;
    }
    protected void OnMotionStateUpdate()
    {

    }

    /// <summary>
    /// Buff types 1 to 14 each map to one component class, with type 1 mapped to Buff_Nothing; a
    /// type outside this map is refused by AddBuff.
    /// </summary>
    void InitBuff()
    {
        m_BuffTypeMap[1] = typeof(Buff_Nothing);
        m_BuffTypeMap[2] = typeof(Buff_2);
        m_BuffTypeMap[3] = typeof(Buff_3);
        m_BuffTypeMap[4] = typeof(Buff_4);
        m_BuffTypeMap[5] = typeof(Buff_5);
        m_BuffTypeMap[6] = typeof(Buff_6);
        m_BuffTypeMap[7] = typeof(Buff_7);
        m_BuffTypeMap[8] = typeof(Buff_8);
        m_BuffTypeMap[9] = typeof(Buff_9);
        m_BuffTypeMap[10] = typeof(Buff_10);
        m_BuffTypeMap[11] = typeof(Buff_11);
        m_BuffTypeMap[12] = typeof(Buff_12);
        m_BuffTypeMap[13] = typeof(Buff_13);
        m_BuffTypeMap[14] = typeof(Buff_14);

        m_Owner = this;
    }

    /// <summary>
    /// Removes the buff types this buff opposes, then adds the component for its config type to the
    /// owner. The component is filled with the config, an instance id and the template id before
    /// PreStart runs. An unknown type returns null without adding anything.
    /// </summary>
    public Buff AddBuff(int nBuffId)
    {
        RejectBuff(nBuffId);
        JsonData pCfg = GameUtil.m_pBuffCfg[nBuffId.ToString()];
        int nType = (int)pCfg["type"];
        if (!m_BuffTypeMap.ContainsKey(nType))
        {
            return null;
        }
        Buff pBuff = m_Owner.gameObject.AddComponent(m_BuffTypeMap[nType]) as Buff;
        pBuff.m_pBuffCfg = pCfg;
        pBuff.m_nId = pBuff.GetInstanceID();
        pBuff.m_nTemplateId = nBuffId;
        pBuff.PreStart();
        return pBuff;
    }

    /// <summary>
    /// Destroys every component of each buff type listed in the comma-separated field
    /// opersiteBuffTye. For example, "3,5" removes all Buff_3 and Buff_5 components; empty,
    /// non-positive or unmapped entries are skipped, and a non-numeric entry makes int.Parse throw.
    /// </summary>
    private void RejectBuff(int buffId)
    {
        string listStr = (string)GameUtil.m_pBuffCfg[buffId + ""]["opersiteBuffTye"];
        var list = listStr.Split(',');
        foreach (var item in list)
        {
            if (string.IsNullOrEmpty(item))
            {
                continue;
            }
            int currType = int.Parse(item);
            if (currType <= 0)
            {
                continue;
            }
            if (!m_BuffTypeMap.ContainsKey(currType))
            {
                continue;
            }
            var buffs = GetComponents(m_BuffTypeMap[currType]);
            foreach (var currBuff in buffs)
            {
                if (currBuff)
                {
                    ((Buff)currBuff).DestroyMyself();
                }
            }
        }
    }

    public void DelBuff(int nBuffId)
    {

    }

    // 是否结算伤害
    public bool IsApplyedDamage()
    {
        return m_bApplyedDamage;
    }

    /// <summary>
    /// Static, so every Init reassigns the same shared table.
    /// </summary>
    public static void InitSkill()
    {
        m_pSkillCfg = GameUtil.m_pSkillCfg;
    }

    /// <summary>
    /// Linear search; the first entry with the id wins, and null means the character lacks the
    /// skill.
    /// </summary>
    public SkillData FindSkill(int nSkillId)
    {
        foreach (SkillData skillData in m_SkillIdList)
        {
            if (skillData.m_nSkillId == nSkillId)
            {
                return skillData;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false and leaves the list unchanged when the id is already present.
    /// </summary>
    public bool AddSkill(int nSkillId)
    {
        if (FindSkill(nSkillId) != null)
        {
            return false;
        }
        SkillData skillData = new SkillData();
        skillData.m_nSkillId = nSkillId;
        m_SkillIdList.Add(skillData);
        return true;
    }

    public void DelSkill(int nSkillId)
    {
        SkillData pSkillData = FindSkill(nSkillId);
        if (pSkillData == null)
        {
            return;
        }
        m_SkillIdList.Remove(pSkillData);
    }

    /// <summary>
    /// Keeps the slot and its last-use time, so the cooldown carries over to the new skill, and
    /// clears the replacement bullet prefab.
    /// </summary>
    public void ReplaceSkill(int nOldSkillId, int nNewSkillId)
    {
        SkillData pSkillData = FindSkill(nOldSkillId);
        if (pSkillData == null)
        {
            return;
        }
        pSkillData.m_nSkillId = nNewSkillId;
        pSkillData.m_NewBulletPrefab = null;
    }

    /// <summary>
    /// Elapsed time since last use over coolTime, capped at 1, where 1 means ready. For example,
    /// cooldown 4 with 1 second elapsed gives 0.25. A skill not in the list gives 0.
    /// </summary>
    public float GetSkillCoolTime(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        if (skillData != null)
        {
            JsonData skillJson = m_pSkillCfg[skillData.m_nSkillId + ""];
            float coolTime = (float)(double)skillJson["coolTime"];
            float useTime = Time.time - skillData.m_fLastUseTime;
            float fRatio = useTime / coolTime;
            fRatio = fRatio > 1 ? 1 : fRatio;
            return fRatio;
        }
        return 0;
    }

    public float GetSkillCDTime(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        if (skillData != null)
        {
            JsonData skillJson = m_pSkillCfg[skillData.m_nSkillId + ""];
            float coolTime = (float)(double)skillJson["coolTime"];
            // Remaining seconds, negative once ready; cooldown 4 with 5 seconds elapsed gives -1.
            float useTime = coolTime - (Time.time - skillData.m_fLastUseTime);
            return useTime;
        }
        return 0;
    }

    public float GetEnergyCountTime(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        if (skillData != null)
        {
            JsonData skillJson = m_pSkillCfg[skillData.m_nSkillId + ""];
            float energyconsumption = (float)(double)skillJson["energyconsumption"];
            float recoveryTime = (float)(double)m_pRoleCfg["recoveryTime"];
            float fTime = 0;

            // Seconds until MP covers the cost, negative when it already does. Cost 30, MP 10 and
            // recovery 5 give 4.
            fTime = (energyconsumption - m_fMp) / recoveryTime;

            return fTime;
        }
        return 0;
    }

    public float GetSkillCountTime(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        if (skillData != null)
        {
            JsonData skillJson = m_pSkillCfg[skillData.m_nSkillId + ""];
            float skillconsumption = (float)(double)skillJson["skillconsumption"];
            float skillrecoveryTime = (float)(double)m_pRoleCfg["SkillrecoveryTime"];
            // Same calculation for SP, using skillconsumption and SkillrecoveryTime.
            float fTime = (skillconsumption - m_fSp) / skillrecoveryTime;

            return fTime;
        }
        return 0;
    }

    public int GetSkillHandleType(int nSkillId)
    {
        JsonData skillData = m_pSkillCfg[nSkillId+""];
        return (int)skillData["handleType"];
    }

    public bool CanSkillBePackage(int nSkillId)
    {
        JsonData skillJson = m_pSkillCfg[nSkillId+""];
        return (int)skillJson["package"] == 1;
    }

    /// <summary>
    /// Returns -1 for an index at or past the end, which callers compare against skill ids; a
    /// negative index is not checked.
    /// </summary>
    public int GetSkillIdByIndex(int nIndex)
    {
        if (m_SkillIdList.Count <= nIndex)
        {
            return -1;
        }
        return m_SkillIdList[nIndex].m_nSkillId;
    }

    public JsonData GetSkillJsonDataByIndex(int nIndex)
    {
        // No bounds check; the index must be inside m_SkillIdList.
        return m_pSkillCfg[m_SkillIdList[nIndex].m_nSkillId + ""];
    }

    public JsonData GetSkillJsonDataBySkillId(int nSkillId)
    {
        return m_pSkillCfg[nSkillId + ""];
    }

    public float GetSkillMpCost(int nSkillId)
    {
        return (float)(double)m_pSkillCfg[nSkillId.ToString()]["energyconsumption"];
    }

    public float GetSkillSpCost(int nSkillId)
    {
        return (float)(double)m_pSkillCfg[nSkillId.ToString()]["skillconsumption"];
    }

    /// <summary>
    /// Reads the role config; the skill id is not used.
    /// </summary>
    public float GetMPRecoverSpeed(int nSkillId)
    {
        return (float)(double)m_pRoleCfg["recoveryTime"];
    }

    public float GetSPRecoverSpeed(int nSkillId)
    {
        return (float)(double)m_pRoleCfg["SkillrecoveryTime"];
    }

    public int GetSkillDamage(int nSkillId)
    {
        int damageValue = (int)m_pSkillCfg[nSkillId.ToString()]["damage"];
        return damageValue;
    }

    /// <summary>
    /// Always clears the charge effect; the reason is logged only for the own role.
    /// </summary>
    void UseSkillError(string reson)
    {
        if (m_pSkillChargeEffect != null)
        {
            Destroy(m_pSkillChargeEffect);
        }
        if (this as Charactor2D_My)
        {
            Debug.Log(reson);
        }
    }

    /// <summary>
    /// Dead or protected characters cannot start skills. While attacking or running, a new skill
    /// must have a strictly higher priority than the last one, for example 3 over 2, while 2 over 2
    /// is refused. Otherwise, any held skill coroutine handle blocks it. Passing CheckCanUseSkill
    /// stops the old coroutine before the new one starts.
    /// </summary>
    public void UseSkill(int nSkillId)
    {
        if (IsDead())
        {
            return;
        }
        if (m_bIsProtected)
        {
            return;
        }
        if (IsAttacking() || IsRunning())
        {
            if (m_LastUseSkillData != null)
            {
                JsonData skillCfg = m_pSkillCfg[nSkillId.ToString()];
                if ((int)skillCfg["priority"] <= (int)m_LastUseSkillData["priority"])
                {
                    return;
                }
            }
            else if (IsAttacking() || m_UseSkillCoroutine != null)
            {
                return;
            }
        }
        else if (IsAttacking() || m_UseSkillCoroutine != null)
        {
            return;
        }

        var failCode = CheckCanUseSkill(nSkillId);
        if (failCode != null)
        {
            UseSkillError(failCode);
            return;
        }

        if (m_UseSkillCoroutine != null)
        {
            StopCoroutine(m_UseSkillCoroutine);
            m_UseSkillCoroutine = null;
            m_LastUseSkillData = null;
        }
        m_nCurrentSkillId = nSkillId;
        m_UseSkillCoroutine = StartCoroutine(UseSkillCoutine(nSkillId));
    }

    public bool CheckSkillEnoughMP(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        // FindSkill must find the id; a skill the character lacks gives a null SkillData here.
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        if (m_fMp < (float)(double)pSkillCfg["energyconsumption"])
        {
            return false;
        }
        return true;
    }

    public bool CheckSkillEnoughSp(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        if (m_fSp < (float)(double)pSkillCfg["skillconsumption"])
        {
            return false;
        }
        return true;
    }

    public int GetSkillAttackDistance(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        return (int)pSkillCfg["shootDistance"];
    }

    /// <summary>
    /// Returns null when the skill can be used, or else the first failing reason. The order is slot
    /// 0 disabled, slot 1 disabled, cooldown, cast window, MP, SP. The skill must be in the
    /// character's list.
    /// </summary>
    public string CheckCanUseSkill(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        if (!m_bCanUseSkill && GetSkillIdByIndex(0) == nSkillId)
        {
            return "不允许使用技能";
        }
        if (!m_bCanSprint && GetSkillIdByIndex(1) == nSkillId)
        {
            return "不允许冲刺";
        }

        // Cooldown and preUseTime both count from m_fLastUseTime, so the longer of the two
        // decides.
        if (GetSkillCoolTime(skillData.m_nSkillId) < 1f)
        {
            return "CD冷却中";
        }
        if (Time.time - skillData.m_fLastUseTime < (float)(double)pSkillCfg["preUseTime"])
        {
            return "施法时间内";
        }
        if (!CheckSkillEnoughMP(nSkillId))
        {
            return "能量不足";
        }
        if (!CheckSkillEnoughSp(nSkillId))
        {
            return "技能点不足";
        }
        return null;
    }

    //释放技能的消息
    public void DeploySkillEffect()
    {
        // A caster that died before its effect landed drops the pending effect. UseSkillCoutine
        // calls this at once when the skill has no skill event; otherwise it runs on a later call.
        if (IsDead() || m_nHp <= 0)
        {
            m_WillUseSkillData = null;
        }
        if (m_WillUseSkillData == null)
        {
            return;
        }
        if (this as Charactor2D_My)
        {
            NetMsg_Game.SendPlayerInfo(this);
        }

        int nSkillId = m_WillUseSkillData.m_nSkillId;
        int nBulletID = m_WillUseSkillData.m_nBulletID;
        SkillData skillData = FindSkill(nSkillId);
        JsonData pSkillCfg = m_pSkillCfg[nSkillId.ToString()];

        foreach (KeyValuePair<int, int> kv in m_WillUseSkillData.m_BuffList)
        {
            int currBuffId = kv.Key;
            // Non-positive ids are skipped, so a zero buffId or buffId2 adds nothing.
            if (currBuffId <= 0)
            {
                continue;
            }
            // Team buffs go to every living player in the caster's camp, and each grant is
            // reported through SendAddBuff.
            if (kv.Value == (int)BuffConfig.eBuffTargetType.Team)
            {
                List<Charactor2D> lsEnemy = GameUtil.GetAllPlayer();
                foreach (Charactor2D target in lsEnemy)
                {
                    if (target.IsDead())
                    {
                        continue;
                    }
                    if (target.m_eCamp == m_eCamp)
                    {
                        Buff pCurrBuff = target.AddBuff(currBuffId);
                        pCurrBuff.m_nCurrUseSkillId = nSkillId;
                        NetMsg_Game.SendAddBuff(this, target, currBuffId);
                    }
                }
            }
            else if (kv.Value == (int)BuffConfig.eBuffTargetType.Monster)
            {
                // Monster buffs go to each living attack target and record the caster as the
                // buff's maker.
                for (int i = 0; i < m_AttackTargetList.Count; ++i)
                {
                    Charactor2D pMonster = m_AttackTargetList[i];
                    if (pMonster == null || pMonster.IsDead())
                    {
                        continue;
                    }
                    Buff pCurrBuff = pMonster.AddBuff(currBuffId);
                    pCurrBuff.m_pMaker = this;
                    pCurrBuff.m_nCurrUseSkillId = nSkillId;
                    NetMsg_Game.SendAddBuff(this, pMonster, currBuffId);
                }
            }
            else
            {
                // Any other target type puts the buff on the caster itself.
                Buff pCurrBuff = AddBuff(currBuffId);
                pCurrBuff.m_nCurrUseSkillId = nSkillId;
                NetMsg_Game.SendAddBuff(this, this, currBuffId);
            }
        }

        // Cleared before the callback, so a skill started from OnFinishUseSkill can store its own
        // pending effect.
        m_WillUseSkillData = null;
        this.OnFinishUseSkill(nSkillId);
    }
    /// <summary>
    /// Its only yield is the error break, so the whole body runs inside StartCoroutine before
    /// UseSkill stores the handle. It pays MP, HP and SP, stores the pending effect, stamps the use
    /// time and starts the action.
    /// </summary>
    IEnumerator UseSkillCoutine(int nSkillId)
    {
        SkillData skillData = FindSkill(nSkillId);
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        m_LastUseSkillData = pSkillCfg;
        m_nLastUseSkillId = nSkillId;
        if (skillData == null || pSkillCfg == null)
        {
            Debug.LogError("技能错误" + nSkillId);
            yield break;
        }

        m_fSkillAimingTime = 0;

        // 没有成功
        m_bApplyedDamage = false;

        float exPowerPercent = 1;
        if (m_pSkillChargeEffect != null)
        {
            Destroy(m_pSkillChargeEffect);
        }

        var actionType = eMotionState.Attack;
        float actionSpeed = 1.0f;
        // Slots 0 and 2 take their action speed from the role config; slot 1 is played as a Run
        // and removes every Buff_2 first.
        if (GetSkillIdByIndex(0) == nSkillId)
        {
            actionSpeed = (float)(double)m_pRoleCfg["skill_speed_1"];
        }
        if (GetSkillIdByIndex(2) == nSkillId)
        {
            actionSpeed = (float)(double)m_pRoleCfg["skill_speed_3"];
        }
        if (GetSkillIdByIndex(1) == nSkillId)
        {
            actionType = eMotionState.Run;
            Buff_2[] buff2s = GetComponents<Buff_2>();
            foreach (var buff in buff2s)
            {
                buff.RealDestroyMyself();
            }
        }

        AddMp(-(float)(double)pSkillCfg["energyconsumption"]);

        // The HP cost is a fraction of current HP, truncated toward zero. For example, 0.1 of 200
        // gives -20, and 0.1 of 15 gives -1.
        int hp = (int)(m_nHp * -(float)(double)pSkillCfg["hpyconsumption"]);
        AddHp(hp, null);
        // Experience is recomputed from the lowered HP.
        AddExp(hp);
        AddSp(-(float)(double)pSkillCfg["skillconsumption"]);

        m_WillUseSkillData = new WillUseSkillData();
        m_WillUseSkillData.m_BuffList = new Dictionary<int, int>();
        m_WillUseSkillData.m_BuffList.Add((int)pSkillCfg["buffId"], (int)pSkillCfg["buffTargetType1"]);
        int buffId2 = (int)pSkillCfg["buffId2"];
        // If buffId2 equals buffId, the first target type is kept.
        if (!m_WillUseSkillData.m_BuffList.ContainsKey(buffId2))
        {
            m_WillUseSkillData.m_BuffList.Add(buffId2, (int)pSkillCfg["buffTargetType2"]);
        }
        m_WillUseSkillData.m_fPowerPercent = exPowerPercent;
        m_WillUseSkillData.m_nSkillId = nSkillId;
        m_WillUseSkillData.m_fAimTargetAngle = -1;


        string szActionName = (string)pSkillCfg["action"];
        float fActionTime = (float)(double)pSkillCfg["actiontime"];
        // The cooldown starts here; skills with PostCD restart it when the attack finishes.
        skillData.m_fLastUseTime = Time.time;
        // An empty action name plays the default animation of the chosen state.
        if (szActionName.Length > 0)
        {
            ChangeMotionState(actionType, szActionName, fActionTime, actionSpeed);
        }
        else
        {
            ChangeMotionState(actionType);
        }
        if ((int)pSkillCfg["IsHaveSkillEvent"] == 0)
        {
            DeploySkillEffect();
        }
    }

    /// <summary>
    /// Returns only the first buff id of the skill's config; the skill must be in the character's
    /// list.
    /// </summary>
    public int GetBuffBySkillId(int skillId)
    {
        SkillData skillData = FindSkill(skillId);
        JsonData pSkillCfg = m_pSkillCfg[skillData.m_nSkillId.ToString()];
        int buffId = (int)pSkillCfg["buffId"];
        return buffId;
    }

    /// <summary>
    /// Virtual hook run after DeploySkillEffect; by default it forwards the skill id to
    /// m_OnFinishUseSkill when that callback is set.
    /// </summary>
    public virtual void OnFinishUseSkill(int nSkillId)
    {
        if (m_OnFinishUseSkill != null)
        {
            m_OnFinishUseSkill(nSkillId);
        }
    }
}
