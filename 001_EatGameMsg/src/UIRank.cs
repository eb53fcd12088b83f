/*
 * Fills the settlement leaderboard from the players ranked by experience. ShowRankList adds up to
 * ten rows from a prefab, then fills a fixed row for the first Charactor2D_My it finds in the full
 * ranking, so the local player shows even outside the top ten. Each row shows a medal or place
 * number, fish name and icon, player name, score and kill count. Start builds the list before
 * calling GameUtil.ClearAllPlayers. The exit button destroys this panel and the battle UI and asks
 * the facade to reconnect to the battle server.
 */
using UnityEngine;
using UnityEngine.UI;
using PureMVC.Patterns;
using UnityEngine.EventSystems;


public class UIRank : MonoBehaviour
{
	void Start ()
	{
        GameUtil.OnPlayerEvent("6");
	    ShowRankList();
        GameUtil.ClearAllPlayers();

	    UIEventListener.Get(transform.Find("exit").gameObject).onClick = delegate (GameObject go, PointerEventData data)
	    {
            Destroy(gameObject);
            Destroy(MySingleton<UIBattle>.instance.gameObject);
            AppFacade.instance.SendNotification("CMD_Connect_BattleServer");
	        GameUtil.OnPlayerEvent("7");
	     };
	}

    //排行榜
    private void ShowRankList()
    {
        Charactor2D[] ranking = GameUtil.GetRankingByExp();
        Transform contentTransform = transform.Find("Scroll View/Viewport/Content");
        // At most ten rows are created, even when more players are ranked.
        for (int i = 0; i < Mathf.Min(ranking.Length, 10); i++)
        {
            Transform rankItem = AssetMgr.instance.LoadInstance("Prefabs/UI/RankingItem").transform;
            rankItem.SetParent(contentTransform);

            rankItem.localScale = Vector3.one;

            GameObject rankObj = rankItem.transform.Find("Text_rank").gameObject;
            ShowRankImageOrText(i, rankObj);

            rankItem.Find("Text_fishName").GetComponent<Text>().text = (string)(ranking[i].m_pRoleCfg)["name"];
            rankItem.Find("Text_playerName").GetComponent<Text>().text = ranking[i].GetName();
            // The icon path is the mapped name plus an "s" suffix, so "shayu" loads
            // "Prefabs/Icon/shayus".
            string iconName = GetIconName((string)(ranking[i].m_pRoleCfg)["name"]);
            rankItem.Find("icon").GetComponent<Image>().overrideSprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/"+iconName +"s", typeof(Sprite));
            rankItem.Find("Text_score").GetComponent<Text>().text = ranking[i].m_nExp + string.Empty;

            Sprite task1bg1 = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/Settlementbg01", typeof(Sprite));
            Sprite task1bg2 = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/Settlementbg02", typeof(Sprite));
            // Even indexes get the first background and odd indexes the second, so neighbouring
            // rows alternate.
            rankItem.Find("bg").GetComponent<Image>().overrideSprite = i % 2 == 0 ? task1bg1 : task1bg2;

            int nKillNum = 0;
            // Players with no entry in the kill table show 0.
            if (MySingleton<UIBattle>.instance.m_nKillNum.ContainsKey(ranking[i]))
            {
                nKillNum = MySingleton<UIBattle>.instance.m_nKillNum[ranking[i]];
            }
            rankItem.Find("Text_killnumber").GetComponent<Text>().text =  nKillNum + string.Empty;
        }

        // Searches the whole ranking, not just the top ten, so i can be any place, for example 12
        // for thirteenth.
        for (int i = 0; i < ranking.Length; i++)
        {
            if (ranking[i] is Charactor2D_My)
            {
                GameObject rankObj = transform.Find("RankingItemself/Text_rank").gameObject;
                ShowRankImageOrText(i, rankObj);

                // The fish name here comes from the battle UI's own role, while the icon below
                // uses the ranked entry's config.
                transform.Find("RankingItemself/Text_fishName").GetComponent<Text>().text = (string)(MySingleton<UIBattle>.instance.m_MyRole.m_pRoleCfg)["name"];
                transform.Find("RankingItemself/Text_playerName").GetComponent<Text>().text =ranking[i].GetName();
                string iconName = GetIconName((string)(ranking[i].m_pRoleCfg)["name"]);
                transform.Find("RankingItemself/icon").GetComponent<Image>().overrideSprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/" + iconName + "s", typeof(Sprite));
                transform.Find("RankingItemself/Text_score").GetComponent<Text>().text = ranking[i].m_nExp + string.Empty;

                int nKillNum = 0;
                if (MySingleton<UIBattle>.instance.m_nKillNum.ContainsKey(ranking[i]))
                {
                    nKillNum = MySingleton<UIBattle>.instance.m_nKillNum[ranking[i]];
                }
                transform.Find("RankingItemself/Text_killnumber").GetComponent<Text>().text = nKillNum + string.Empty;

                break;
            }
        }
    }

    /// <summary>
    /// Maps one of four fixed fish names to its icon base name; any other name gives an empty
    /// string, so the path becomes "Prefabs/Icon/s".
    /// </summary>
    string GetIconName(string chineseName)
    {
        string result=string.Empty;

        if (chineseName == "鲨鱼")
        {
            result="shayu";
        }
        else if(chineseName == "乌贼")
        {
            result = "wuzei";
        }
        else if (chineseName == "鲸鱼")
        {
            result = "jingyu";
        }
        else if (chineseName == "河豚")
        {
            result = "hetun";
        }

        return result;
    }

    /// <summary>
    /// 前三名显示金，银，铜牌，其余显示名次
    /// </summary>
    /// <param name="rank"></param>
    /// <param name="rankObj"></param>
    void ShowRankImageOrText(int rank, GameObject rankObj)
    {
        Text rankText = rankObj.transform.GetComponent<Text>();
        Image rankImage = rankObj.transform.Find("Image").GetComponent<Image>();

        if (rank > 2)
        {
            rankText.text = rank == 9 ? "10" : (rank + 1) + string.Empty;
            rankImage.gameObject.SetActive(false);
        }
        else
        {
            rankText.text = string.Empty;
            rankImage.gameObject.SetActive(true);

            Sprite sprite = null;
            if (rank == 0)
                sprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO1", typeof(Sprite));
            else if (rank == 1)
                sprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO2", typeof(Sprite));
            else if (rank == 2)
                sprite = (Sprite)AssetMgr.instance.LoadRes("Prefabs/Icon/SettlementNO3", typeof(Sprite));
            rankImage.sprite = sprite;
        }
    }
}
