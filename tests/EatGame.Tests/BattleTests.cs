using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle, played through the device commands against the server stand-in.
/// </summary>
public class BattleTests : GameTestBase
{
    static Charactor2D_My Me
    {
        get { return UIBattle.instance.m_MyRole; }
    }

    [Fact]
    public void JoystickMovesFishTapTogglesAutoRunAndPositionsSync()
    {
        int peerRole = EnterWithPeer("游泳");
        Vector3 start = Me.transform.position;
        Player.Command("axis 0 1");
        Player.RunFor(1.5f);
        Assert.True(Me.transform.position.y - start.y > 1f);
        Assert.True(Vector3.Distance(Camera.main.transform.position - new Vector3(0, 0, -10), Me.transform.position) < 0.5f);

        // The own 1180 reaches the other player with the position.
        m_peer.WaitFor(1180, info => BitConverter.ToInt32(info, 0) == Me.m_nRoleId && BitConverter.ToSingle(info, 16) > start.y + 1f);

        // Joystick let go: the fish runs on; a tap stops it, another starts it again. (In a corner, where no
        // other fish touches it and stops the run.)
        Me.transform.position = new Vector3(-19, 15, 0);
        Player.Command("axis 0 0");
        Player.RunFor(0.3f);
        Assert.NotEqual(Vector2.zero, Me.m_vAutoDir);
        Player.Command("tap");
        Player.Step();
        Assert.Equal(Vector2.zero, Me.m_vAutoDir);
        Player.Command("tap");
        Player.Step();
        Assert.Equal(new Vector2(0, 1), Me.m_vAutoDir);

        // The other player's 1180 moves its fish here.
        byte[] move = new byte[45];
        BitConverter.GetBytes(peerRole).CopyTo(move, 0);
        BitConverter.GetBytes(1f).CopyTo(move, 8);
        BitConverter.GetBytes(5f).CopyTo(move, 12);
        BitConverter.GetBytes(-5f).CopyTo(move, 16);
        move[40] = 1;
        BitConverter.GetBytes(100).CopyTo(move, 41);
        m_peer.Send(1180, move);
        Until(() => Vector3.Distance(GameUtil.FindPlayer(peerRole).transform.position, new Vector3(5, -5)) < 0.01f);
    }

    [Fact]
    public void SkillButtonsFollowCooldownMpSpRulesAndSendStatesAndBuffs()
    {
        int peerRole = EnterWithPeer("技能");
        // In a corner: touching another fish would end the sprint at once.
        Me.transform.position = new Vector3(-19, 15, 0);
        Player.Command("axis 0 0");
        Player.Command("tap");
        Player.RunFor(0.3f);

        Player.Command("down btSkill1");
        Assert.True(Me.IsAttacking());
        m_peer.WaitFor(1210, body => ProtobufHelper.DeSerialize<EatGameMsg.MsgMotionState>(body).state == (int)Charactor2D.eMotionState.Attack);
        Assert.Equal("CD冷却中", Me.CheckCanUseSkill(21001));
        Player.RunFor(0.3f);
        Assert.Equal("1", Text("contains/btSkill1/Text"));
        Assert.Equal("技能点不足", Me.CheckCanUseSkill(21003));

        // Sprint needs a fish bigger than level 1; it costs MP and HP and gives the sprint buff.
        Player.RunFor(1f);
        Me.AddHp(100 - Me.m_nHp, null);
        Me.LifeChanged(true);
        Player.Command("down btSkill2");
        Assert.Empty(Me.GetComponents<Buff_2>());
        Me.AddHp(150, Me);
        Me.LifeChanged(true);
        Me.m_fMp = 10;
        Assert.Equal("能量不足", Me.CheckCanUseSkill(21002));
        Me.m_fMp = 100;
        Player.Command("down btSkill2");
        Assert.Equal(70f, Me.m_fMp, 0);
        Assert.Equal(238, Me.m_nHp);
        Assert.Single(Me.GetComponents<Buff_2>());
        Player.Step();
        Assert.False(Me.m_bCanUseSkill);
        Assert.Equal("不允许使用技能", Me.CheckCanUseSkill(21001));
        m_peer.WaitFor(1190, body => ProtobufHelper.DeSerialize<EatGameMsg.MsgAddBuff>(body) is var added && added.nRoleID == Me.m_nRoleId && added.nBuffId == 2);
        Player.RunFor(1.5f);
        Assert.Empty(Me.GetComponents<Buff_2>());
        Assert.True(Me.m_bCanUseSkill);

        // A buff from the other player holds the fish until it is taken off.
        m_peer.SendToOthers(1190, ProtobufHelper.Serialize(new EatGameMsg.MsgAddBuff { nRoleID = Me.m_nRoleId, nBuffId = 3, nMakerRoleID = peerRole }));
        Until(() => Me.GetComponent<Buff_3>() != null);
        Player.Step();
        Assert.False(Me.m_bCanMove);
        m_peer.SendToOthers(1191, ProtobufHelper.Serialize(new EatGameMsg.MsgDelBuff { nRoleID = Me.m_nRoleId, nBuffId = 3 }));
        Until(() => Me.GetComponent<Buff_3>() == null);
        Assert.True(Me.m_bCanMove);
    }

