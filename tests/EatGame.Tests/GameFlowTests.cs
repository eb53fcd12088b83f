using System;
using System.Linq;
using PureSingle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game as the player starts it: the host's scenes, the device commands, and the battle server
/// stand-in in process (on the port the server buttons use when they are clicked, else on any free one).
/// </summary>
public class GameFlowTests : IDisposable
{
    internal readonly BattleServer.Server m_server = new BattleServer.Server { Port = 0, Monsters = 0 };

    public GameFlowTests()
    {
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Host.Setup("127.0.0.1");
    }

    public void Dispose()
    {
        Player.Reset();
        m_server.Stop();
    }

    internal static void Until(Func<bool> done, float seconds = 10f)
    {
        for (float t = 0; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out");
            Player.RunFor(0.1f);
        }
    }

    internal static GameObject Find(string path)
    {
        return GameObject.Find(path);
    }

    internal static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    internal void EnterEatMain(int players = 1)
    {
        m_server.Players = players;
        m_server.Start();
        PureSingleton<GlobalData>.instance.m_CommonServerData = new tagServerData { ip = "127.0.0.1", port = m_server.Port };
        Player.LoadScene("EatMain");
        Until(() => Find("Input_Name") != null);
        Player.Step();
    }

    /// <summary>
    /// Name typed, match, hero chosen: the own fish in the arena.
    /// </summary>
    internal Charactor2D_My EnterArena(string name, int players = 1)
    {
        EnterEatMain(players);
        Player.Command("type Input_Name " + name);
        Player.Command("down bg");
        Until(() => Find("UI_SelectHero(Clone)") != null);
        Player.Step();
        Player.Command("click go");
        Until(() => UIBattle.instance.m_MyRole != null);
        return UIBattle.instance.m_MyRole;
    }

    [Fact]
    public void ServerButtonStoresServerAndLoadingScreenEntersArena()
    {
        m_server.Port = 9806;
        m_server.Start();
        UILoading.LoadNewSceneIndependen("GameStart");
        Until(() => Find("PercentText") != null);
        Player.RunFor(0.5f);
        Assert.InRange(int.Parse(Text("PercentText").TrimEnd('%')), 1, 99);
        Until(() => Find("001") != null);

        Player.Command("click 002 (1)");
        Assert.Equal("127.0.0.1", PureSingleton<GlobalData>.instance.m_CommonServerData.ip);
        Assert.Equal(9806, PureSingleton<GlobalData>.instance.m_CommonServerData.port);
        Assert.Null(Find("001"));
        Assert.NotNull(Find("UI_Loading(Clone)"));
        Until(() => Find("/LuaGameMain") != null);
        Assert.NotNull(Find("/Scene/BornPoint/BornPoint4"));
    }

    [Fact]
    public void PingPicksServerConnectsAndShowsBattleHud()
    {
        EnterEatMain();
        Assert.Same(PureSingleton<GlobalData>.instance.m_CommonServerData, PureSingleton<GlobalData>.instance.m_BattleServerData);
        Assert.True(LuaGameMain.instance.m_BattleMsgHandler.IsOpen());
        Assert.NotNull(Find("/LuaGameMain/UIRoot/Canvas/joystick"));
        Assert.NotNull(Find("/LuaGameMain/UIRoot/Canvas/UI_Battle(Clone)/MiniMap2"));
        Until(() => Text("Debug_Text").StartsWith("网络延迟:"));
    }

    [Fact]
    public void ChooseRoleShowsRandomNameAccountAndPanels()
    {
        EnterEatMain();
        string name = Find("Input_Name").GetComponent<InputField>().text;
        Assert.Contains(GameUtil.m_pMonster_NameCfg.Cast<LitJson.JsonData>(), row => name.StartsWith((string)row["liftname"]));
        Assert.Equal(name, PureSingleton<LocalDataMgr>.instance.GetString("PlayerName"));
        Assert.StartsWith("游客", Text("player/Text_name"));
        Assert.Equal("ID:" + PureSingleton<GlobalData>.instance.m_nGUID, Text("player/Text_id"));
        Assert.NotNull(Find("player/icon").GetComponent<Image>().overrideSprite);

        Player.Command("click about");
        Player.Step();
        Player.Command("click UI_About(Clone)");
        Player.Step();
        Assert.Null(Find("UI_About(Clone)"));

        // A blocked name shows the tip and sends no match.
        Assert.Null(Find("gamestar/name/Text"));
        Player.Command("type Input_Name GM");
        Player.Command("down bg");
        Player.RunFor(1f);
        Assert.NotNull(Find("gamestar/name/Text"));
        Assert.Equal(-1, UIBattle.instance.m_nRoleId);
    }

