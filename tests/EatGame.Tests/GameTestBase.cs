extern alias server;

using System;
using System.IO;
using PureSingle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game as the player starts it: the host's scenes, the device commands, and the battle server
/// stand-in in process (on the port the server buttons use when they are clicked, else on any free one).
/// </summary>
public abstract class GameTestBase : IDisposable
{
    internal readonly server::BattleServer.Server m_server = new server::BattleServer.Server { Port = 0, Monsters = 0 };

    protected GameTestBase()
    {
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Host.Setup("127.0.0.1");
    }

    internal Peer m_peer;

    public void Dispose()
    {
        Player.Reset();
        if (m_peer != null)
        {
            m_peer.Dispose();
        }
        m_server.Stop();
    }

    internal static void Until(Func<bool> done, float seconds = 10f, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
    {
        for (float t = 0; !done(); t += 0.1f)
        {
            Assert.True(t < seconds, "timed out " + line);
            Player.RunFor(0.1f);
        }
    }

    /// <summary>
    /// What the action writes to standard output (the engine's log).
    /// </summary>
    internal static string Capture(Action action)
    {
        StringWriter log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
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

    /// <summary>
    /// The own fish and a second player's (m_peer) in one room; gives the peer's role id.
    /// </summary>
    internal int EnterWithPeer(string name, int peerHero = 3001)
    {
        EnterEatMain(2);
        m_peer = new Peer(m_server.Port);
        Player.Command("type Input_Name " + name);
        Player.Command("down bg");
        Until(() => UIBattle.instance.m_nRoleId > 0);
        int peerRole = m_peer.Join(peerHero, "对手");
        Until(() => Find("UI_SelectHero(Clone)") != null);
        Player.Step();
        Player.Command("click go");
        Until(() => UIBattle.instance.m_MyRole != null && GameUtil.FindPlayer(peerRole) != null);
        return peerRole;
    }
}