    [Fact]
    public void FishEatsItemsTakesDamageAndGrowsWithHp()
    {
        int peerRole = EnterWithPeer("大胃王");
        Player.Command("axis 0 0");
        Player.Command("tap");
        Player.RunFor(0.3f);

        // An item next to the mouth is pulled in and eaten.
        Item item = UnityEngine.Object.FindObjectsOfType<Item>().First();
        Me.transform.position = item.transform.position - new Vector3(0.8f, 0, 0);
        Until(() => item == null);
        Assert.True(Me.m_nHp > 100);

        // The other player's damage (1181) takes HP.
        Until(() => !Me.m_bUnbeatable);
        int full = Me.m_nHp;
        m_peer.Send(1181, Hurt(peerRole, Me.m_nRoleId, 31));
        Until(() => Me.m_nHp < full - 20);

        // Level and size follow HP, up to the top of the level table and back down to its start.
        Me.AddHp(6000 - Me.m_nHp, Me);
        Me.LifeChanged(true);
        Assert.Equal(10, Me.m_nLevel);
        Assert.Equal(2.8f, Me.m_pModelHolder.localScale.x, 2);
        Me.AddHp(150 - Me.m_nHp, null);
        Me.LifeChanged(true);
        Assert.Equal(1, Me.m_nLevel);
        Assert.Equal(1.1f, Me.m_pModelHolder.localScale.x, 2);
    }

    static byte[] Hurt(int attacker, int target, int hp)
    {
        return new byte[] { 255, 255, 255, 255 }.Concat(BitConverter.GetBytes(attacker)).Concat(BitConverter.GetBytes(target)).Concat(BitConverter.GetBytes(hp)).ToArray();
    }

    [Fact]
    public void MonstersComeMoveAttackAndDieOnServerWord()
    {
        m_server.Monsters = 2;
        m_server.MonsterInterval = 0.2f;
        int peerRole = EnterWithPeer("猎人");
        Transform monsters = Find("NPC_Mgr").transform;
        Until(() => monsters.childCount == 2);
        Charactor2D monster = monsters.GetChild(0).GetComponent<Charactor2D>();
        Assert.StartsWith("Monster ", monster.GetName());
        Assert.Equal(100, monster.m_nHp);
        Vector3 from = monster.transform.position;
        Until(() => monster.transform.position != from);

        // Close to the player the monster bites (1503, then its own skill).
        Player.Command("axis 0 0");
        Player.Command("tap");
        Me.transform.position = monster.transform.position;
        Until(() => Me.m_nHp < 100);

        // Its HP gone on the server, it dies (1501).
        m_peer.Send(1181, Hurt(peerRole, monster.m_nRoleId, 100));
        Until(() => monster == null);

        // The computer fish swim on their own.
        Assert.Equal(2, NPCSpawner.m_pNpcList.Count);
        Charactor2D npc = NPCSpawner.m_pNpcList[0];
        Assert.NotNull(npc.GetComponent<AI_NPC2>());
        Vector3 npcFrom = npc.transform.position;
        Until(() => Vector3.Distance(npc.transform.position, npcFrom) > 0.5f);
    }

