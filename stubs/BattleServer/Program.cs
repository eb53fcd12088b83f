// Stands in for the game's battle server: the console program that starts Server (Server.cs) with the options
// below and runs until killed (Ctrl-C).
using System;
using System.Threading;

namespace BattleServer
{
    public static class Program
    {
        // BattleServer.exe [--port N] [--players N] [--round SECONDS] [--monsters N]
        public static int Main(string[] args)
        {
            var pServer = new Server();
            for (int i = 0; i < args.Length; i++)
            {
                string strValue = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": pServer.Port = int.Parse(strValue); i++; break;
                    case "--players": pServer.Players = int.Parse(strValue); i++; break;
                    case "--round": pServer.RoundSeconds = float.Parse(strValue, System.Globalization.CultureInfo.InvariantCulture); i++; break;
                    case "--monsters": pServer.Monsters = int.Parse(strValue); i++; break;
                    default:
                        Console.Error.WriteLine("usage: BattleServer [--port N] [--players N] [--round SECONDS] [--monsters N]");
                        return 2;
                }
            }
            pServer.OnLog = Console.WriteLine;
            pServer.Start();
            Console.WriteLine("BattleServer listening on 127.0.0.1:" + pServer.Port + " (players " + pServer.Players
                + ", round " + pServer.RoundSeconds + " s, monsters " + pServer.Monsters + ")");
            var pQuit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; pQuit.Set(); };
            pQuit.WaitOne();
            pServer.Stop();
            Console.WriteLine("BattleServer stopped");
            return 0;
        }
    }
}
