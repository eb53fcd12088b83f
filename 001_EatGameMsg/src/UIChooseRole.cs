/*
 * Runs the pre-match screen, where the player sets a name and starts or cancels online matching.
 * Start restores or generates the player and account names, picks a random avatar and wires the
 * About and Go buttons. A press on Go shrinks the button and, 0.2 s later, GameStartCallBack
 * checks the name against a blocked-name table, saves it and sends a match or cancel request. The
 * server's replies arrive through OnMatchRoom, which flips the matching state and puts the press
 * handler back, and OnMatchRoomComplete, which opens hero selection and destroys this screen.
 * While matching, Update writes the elapsed seconds into the matching label.
 */
using PureSingle;
using PureMVC.Interfaces;
using UnityEngine.EventSystems;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using DG.Tweening;
using PureMVC.Patterns;

public class UIChooseRole : MySingleton<UIChooseRole>
{
    private InputField m_PlayerName;
    private GameObject m_pInvailNameTips;

    //联机匹配
    private bool m_bIsMatching = false;
    private Button m_pBtnMatch;
    private Transform m_pBtnText;
    private Text m_pMatchText;
    /// <summary>
    /// Set by OnMatchRoom; Update measures the elapsed waiting time from it.
    /// </summary>
    private float m_fMatchStartTime;

    private GameObject m_pUIAbout;
    /// <summary>
    /// Once set by OnMatchRoomComplete, any later OnMatchRoom call is ignored.
    /// </summary>
    private bool m_bHasMatchComplete;
    /// <summary>
    /// Kept in a field so GameStartCallBack and OnMatchRoom can reattach the same handler after it
    /// has been cleared.
    /// </summary>
    private UIEventListener.VoidHandle m_OnGoDown;

    /// <summary>
    /// Returns the number in the "id" child text of the named Toggle when that toggle is on, and -1
    /// when it is off; Int32.Parse throws if that text is not an integer.
    /// </summary>
    private int GetTemplateId(string name)
    {
        int nTemplateId = -1;
        Toggle tog = transform.Find(name).GetComponent<Toggle>();
        if (tog.isOn)
        {
            nTemplateId = Int32.Parse(tog.transform.Find("id").GetComponent<Text>().text);
        }
        return nTemplateId;
    }

    void Start()
    {
        GameUtil.OnPlayerEvent("3");
        m_PlayerName = transform.Find("gamestar/name/Input_Name").GetComponent<InputField>();

        // Fixed prefix plus the timestamp text without its first five characters, so "1234567890"
        // gives the prefix followed by "67890".
        string guestName = "游客" + GameUtil.GetTimeStamp().ToString().Substring(5);

        if (PlayerPrefs.HasKey("PlayerName"))
        {
            m_PlayerName.text = PureSingleton<LocalDataMgr>.instance.GetString("PlayerName");
        }
        else
        {
            // The two halves come from independently chosen rows of the name table, so a generated
            // name can pair parts from different rows.
            int leftIndex = UnityEngine.Random.Range(0, GameUtil.m_pMonster_NameCfg.Count);
            String leftName = (string)GameUtil.m_pMonster_NameCfg[leftIndex]["liftname"];

            int rightIndex = UnityEngine.Random.Range(0, GameUtil.m_pMonster_NameCfg.Count);
            String rightName = (string)GameUtil.m_pMonster_NameCfg[rightIndex]["rightname"];

            m_PlayerName.text = leftName + rightName;
            PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
        }

        Text accountName = transform.Find("player/Text_name").GetComponent<Text>();
        // The guest name is stored only the first time, so an existing account name is kept.
        if (!PlayerPrefs.HasKey("AccountName"))
        {
            PureSingleton<LocalDataMgr>.instance.SetString("AccountName", guestName);
        }
        accountName.text = PureSingleton<LocalDataMgr>.instance.GetString("AccountName");

        Image picIcon = transform.Find("player/icon").GetComponent<Image>();
        RandomGetIcon(picIcon);

        Text accountID = transform.Find("player/Text_id").GetComponent<Text>();
        accountID.text = "ID:" + PureSingleton<GlobalData>.instance.m_nGUID;

        m_pBtnMatch = transform.Find("gamestar/go").GetComponent<Button>();
        m_pBtnText = m_pBtnMatch.transform.Find("Text");
        m_pMatchText = m_pBtnMatch.transform.Find("MatchingText").GetComponent<Text>();

        m_pInvailNameTips = transform.Find("gamestar/name/Text").gameObject;
        m_pInvailNameTips.SetActive(false);

        UIEventListener.Get(transform.Find("about").gameObject).onClick = delegate(GameObject go, PointerEventData data)
        {
            m_pUIAbout = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_About");
            m_pUIAbout.transform.SetParent(transform.parent, false);
            m_pUIAbout.AddComponent<UIAbout>();
        };
        // The handler clears itself after the first press so repeated taps cannot queue several
        // start callbacks while the 0.2 s tween runs; a blocked name or the server's answer puts it back.
        m_OnGoDown = delegate (GameObject go, PointerEventData data)
        {
            GameUtil.DOTweenScale(go, new Vector3(0.85f, 0.85f, 0.85f), 0.2f);
            GameUtil.OnPlayerEvent("4");
            GameUtil.DOTweenScale(go, Vector3.one, 0.2f);
            Invoke("GameStartCallBack", 0.2f);
            UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = null;
        };
        UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = m_OnGoDown;
    }

