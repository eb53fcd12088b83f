/*
 * Runs the battle HUD as a singleton. Start wires the joystick, the skill buttons, the rank list
 * and the minimap, then schedules repeating refreshes: skill icons every 0.125 s, ranking every 2
 * s and the clock every 1 s. Update counts m_fLeftTime down and opens the game-over panel once it
 * passes zero. LateUpdate sends a ping each second, prints disconnect errors a limited number of
 * times and keeps the attack-cooldown widget over the player's role. m_MyRole is set from outside;
 * RefreshSkillIcons tolerates it being null, but the button handlers and the game-over path use it
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBattle : MySingleton<UIBattle>
{
    public Camera m_UICamera;
    public int m_nCurrUseSkillIndex;
    public Charactor2D_My m_MyRole;
    private Text[] m_pRankTextList;
    private Text m_pMyRankText;
    private GameObject m_pGameOverPanel;
    private Text m_pTimeRecord;
    private Coroutine m_chColorCoName;
    private Image m_pBtnCircle;
    private Image m_pSprintEnergy;
    private Image m_pSprintEnergyItem;
    private Text m_pScoreText;
    private GameObject m_pTouchEffect;
    private bool m_pIsCreateGameOverPanel;
    public bool m_bShowRoleInfo;
    private GameObject m_pPlayerAttackCD;
    private Image m_pPlayerCDImage;
    public static int CONST_MAX_SKILL_ICON = 3;
    /// <summary>
    /// Starts at float.MaxValue so neither the countdown colour nor game over triggers until a real
    /// duration is assigned.
    /// </summary>
    public float m_fLeftTime = float.MaxValue;
    public int m_nRoleId = -1;
    /// <summary>
    /// Kill count per character; AddKillNum inserts 1 on a character's first kill.
    /// </summary>
    public Dictionary<Charactor2D, int> m_nKillNum = new Dictionary<Charactor2D, int>();
    public eCamp m_eCamp = eCamp.None;
    private float fLastPingTime;
    private float fPingTime;
    private bool bInitTest;
    private int nGameInstanceId;
    private Text Debug_Text;

    private void Start()
    {
        // -1 means no skill button has been pressed yet.
        this.m_nCurrUseSkillIndex = -1;
        Transform fps = base.transform.Find("FPS");
        fps.gameObject.AddComponent<LTFPSPanel>().fpsText = fps.GetComponent<Text>();
        Transform joystick = base.transform.parent.Find("joystick");
        // The joystick lives under the parent canvas, not under this panel, which is why OnDestroy
        // removes it separately.
        joystick.transform.localScale = (Vector3.one * 0.7f);
        joystick.GetComponent<ETCJoystick>().userArea = base.transform.Find("JoystickMoveArea") as RectTransform;
        UIEventListener.Get(GameObject.Find("btSkill1")).onClick = delegate (GameObject go, PointerEventData data) {
        };
        // The role-choice panel is created next to this HUD under the same parent.
        GameObject chooseRole = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_ChooseRole");
        chooseRole.transform.SetParent(base.transform.parent, false);
        chooseRole.AddComponent<UIChooseRole>();
        this.m_pSprintEnergy = base.transform.Find("contains/btSkill2/power").GetComponent<Image>();
        this.m_pSprintEnergyItem = base.transform.Find("power/Image").GetComponent<Image>();
        this.m_pTouchEffect = base.transform.Find("contains/btSkill2/touch").gameObject;
        for (int i = 1; i <= CONST_MAX_SKILL_ICON; i++)
        {
            // Copied per iteration because the lambda would otherwise capture the shared loop
            // variable i and every button would see its final value.
            int nSkillIndex = i - 1;
            UIEventListener.Get(GameObject.Find(string.Format("btSkill{0}", i))).onDown = delegate (GameObject go, PointerEventData data) {
                if (this.m_MyRole.IsDead())
                {
                    return;
                }
                // Index 1 is the second button. It replays the "touch" animation from time 0, and
                // Update(0) applies the restart in the same frame. The skill is then refused if
                // the role's size scale is already at or below the level-1 size.
                if (nSkillIndex == 1)
                {
                    if (!this.m_pTouchEffect.activeInHierarchy)
                    {
                        this.m_pTouchEffect.SetActive(true);
                    }
                    this.m_pTouchEffect.transform.GetComponent<Animator>().Play("touch", -1, 0f);
                    this.m_pTouchEffect.transform.GetComponent<Animator>().Update(0f);
                    float minSize = (float) (double) GameUtil.m_pHerosLevelCfg[this.m_MyRole.m_nProfession][1]["size"];
                    if (this.m_MyRole.m_fSizeScale <= minSize)
                    {
                        return;
                    }
                }
                // Rechecked after the touch effect so the animation still plays for a dead or
                // zero-HP role while no skill fires.
                if (this.m_MyRole.IsDead() || (this.m_MyRole.m_nHp <= 0))
                {
                    return;
                }
                this.m_nCurrUseSkillIndex = nSkillIndex;
                int skillHandleType = this.m_MyRole.GetSkillHandleType(this.m_MyRole.GetSkillIdByIndex(this.m_nCurrUseSkillIndex));
                // Only handle type 1 fires on press. CheckCanUseSkill returning null is treated as
                // permission.
                if (skillHandleType == 1)
                {
                    if (this.m_MyRole.CheckCanUseSkill(this.m_MyRole.GetSkillIdByIndex(nSkillIndex)) == null)
                    {
                        this.m_MyRole.UseSkill(this.m_MyRole.GetSkillIdByIndex(this.m_nCurrUseSkillIndex));
                    }
                }
            };
        }
        Transform toggleShowRoleInfo = base.transform.Find("Toggle_showRoleInfo");
        toggleShowRoleInfo.gameObject.SetActive(false);
        this.m_bShowRoleInfo = false;
        // Skill icons refresh eight times a second; the rank list every 2 s; the clock every 1 s
        // starting after 0.5 s.
        base.InvokeRepeating("RefreshSkillIcons", 0f, 0.125f);
        this.InitRankList();
        base.InvokeRepeating("RefreshRankList", 0f, 2f);
        this.m_pTimeRecord = base.transform.Find("Text_record").GetComponent<Text>();
        base.InvokeRepeating("RefreshTime", 0.5f, 1f);
        GameObject miniMap = base.transform.Find("MiniMap2").gameObject;
        miniMap.SetActive(true);
        miniMap.AddComponent<MiniMap>();
        this.m_pBtnCircle = base.transform.Find("contains/btSkill1/power").GetComponent<Image>();
        // The spaces are part of the child names this path must match.
        this.m_pScoreText = base.transform.Find(" scorebg/Text_ score").GetComponent<Text>();
        this.m_pPlayerAttackCD = base.transform.Find("UI_AttackCD").gameObject;
        this.m_pPlayerCDImage = this.m_pPlayerAttackCD.transform.Find("attackcd/cd").GetComponent<Image>();
    }

    private void OnDestroy()
    {
        Transform joystick = base.transform.parent.Find("joystick");
        if (joystick)
        {
            // Needed because the joystick is a sibling, so destroying this panel alone leaves it
            // behind.
            UnityEngine.Object.Destroy(joystick.gameObject);
        }
        if (this.m_chColorCoName != null)
        {
            // Stops the blink loop, which never ends on its own.
            base.StopCoroutine(this.m_chColorCoName);
        }
    }

    private void RefreshTime()
    {
        this.m_pTimeRecord.text = GameUtil.GetTimeFormat(this.m_fLeftTime);
        this.ChangeTimeColor();
    }

    private void ChangeTimeColor()
    {
        // Starts blinking once under 31 seconds. The stored handle prevents a second coroutine on
        // later ticks.
        if ((this.m_fLeftTime < 31f) && (this.m_chColorCoName == null))
        {
            this.m_chColorCoName = base.StartCoroutine(this.ChangeTimeColorTwice());
        }
    }

    /// <summary>
    /// Alternates red and white. Each half lasts 0.5 s, dropping to 0.25 s once under 11 seconds,
    /// and it does not slow down again.
    /// </summary>
    private IEnumerator ChangeTimeColorTwice()
    {
        float seconds = 0.5f;
        while (true)
        {
            if (this.m_fLeftTime < 11f)
            {
                seconds = 0.25f;
            }
            this.m_pTimeRecord.color = Color.red;
            yield return new WaitForSeconds(seconds);
            this.m_pTimeRecord.color = Color.white;
            yield return new WaitForSeconds(seconds);
        }
    }

    public void AddKillNum(Charactor2D key)
    {
        if (this.m_nKillNum.ContainsKey(key))
        {
            this.m_nKillNum[key]++;
        }
        else
        {
            this.m_nKillNum.Add(key, 1);
        }
    }

    private void InitRankList()
    {
        // Ten slots are looked up by child names "1" to "10", and the player's own line by "11".
        this.m_pRankTextList = new Text[10];
        Transform parent = base.transform.Find("ranking");
        for (int i = 0; i < this.m_pRankTextList.Length; i++)
        {
            this.m_pRankTextList[i] = parent.Find((i + 1) + string.Empty).GetComponent<Text>();
            this.m_pRankTextList[i].text = string.Empty;
        }
        this.m_pMyRankText = parent.Find(11 + string.Empty).GetComponent<Text>();
        this.m_pMyRankText.text = string.Empty;
    }

    public void RefreshRankList()
    {
        if (this.m_pRankTextList != null)
        {
            Charactor2D[] rankingByExp = GameUtil.GetRankingByExp();
            Transform ranking = base.transform.Find("ranking");
            bool myRankWritten = false;
            // Runs over whichever is longer, the ranking or the ten slots. With 15 players and the
            // player at index 12, slots 0 to 9 are filled, index 12 writes the own line, and index
            // 13 breaks. If the player never appears, the loop runs to the end.
            for (int i = 0; i < Mathf.Max(rankingByExp.Length, this.m_pRankTextList.Length); i++)
            {
                Transform rankImage;
                if ((i > (this.m_pRankTextList.Length - 1)) && myRankWritten)
                {
                    break;
                }
                // Past the ranking length, i is always below 10 here, so the slot index is in
                // range. Those slots are cleared and their image hidden.
                if (i < rankingByExp.Length)
                {
                    if (i < this.m_pRankTextList.Length)
                    {
                        this.RankListRule(i, this.m_pRankTextList[i], rankingByExp[i].GetName());
                        rankImage = ranking.Find((i + 1) + "/Image");
                        if ((rankImage != null) && !rankImage.gameObject.activeInHierarchy)
                        {
                            rankImage.gameObject.SetActive(true);
                        }
                    }
                    if (rankingByExp[i] is Charactor2D_My)
                    {
                        this.MyRankRule(i, this.m_pMyRankText, rankingByExp[i].GetName());
                        myRankWritten = true;
                    }
                }
                else
                {
                    this.m_pRankTextList[i].text = string.Empty;
                    rankImage = ranking.Find((i + 1) + "/Image");
                    if ((rankImage != null) && rankImage.gameObject.activeInHierarchy)
                    {
                        rankImage.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void RankListRule(int rank, Text rankText, string name)
    {
        // The top three show only the padded name, leaving room for the slot image. Ranks 4 to 9
        // get the number and three spaces; rank 10 (index 9) gets two spaces because "10" has two
        // digits.
        if (rank > 2)
        {
            if (rank == 9)
            {
                rankText.text = rank + 1 + "  " + name;
            }
            else
            {
                rankText.text = rank + 1 + "   " + name;
            }
        }
        else
        {
            rankText.text = "     " + name;
        }
        if (rankText.transform.childCount > 0)
        {
            rankText.transform.GetChild(0).gameObject.SetActive(true);
        }
    }

    private void MyRankRule(int rank, Text rankText, string name)
    {
        // Same layout rule, but ranks of 10 and beyond all use two spaces, and the medal image is
        // shown only for the top three.
        Image medalImage = rankText.transform.Find("Image").GetComponent<Image>();
        if (rank > 2)
        {
            medalImage.gameObject.SetActive(false);
            if (rank >= 9)
            {
                rankText.text = rank + 1 + "  " + name;
            }
            else
            {
                rankText.text = rank + 1 + "   " + name;
            }
        }
        else
        {
            rankText.text = "     " + name;
            medalImage.gameObject.SetActive(true);
            // Index 0, 1 and 2 load the first, second and third place sprites respectively.
            Sprite sprite = null;
            if (rank == 0)
            {
                sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO1", typeof(Sprite)) as Sprite;
            }
            else if (rank == 1)
            {
                sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO2", typeof(Sprite)) as Sprite;
            }
            else if (rank == 2)
            {
                sprite = AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO3", typeof(Sprite)) as Sprite;
            }
            medalImage.sprite = sprite;
        }
    }

    private void RefreshSkillIcons()
    {
        if (this.m_MyRole == null)
        {
            return;
        }
        // The first button's ring shows SP and the second shows MP; a flat MP bar is filled as
        // well.
        this.SkillCircleValue(this.m_pBtnCircle, this.m_MyRole.m_fSp, this.m_MyRole.m_fMaxSp);
        this.SkillCircleValue(this.m_pSprintEnergy, this.m_MyRole.m_fMp, this.m_MyRole.m_fMaxMp);
        this.m_pSprintEnergyItem.fillAmount = this.m_MyRole.m_fMp / this.m_MyRole.m_fMaxMp;
        this.m_pScoreText.text = this.m_MyRole.m_nExp.ToString();
        for (int i = 1; i <= CONST_MAX_SKILL_ICON; i++)
        {
            if (this.m_MyRole == null)
            {
                break;
            }
            int index = i - 1;
            int skillId = this.m_MyRole.GetSkillIdByIndex(index);
            // A negative id means no skill in that slot, so the slot is left untouched.
            if (skillId >= 0)
            {
                Image cdImage = GameObject.Find(string.Format("contains/btSkill{0}/Image", i)).GetComponent<Image>();
                Text cdText = GameObject.Find(string.Format("contains/btSkill{0}/Text", i)).GetComponent<Text>();
                cdImage.color = Color.blue;
                float skillMpCost = this.m_MyRole.GetSkillMpCost(skillId);
                float skillSpCost = this.m_MyRole.GetSkillSpCost(skillId);
                // The resource checked is chosen in order: MP cost if any, else SP cost, else a
                // plain cooldown.
                if (skillMpCost > 0f)
                {
                    if (this.m_MyRole.CheckSkillEnoughMP(skillId))
                    {
                        cdImage.fillAmount = 0f;
                        cdText.text = string.Empty;
                        // When the first skill becomes usable while the overhead cooldown is
                        // shown, it is emptied and hidden 0.2 s later.
                        if (this.m_pPlayerAttackCD.activeInHierarchy && (i == 1))
                        {
                            this.m_pPlayerCDImage.fillAmount = 0f;
                            base.Invoke("DelayToHideAttackCD", 0.2f);
                        }
                    }
                    else
                    {
                        // The fill shows the missing share. With cost 20, MP 5 and recovery 3 per
                        // second, fill is 0.75 and the text reads ceil(15 / 3) = 5.
                        cdImage.fillAmount = 1f - (this.m_MyRole.m_fMp / skillMpCost);
                        float mpWaitTime = (skillMpCost - this.m_MyRole.m_fMp) / this.m_MyRole.GetMPRecoverSpeed(skillId);
                        cdText.text = Math.Ceiling(mpWaitTime) + string.Empty;
                        this.ShowPlayerAttackCD(i, this.m_MyRole.m_fMp / skillMpCost);
                    }
                }
                else if (skillSpCost > 0f)
                {
                    if (this.m_MyRole.CheckSkillEnoughSp(skillId))
                    {
                        cdImage.fillAmount = 0f;
                        cdText.text = string.Empty;
                        if (this.m_pPlayerAttackCD.activeInHierarchy && (i == 1))
                        {
                            this.m_pPlayerCDImage.fillAmount = 0f;
                            base.Invoke("DelayToHideAttackCD", 0.2f);
                        }
                    }
                    else
                    {
                        cdImage.fillAmount = 1f - (this.m_MyRole.m_fSp / skillSpCost);
                        float spWaitTime = (skillSpCost - this.m_MyRole.m_fSp) / this.m_MyRole.GetSPRecoverSpeed(skillId);
                        cdText.text = Math.Ceiling(spWaitTime) + string.Empty;
                        this.ShowPlayerAttackCD(i, this.m_MyRole.m_fSp / skillSpCost);
                    }
                }
                else
                {
                    SkillData skill = this.m_MyRole.FindSkill(skillId);
                    float fLastUseTime = skill.m_fLastUseTime;
                    if (skillId == this.m_MyRole.GetSkillIdByIndex(0))
                    {
                        // For the first slot the later of its own use and skill 20700's use
                        // counts, so either one starts the shared cooldown.
                        fLastUseTime = Mathf.Max(fLastUseTime, this.m_MyRole.FindSkill(20700).m_fLastUseTime);
                    }
                    float coolTime = (float) (double) GameUtil.m_pSkillCfg[string.Concat(new object[] { skillId, string.Empty })]["coolTime"];
                    float elapsed = Time.time - fLastUseTime;
                    if (elapsed > coolTime)
                    {
                        cdImage.fillAmount = 0f;
                        cdText.text = string.Empty;
                        if (this.m_pPlayerAttackCD.activeInHierarchy && (i == 1))
                        {
                            this.m_pPlayerCDImage.fillAmount = 0f;
                            base.Invoke("DelayToHideAttackCD", 0.2f);
                        }
                    }
                    else
                    {
                        // With coolTime 4 and 1 s elapsed, fill is 0.75 and the text shows ceil(3)
                        // = 3.
                        cdImage.fillAmount = 1f - (elapsed / coolTime);
                        cdText.text = Mathf.Ceil(coolTime - elapsed) + string.Empty;
                        this.ShowPlayerAttackCD(i, elapsed / coolTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only button 1 drives the overhead widget, and not while the role is attacking. Its fill is
    /// the remaining share, so progress 0.25 shows 0.75.
    /// </summary>
    private void ShowPlayerAttackCD(int order, float fillamount)
    {
        if (order == 1)
        {
            if (this.m_MyRole.IsAttacking())
            {
                return;
            }
            if (this.m_pPlayerAttackCD != null)
            {
                if (!this.m_pPlayerAttackCD.activeInHierarchy)
                {
                    this.m_pPlayerAttackCD.SetActive(true);
                }
                this.m_pPlayerCDImage.fillAmount = 1f - fillamount;
            }
        }
    }

    private void ChasePlayerPosition()
    {
        // Converts the role's world position to an anchored position on the parent canvas each
        // LateUpdate, so the widget follows the role.
        if (this.m_pPlayerAttackCD && (this.m_MyRole != null))
        {
            Vector2 rolePos = this.m_MyRole.gameObject.transform.position;
            this.m_pPlayerAttackCD.transform.GetComponent<RectTransform>().anchoredPosition = GameUtil.WorldToUIPoint(MySingleton<UIBattle>.instance.transform.parent.GetComponent<Canvas>(), new Vector3(rolePos.x, rolePos.y, 0f));
        }
    }

    private void DelayToHideAttackCD()
    {
        this.m_pPlayerAttackCD.SetActive(false);
    }

    private void SkillCircleValue(Image circleImage, float current, float max)
    {
        if (max > 0f)
        {
            float ratio = current / max;
            Sprite overrideSprite = null;
            // Picks one of four sprites by quarter, e.g. ratio 0.6 gives power75. A ratio above 1
            // or below 0 leaves the override null, and Unity then draws the Image's normal sprite.
            // A max of 0 or less changes nothing.
            if ((ratio <= 1f) && (ratio > 0.75f))
            {
                overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/power100", typeof(Sprite)) as Sprite;
            }
            else if ((ratio <= 0.75f) && (ratio > 0.5f))
            {
                overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/power75", typeof(Sprite)) as Sprite;
            }
            else if ((ratio <= 0.5f) && (ratio > 0.25f))
            {
                overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/power50", typeof(Sprite)) as Sprite;
            }
            else if ((ratio <= 0.25f) && (ratio >= 0f))
            {
                overrideSprite = AssetMgr.instance.LoadRes("Prefabs/Icon/power25", typeof(Sprite)) as Sprite;
            }
            circleImage.overrideSprite = overrideSprite;
        }
    }

    private void Update()
    {
        this.m_fLeftTime -= Time.deltaTime;
        // Both the panel reference and the flag are checked, so the panel is created only once
        // even if it is destroyed later.
        if (((this.m_fLeftTime < 0f) && !this.m_pGameOverPanel) && !this.m_pIsCreateGameOverPanel)
        {
            this.m_pGameOverPanel = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Gameover");
            this.m_pGameOverPanel.transform.SetParent(base.transform.parent);
            this.m_pGameOverPanel.AddComponent<UIGameover>();
            this.m_pGameOverPanel.transform.localPosition = Vector3.zero;
            this.m_pGameOverPanel.transform.localScale = Vector3.one;
            this.m_pIsCreateGameOverPanel = true;
            // Disabling the monster manager and zeroing the auto-move direction stop play behind
            // the panel.
            MySingleton<MonsterMgr>.instance.gameObject.SetActive(false);
            this.m_MyRole.m_vAutoDir = Vector2.zero;
        }
    }

    public void RefreshSkillBtns()
    {
        for (int i = 1; i <= 3; i++)
        {
            if (i == 1)
            {
                // The SP ring appears only when the role has any max SP.
                this.m_pBtnCircle.transform.gameObject.SetActive(this.m_MyRole.m_fMaxSp > 0f);
            }
            // Skill ids come from the level-1 row. A negative id moves that button far off screen
            // instead of deactivating it.
            int skillId = (int) GameUtil.m_pHerosLevelCfg[this.m_MyRole.m_nProfession][1]["skill_" + i];
            if (skillId < 0)
            {
                base.transform.Find("contains/btSkill" + i).position = (Vector3.one * 10000f);
            }
        }
    }

    private void LateUpdate()
    {
        if (!this.bInitTest)
        {
            // The first LateUpdate tags this game instance with a timestamp, so replies from other
            // instances can be ignored.
            this.bInitTest = true;
            this.nGameInstanceId = GameUtil.GetTimeStamp();
            // Ping消息回包
            MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.RegEvent(177, MsgPingCallBack);
        }
        // 发送Ping消息
        if (Time.time - fLastPingTime > 1)
        {
            // At most one ping per second, carrying the instance id and the send time for the
            // round trip.
            fLastPingTime = Time.time;
            var pingMsg = new EatGameMsg.MsgPing();
            pingMsg.nId = nGameInstanceId;
            pingMsg.fTime = Time.time;
            var MsgData = ProtobufHelper.Serialize(pingMsg);
            NetMsg_Game.SendToAllPlayer(177, MsgData);
        }
        // Runs while the battle connection is closed, at most nShowErrCount times. Only the first
        // pass calls OnDisconnect; both passes dump the last error messages.
        if (!MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.IsOpen() && (this.nShowErrCount > 0))
        {
            if (this.nShowErrCount == 1)
            {
                GameUtil.OnDisconnect();
            }
            Debug.LogError("=================================");
            List<string> lastErrMsgs = MySingleton<LuaGameMain>.instance.m_BattleMsgHandler.GetLastErrMsg();
            foreach (string errMsg in lastErrMsgs)
            {
                Debug.LogError(errMsg);
            }
            this.nShowErrCount--;
            Debug.LogError("=================================");
        }

        this.ChasePlayerPosition();
    }

    // Ping回包
    void MsgPingCallBack(int nMsgId, byte[] MsgData)
    {
        // Round trip is the current time minus the echoed send time, e.g. sent at 10.0 and
        // received at 10.085 gives 0.085 s, shown as about 85 ms.
        var Msg = ProtobufHelper.DeSerialize<EatGameMsg.MsgPing>(MsgData);
        if (Msg.nId != nGameInstanceId) { return; }
        fPingTime = Time.time - Msg.fTime;
        FPSAndPingRecord.SetPing(fPingTime);
        if (Debug_Text == null)
        {
            Debug_Text = transform.Find("Debug_Text").GetComponent<Text>();
        }
        Debug_Text.text = "网络延迟:" + (Math.Round(fPingTime,3) * 1000);
    }

    /// <summary>
    /// Limits the disconnect error dump to two passes.
    /// </summary>
    int nShowErrCount = 2;

    void OnDisable()
    {
        // Only the skill-icon refresh is cancelled here; the rank and clock refreshes are not.
        base.CancelInvoke("RefreshSkillIcons");
    }
}
