/*
 * Runs a hero-selection panel with a ten-second countdown: the player checks a toggle and presses
 * go, or the countdown runs out and the current choice is sent automatically. Back leaves the room
 * and swaps this panel for the role-choosing one.
 */
using PureSingle;
using UnityEngine;

using EatGameMsg;
using UnityEngine.UI;
using ProtoBuf;
using LitJson;
using TelvaRio;

public class UISelectHero : MySingleton<UISelectHero>
{
    Text m_pTextRecordTime;
    float m_fStartTime;
    /// <summary>
    /// Countdown length in seconds; Update shows it falling from 10 to 1.
    /// </summary>
    float m_fTotalTime = 10;

    bool m_bHasSelectHero = false;
	void Start ()
    {
		UIEventListener.Get(transform.Find("back").gameObject).onClick = (ls, hs) =>
        {
            NetMsg_Game.SendLeaveRoom();

            var goUI = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_ChooseRole");
            // worldPositionStays false keeps the prefab's own layout values under the shared
            // parent.
            goUI.transform.SetParent(this.transform.parent, false);
            goUI.AddComponent<UIChooseRole>();

            Destroy(gameObject);
        };

        UIEventListener.Get(transform.Find("go").gameObject).onClick = (ls, hs) =>
        {
            SelectHero();
        };

        m_pTextRecordTime = transform.Find("CountDown/Text").GetComponent<Text>();
        m_fStartTime = Time.time;
	}

    void SelectHero()
    {
        int nHeroId = -1;
        var pToggles = transform.GetComponentsInChildren<Toggle>();
        foreach (var pToggle in pToggles)
        {
            var pIdNode = pToggle.transform.Find("id");
            // The first checked toggle with an "id" child wins; if none qualifies, -1 is sent, and
            // non-numeric id text makes int.Parse throw.
            if (pToggle.isOn && pIdNode)
            {
                nHeroId = int.Parse(pIdNode.GetComponent<Text>().text);
                break;
            }
        }

        NetMsg_Game.SendChooseRole(MySingleton<UIBattle>.instance.m_nRoleId, nHeroId, PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"));

        // Keeps Update from calling SelectHero again once a choice has been sent.
        m_bHasSelectHero = true;
        GameUtil.OnPlayerEvent("5");

        Destroy(gameObject);
    }

	void Update ()
    {
        // Whole seconds left: at 3.7 s elapsed, 10 − floor(3.7) = 7 is shown; from 10 s on the
        // value is 0 or less and the text stops updating.
        float fTime = m_fTotalTime - Mathf.Floor(Time.time - m_fStartTime);
        if (fTime > 0)
        {
            m_pTextRecordTime.text = (int)fTime + "";
        } 
        else if(m_bHasSelectHero == false)
        {
            SelectHero();
        }
	}
}