    bool JudgInvailName()
    {
        bool bValidName = true;
        string name = m_PlayerName.text;
        if (GameUtil.m_pInvaildNameCfg.ContainsKey(name))
        {
            bValidName = false;
        }

        return bValidName;
    }

    void GameStartCallBack()
    {
        // On a blocked name the press handler comes back so another name can be tried.
        if (!JudgInvailName())
        {
            // The tip is only switched on when it exists and is not already visible.
            if (m_pInvailNameTips && !m_pInvailNameTips.activeInHierarchy)
            {
                m_pInvailNameTips.SetActive(true);
            }
            UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = m_OnGoDown;
            return;
        }
        if (m_pInvailNameTips.activeInHierarchy)
        {
            m_pInvailNameTips.SetActive(false);
        }

        int nTemplateId = -1;
        Toggle[] toggles = gameObject.GetComponentsInChildren<Toggle>();


        // Takes the first toggle that is on with an id above zero; if none is on, the value stays
        // -1.
        foreach (Toggle tog in toggles)
        {
            if (tog.isOn)
            {
                nTemplateId = Int32.Parse(tog.transform.Find("id").GetComponent<Text>().text);
                if (nTemplateId > 0)
                {
                    break;
                }
            }
        }

        PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
        PureSingleton<LocalDataMgr>.instance.Save();

        // Sends true to start matching when idle and false to cancel while matching; the state
        // itself only changes when OnMatchRoom runs.
        NetMsg_Game.SendMatch(!m_bIsMatching);

        // Both handlers stay cleared until OnMatchRoom reattaches onDown, so the player cannot
        // press again before the server answers.
        UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = null;
        UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onUp = null;
    }



    /// <summary>
    /// Sets the target's scale to startScale, then tweens it to endScale over t seconds and calls
    /// func afterwards, passing args only when it is not null. SetUpdate(true) runs the tween on
    /// unscaled time, so it still plays when Time.timeScale is zero. Nothing happens if the target
    /// has no RectTransform.
    /// </summary>
    public void DOTweenScaleCallBackArgument(GameObject target, Vector3 startScale, Vector3 endScale, float t, ILuaFunction func, params object[] args)
    {
        RectTransform rectTransform = target.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.localScale = startScale;
            var tween = rectTransform.DOScale(endScale, t).OnComplete(() =>
            {
                if (func != null)
                {
                    if (args == null)
                        func.Call();
                    else
                        func.Call(args);
                }
            });
            tween.SetUpdate(true);
        }
    }


    void RandomGetIcon(Image picIcon)
    {
        string[] aIcon = { "wuzei", "hetun", "shayu", "jingyu" };
        int tmpIndex = 0;
        // Range with int bounds excludes the upper bound, so each of the four names is picked with
        // equal chance.
        tmpIndex = UnityEngine.Random.Range(0, aIcon.Length);
        picIcon.overrideSprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/" + aIcon[tmpIndex], typeof(Sprite));
    }

	/// <summary>
	/// 匹配房间
	/// </summary>
	public void OnMatchRoom()
	{
        //收到 房间匹配完了就不让再改变
        if (m_bHasMatchComplete)
	    {
	        return;
	    }

        // Each server reply toggles the state, so replies must alternate between start and cancel
        // to keep the label right.
        m_bIsMatching = !m_bIsMatching;

        //手动解除按钮按下动画
        m_pBtnMatch.enabled = true;
        // Reattaches the press handler, which GameStartCallBack cleared, so the player can press
        // again to cancel or retry.
        UIEventListener.Get(transform.Find("gamestar/go/bg").gameObject).onDown = m_OnGoDown;

        //开始等待匹配时间
        m_fMatchStartTime = Time.time;

        m_pBtnText.gameObject.SetActive(!m_bIsMatching);
        m_pMatchText.gameObject.SetActive(m_bIsMatching);
	}

	public void OnMatchRoomComplete()
	{
        // The new panel goes under the same parent as this screen before this screen is destroyed.
        GameObject selectHeroGo = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_SelectHero");
        selectHeroGo.transform.SetParent(transform.parent, false);
        selectHeroGo.AddComponent<UISelectHero>();

        PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", m_PlayerName.text);
        PureSingleton<LocalDataMgr>.instance.Save();

        m_bHasMatchComplete = true;

        Destroy(gameObject);
	}

	void Update()
	{
        //匹配时间
        if (m_bIsMatching)
        {
            // Replaces every run of digits in the label with the elapsed seconds rounded up: 2.3 s
            // gives "3". A label with no digits is left unchanged.
            Regex regex = new Regex(@"\d+");
            m_pMatchText.text = regex.Replace(m_pMatchText.text, Mathf.Ceil(Time.time - m_fMatchStartTime) + string.Empty);
        }
	}

    void OnDestroy()
    {
        Destroy(m_pUIAbout);
    }
}
