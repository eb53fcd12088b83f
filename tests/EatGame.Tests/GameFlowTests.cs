/*
 * Walks the game from the server screen through loading, name entry, matching and hero choice into
 * the arena, using Player commands (click, down, type, toggle, quit) and checking the objects and
 * texts that appear. EnterEatMain, EnterArena and EnterWithPeer from the base bring the game to
 * each stage. m_server sets the port and round length, can be stopped, and reports its log through
 * OnLog; m_peer plays a second client. The last test opens panels on a bare Canvas, without the
 * game flow.
 */
using System;
using System.Linq;
using PureSingle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// From the first screen to the fish in the arena, with the round timer, ping, disconnect and panels.
/// </summary>
public class GameFlowTests : GameTestBase
{
    [Fact]
    public void ServerButtonStoresServerAndLoadingScreenEntersArena()
    {
        // A fixed port, so the address stored after the server button can be checked exactly.
        m_server.Port = 9806;
        m_server.Start();
        UILoading.LoadNewSceneIndependen("GameStart");
        Until(() => Find("PercentText") != null);
        Player.RunFor(0.5f);
        // The percent sign is trimmed before parsing; a value between 1 and 99 shows loading is
        // under way but not finished.
        Assert.InRange(int.Parse(Text("PercentText").TrimEnd('%')), 1, 99);
        Until(() => Find("001") != null);
        Player.Step();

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
        // The battle server data is the same object as the common server data.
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
        // The random name starts with a "liftname" entry from the name table, and it is saved
        // under PlayerName.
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
        // With a blocked name the role id stays at -1, so no match went out.
        Assert.Equal(-1, UIBattle.instance.m_nRoleId);

        // Another name can be tried with the same button.
        Player.Command("type Input_Name 小丑鱼");
        Player.Command("down bg");
        // The same button with an allowed name sends the match; the id becomes positive and the
        // tip is removed.
        Until(() => UIBattle.instance.m_nRoleId > 0);
        Assert.Null(Find("gamestar/name/Text"));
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
        // While matching, the counter goes up with the wait, and the hero panel does not open.
        Player.RunFor(2.2f);
        Assert.Null(Find("gamestar/go/Text"));
        Assert.Equal("匹配中 3", Text("MatchingText"));
        Assert.Null(Find("UI_SelectHero(Clone)"));

        // Once answered, the same button cancels the match.
        Player.Command("down bg");
        Until(() => Find("gamestar/go/Text") != null);
        Assert.Null(Find("MatchingText"));
    }

    [Fact]
    public void HeroSelectCountsDownAndGoesBackToChooseRole()
    {
        EnterEatMain();
        Player.Command("down bg");
        Until(() => Find("UI_SelectHero(Clone)") != null);
        Player.Step();
        // The countdown starts at 10 and goes down one each second.
        Assert.Equal("10", Text("CountDown/Text"));
        Player.RunFor(1.2f);
        Assert.Equal("9", Text("CountDown/Text"));

        Player.Command("click back");
        Player.Step();
        Assert.Null(Find("UI_SelectHero(Clone)"));
        Assert.NotNull(Find("Input_Name"));
        // Waiting past the end of the countdown after going back creates no own fish.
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
        Player.Command("toggle hero3");
        Player.Command("click go");
        Player.Step();
        Assert.Null(Find("UI_SelectHero(Clone)"));
        Until(() => UIBattle.instance.m_MyRole != null);
        // The toggled hero is the one sent with go, seen in the new fish's template id.
        Assert.Equal(3001, UIBattle.instance.m_MyRole.m_nTemplateId);
    }

    [Fact]
    public void QuitLeavesTheRoomAndClosesTheBattleConnection()
    {
        EnterArena("告辞");
        var left = new System.Threading.ManualResetEventSlim();
        // The wait handle is set from the server's log callback, when a line reports the player
        // left the room; Wait(3000) gives it three seconds.
        m_server.OnLog = line => { if (line.Contains(" left room ")) left.Set(); };
        Player.Run(new System.IO.StringReader("quit\n"));
        Assert.True(left.Wait(3000));
    }

    [Fact]
    public void OwnFishSpawnsAtBornPointAndSecondPlayerAppears()
    {
        int peerRole = EnterWithPeer("大白鲨");
        Charactor2D_My me = UIBattle.instance.m_MyRole;
        Assert.Equal("大白鲨", me.transform.Find("name").GetComponent<Text>().text);
        Assert.Same(me.transform, UnityEngine.Object.FindObjectOfType<MyFollowTarget>().target);
        // The own fish is within one unit of one of the four born points.
        Assert.Contains(Enumerable.Range(1, 4), i => Vector3.Distance(Find("BornPoint" + i).transform.position, me.transform.position) < 1f);

        Charactor2D other = GameUtil.FindPlayer(peerRole);
        Assert.Equal("对手", other.GetName());
        Assert.Equal("jingyu", other.name);
        Assert.False(other is Charactor2D_My);
        Assert.Equal(2, GameUtil.m_CharList.Count);

        // Another fish for the same role takes the old one's place.
        m_peer.Choose(peerRole, 1001, "对手");
        Until(() => GameUtil.FindPlayer(peerRole).m_nTemplateId == 1001);
        Player.Step();
        Assert.False(other);
        Assert.Equal(2, GameUtil.m_CharList.Count);
    }

    [Fact]
    public void RoundTimeIsShownAndFlashesNearTheEnd()
    {
        m_server.RoundSeconds = 33f;
        EnterArena("计时");
        // A 33 s round first shows "00:3…", then the timer turns red and later white again.
        Until(() => Text("Text_record").StartsWith("00:3"));
        Until(() => Find("Text_record").GetComponent<Text>().color.Equals(Color.red), 4f);
        Until(() => Find("Text_record").GetComponent<Text>().color.Equals(Color.white), 2f);
    }

    [Fact]
    public void LostServerShowsTipAndReturnsToServerChoice()
    {
        EnterEatMain();
        // Paused and back at once, as the engine tells it: the pause alone is reported.
        void App(string message, bool state) => typeof(BattleMain).GetMethod(message, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(BattleMain.instance, new object[] { state });
        string log = Capture(() =>
        {
            App("OnApplicationPause", true);
            App("OnApplicationPause", false);
            App("OnApplicationFocus", true);
        });
        // Pause, resume and focus together log the pause event once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, "PlayerEvent: 8"));
        m_server.Stop();
        // Stopping the server drops the connection, which shows the tip and then returns to the
        // server screen.
        Until(() => Find("UI_Tips(Clone)") != null);
        Assert.Equal("与服务器断开连接", Text("UI_Tips(Clone)/Text"));
        Until(() => Find("001") != null);
    }

    [Fact]
    public void TipsSettingsAndAboutPanelsOpenAndClose()
    {
        // A bare Canvas that the tip and panel can attach to.
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        UITips.Instance().Show("你好");
        Assert.Equal("你好", Text("UI_Tips(Clone)/Text"));
        // The tip removes itself within 3.2 s.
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
        // Close removes the whole settings panel.
        Assert.Null(Find("UI_Set(Clone)"));
    }
}