    [Fact]
    public void DeathTipNamesKillerAndRevivesOrGoesHome()
    {
        m_server.Monsters = 1;
        m_server.MonsterInterval = 60f;
        int peerRole = EnterWithPeer("倒霉蛋");
        // Not while the shield of a hurt from a computer fish is up.
        Until(() => !Me.m_bUnbeatable);
        m_peer.Send(1181, Hurt(peerRole, Me.m_nRoleId, 99999));
        Until(() => Me.IsDead());
        Until(() => Find("UI_Dietips(Clone)") != null, 4f);
        Player.Step();
        Assert.Equal("你被 <color=#FDFF74FF>对手</color> 吃掉了", Text("tipsText"));
        Player.Command("click Resurrection/bg");
        Player.Step();
        Assert.Null(Find("UI_Dietips(Clone)"));
        Assert.False(Me.IsDead());
        Assert.Equal(10, Me.m_nLevel);

        // A monster's kill relayed by the other player: counted and named. Home: a new battle starts
        // from the choice of role.
        Charactor2D monster = Find("NPC_Mgr").GetComponentInChildren<Charactor2D>();
        Until(() => !Me.m_bUnbeatable);
        string log = Capture(() =>
        {
            m_peer.Send(1181, Hurt(monster.m_nRoleId, Me.m_nRoleId, 99999));
            Until(() => Find("UI_Dietips(Clone)") != null, 4f);
            Player.Step();
        });
        Assert.Equal("你被 <color=#FDFF74FF>" + monster.GetName() + "</color> 吃掉了", Text("tipsText"));
        Assert.Equal(1, UIBattle.instance.m_nKillNum[monster]);
        Assert.DoesNotContain("Exception", log);
        Player.Command("click home/bg");
        Until(() => Find("Input_Name") != null);
        Assert.Empty(GameUtil.m_CharList);
    }

    [Fact]
    public void DeadFishIsRebornByItself()
    {
        int peerRole = EnterWithPeer("不死鸟");
        Charactor2D other = GameUtil.FindPlayer(peerRole);
        other.AddHp(-100, Me);
        Assert.True(other.IsDead());
        Assert.True(other.m_bIsProtected);
        Until(() => !other.IsDead(), 12f);
        Assert.False(other.m_bIsProtected);
        Assert.Equal(10, other.m_nLevel);
    }

    [Fact]
    public void RankScoreGameOverSettlementAndNewBattle()
    {
        m_server.RoundSeconds = 4f;
        int peerRole = EnterWithPeer("冠军");
        // Still, in a corner: an item or fish it meets would change the score while it is read.
        Me.transform.position = new Vector3(-19, 15, 0);
        Player.Command("axis 0 0");
        Player.Command("tap");
        Me.AddHp(300, Me);
        Me.AddExp(300);
        Player.RunFor(2.2f);
        Assert.Equal("     冠军", Text("ranking/1"));
        Assert.Equal("     对手", Text("ranking/2"));
        Assert.Equal(Me.m_nExp.ToString(), Text(" scorebg/Text_ score"));

        Until(() => Find("UI_Gameover(Clone)") != null, 6f);
        Player.Step();
        Assert.NotNull(Find("player/shayu"));
        Player.RunFor(0.4f);
        int rolled = int.Parse(Text("Score/Text"));
        Assert.InRange(rolled, 1, Me.m_nExp - 1);
        Until(() => Text("Score/Text") == Me.m_nExp.ToString(), 4f);
        Player.RunFor(2.5f);
        Player.Command("click UI_Gameover(Clone)");
        Player.Step();
        Assert.Equal(new[] { "冠军", "对手" }, UnityEngine.Object.FindObjectsOfType<UIRank>()[0].transform.Find("Scroll View/Viewport/Content").GetComponentsInChildren<Text>()
            .Where(t => t.name == "Text_playerName").Select(t => t.text).ToArray());
        Assert.Equal("冠军", Text("RankingItemself/Text_playerName"));
        Assert.Empty(GameUtil.m_CharList);

        Player.Command("click exit");
        Until(() => Find("Input_Name") != null);
    }

    [Fact]
    public void FpsAndPingAreReported()
    {
        EnterArena("统计");
        FPSAndPingRecord record = UnityEngine.Object.FindObjectOfType<FPSAndPingRecord>();
        typeof(FPSAndPingRecord).GetField("m_pLimitdTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(record, 2f);
        string log = Capture(() => Player.RunFor(2.5f));
        Assert.True(System.Text.RegularExpressions.Regex.IsMatch(log, @"DCEvent report1: AverFPS:(2\d|3\d), MaxFPS:\d+, MinFPS:\d+, AverPing:0\.0\d+"), log);
        Assert.Contains("DCEvent report2: AverFPS=", log);
    }
}
