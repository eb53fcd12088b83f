/*
 * Shows the death prompt with the killer's name and a ten-second countdown drawn as text and as
 * the image fill. Going home clears the players, destroys the battle UI and asks the facade to
 * reconnect to the battle server. Reviving stops the role's death coroutine, restores its health
 * and calls its reborn method. Going home, reviving and the countdown reaching zero each destroy
 * the prompt and stop the role's stored die-tips coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Patterns;
using UnityEngine.EventSystems;


public class UIDietips : MonoBehaviour
{
    private Text m_pEnemyPlayer;
    /// <summary>
    /// Static so the killer's name can be stored before the prompt exists; a prompt uses it once.
    /// </summary>
    private static string m_pEnemyName;

    private Text m_pTimeText;
    private Image m_pTimeImage;

    /// <summary>
    /// Total countdown length; the image fill is the remaining time divided by this value.
    /// </summary>
    private float m_pDeadSumUpTime = 10f;
    private float m_pCurrentTime = 10f;

    void Start ()
	{
	    m_pEnemyPlayer = transform.FindChild("tipsText").GetComponent<Text>();
	    m_pEnemyPlayer.text = string.Empty;
        // The stored name is used once and cleared, so a later prompt with no new name shows empty
        // text.
        if (m_pEnemyName !=null)
	    {
            m_pEnemyPlayer.text = "你被 <color=#FDFF74FF>" + m_pEnemyName + "</color> 吃掉了";
	        m_pEnemyName = null;
	    }
        

	    m_pTimeText = transform.FindChild("timeText").GetComponent<Text>();
	    m_pTimeImage = transform.FindChild("timeimage").GetComponent<Image>();

	    UIEventListener.Get(transform.Find("home/bg").gameObject).onClick = delegate (GameObject go, PointerEventData data)
	    {
	        GameUtil.ClearAllPlayers();
            GameObject.Destroy(MySingleton<UIBattle>.instance.gameObject);
	        AppFacade.instance.SendNotification("CMD_Connect_BattleServer");

	        GameObject.Destroy(gameObject);
            StopDieTipsCor();
	    };

	    UIEventListener.Get(transform.Find("Resurrection/bg").gameObject).onClick = delegate (GameObject go, PointerEventData data)
	    {
	        if (MySingleton<UIBattle>.instance.m_MyRole.m_pPlayerDie != null)
	        {
                StopCoroutine(MySingleton<UIBattle>.instance.m_MyRole.m_pPlayerDie);
	        }
	        
            MySingleton<UIBattle>.instance.m_MyRole.SetFullHp(10);
            MySingleton<UIBattle>.instance.m_MyRole.LifeChanged(true);
            MySingleton<UIBattle>.instance.m_MyRole.SetReborn();

	        GameObject.Destroy(gameObject);
            StopDieTipsCor();
	    };
	}

    void Update ()
	{
	    // Remaining time is clamped at zero so the displayed value and the fill never go negative.
	    if (m_pCurrentTime <= m_pDeadSumUpTime)
	    {
	        m_pCurrentTime -= Time.deltaTime;
            if (m_pCurrentTime < 0)
            {
                m_pCurrentTime = 0;
            }
	    }
	    RefreshData();
	}
    /// <summary>
    /// 记录击杀者的名字
    /// </summary>
    /// <param name="Attackername"></param>
	public static void GetAttackerName(string Attackername)
	{
	    // A null name is ignored, so the previously stored name is kept.
	    if (Attackername != null)
	    {
	        m_pEnemyName = Attackername;
	    }
	}
    
    private void RefreshData()
    {
        if (m_pCurrentTime <= 0)
        {
            m_pCurrentTime = 0;
            GameObject.Destroy(gameObject);
            StopDieTipsCor();
        }
        // Floor makes 3.7 s remaining show "3", while the fill is 3.7 / 10 = 0.37.
        m_pTimeText.text = Mathf.Floor(m_pCurrentTime).ToString();
        m_pTimeImage.fillAmount = (m_pCurrentTime) / m_pDeadSumUpTime;
    }

    private void StopDieTipsCor()
    {
        if (MySingleton<UIBattle>.instance.m_MyRole.m_pPlayerDieTipsCor != null)
        {
            StopCoroutine(MySingleton<UIBattle>.instance.m_MyRole.m_pPlayerDieTipsCor);
            // Clearing the reference means later calls from the other exit paths skip the stop.
            MySingleton<UIBattle>.instance.m_MyRole.m_pPlayerDieTipsCor = null;
        }
    }
}