    [Fact]
    public void SavedNameMatchesOnceAndCountsTheWait()
    {
        PureSingleton<LocalDataMgr>.instance.SetString("PlayerName", "老鲨");
        EnterEatMain(2);
        Assert.Equal("老鲨", Find("Input_Name").GetComponent<InputField>().text);
        Player.Command("down bg");
        Player.Command("down bg");
        Until(() => UIBattle.instance.m_nRoleId > 0);
        Player.RunFor(2.2f);
        Assert.Null(Find("gamestar/go/Text"));
        Assert.Equal("匹配中 3", Text("MatchingText"));
        Assert.Null(Find("UI_SelectHero(Clone)"));
    }

    [Fact]
    public void HeroSelectCountsDownAndGoesBackToChooseRole()
    {
        EnterEatMain();
        Player.Command("down bg");
        Until(() => Find("UI_SelectHero(Clone)") != null);
        Player.Step();
        Assert.Equal("10", Text("CountDown/Text"));
        Player.RunFor(1.2f);
        Assert.Equal("9", Text("CountDown/Text"));

        Player.Command("click back");
        Player.Step();
        Assert.Null(Find("UI_SelectHero(Clone)"));
        Assert.NotNull(Find("Input_Name"));
        Player.RunFor(9f);
        Assert.Null(UIBattle.instance.m_MyRole);
    }

    [Fact]
    public void ChosenHeroIsSentWithGo()
    {
        EnterEatMain();
        Player.Command("down bg");
        Until(() => Find("UI_SelectHero(Clone)") != null);
        Player.Step();
        Player.Command("toggle hero2");
        Find("hero1").GetComponent<Toggle>().isOn = false;
        Player.Command("click go");
        Player.Step();
        Assert.Null(Find("UI_SelectHero(Clone)"));
        Until(() => UIBattle.instance.m_MyRole != null);
        Assert.Equal(2001, UIBattle.instance.m_MyRole.m_nTemplateId);
    }

    [Fact]
    public void OwnFishSpawnsAtBornPointAndSecondPlayerAppears()
    {
        EnterEatMain(2);
        using (Peer peer = new Peer(m_server.Port))
        {
            Player.Command("type Input_Name 大白鲨");
            Player.Command("down bg");
            Until(() => UIBattle.instance.m_nRoleId > 0);
            int peerRole = peer.Join(3001, "小胖");
            Until(() => Find("UI_SelectHero(Clone)") != null);
            Until(() => GameUtil.FindPlayer(peerRole) != null);
            Player.Step();
            Player.Command("click go");
            Until(() => UIBattle.instance.m_MyRole != null);

            Charactor2D_My me = UIBattle.instance.m_MyRole;
            Assert.Equal("大白鲨", me.GetName());
            Assert.Equal("大白鲨", me.transform.Find("name").GetComponent<Text>().text);
            Assert.Equal(100, me.m_nHp);
            Assert.Equal(100f, me.m_fMp);
            Assert.Equal(5, me.m_nMaxLevel);
            Assert.Equal(1, me.m_nLevel);
            Assert.Same(me.transform, UnityEngine.Object.FindObjectOfType<MyFollowTarget>().target);
            Assert.Contains(Enumerable.Range(1, 4), i => Vector3.Distance(Find("BornPoint" + i).transform.position, me.transform.position) < 1f);

            Charactor2D other = GameUtil.FindPlayer(peerRole);
            Assert.Equal("小胖", other.GetName());
            Assert.Equal("jingyu", other.name);
            Assert.False(other is Charactor2D_My);
            Assert.Equal(2, GameUtil.m_CharList.Count);
        }
    }

    [Fact]
    public void RoundTimeIsShownAndFlashesNearTheEnd()
    {
        m_server.RoundSeconds = 33f;
        EnterArena("计时");
        Until(() => Text("Text_record").StartsWith("00:3"));
        Until(() => Find("Text_record").GetComponent<Text>().color.Equals(Color.red), 4f);
        Until(() => Find("Text_record").GetComponent<Text>().color.Equals(Color.white), 2f);
    }

    [Fact]
    public void LostServerShowsTipAndReturnsToServerChoice()
    {
        EnterEatMain();
        m_server.Stop();
        Until(() => Find("UI_Tips(Clone)") != null);
        Assert.Equal("与服务器断开连接", Text("UI_Tips(Clone)/Text"));
        Until(() => Find("001") != null);
    }

    [Fact]
    public void TipsSettingsAndAboutPanelsOpenAndClose()
    {
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        UITips.Instance().Show("你好");
        Assert.Equal("你好", Text("UI_Tips(Clone)/Text"));
        Player.RunFor(3.2f);
        Assert.Null(Find("UI_Tips(Clone)"));

        GameObject set = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Set");
        set.transform.SetParent(canvas.transform, false);
        set.AddComponent<UISet>();
        Player.Step();
        Player.Command("click about");
        Player.Step();
        Assert.NotNull(Find("UI_About(Clone)"));
        Player.Command("click close");
        Player.Step();
        Assert.Null(Find("UI_Set(Clone)"));
    }
}
