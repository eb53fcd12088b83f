// Stands in for the game's battle server, on 127.0.0.1. It answers ping (177), matches players into rooms of
// Players (1515 -> 1516 role id, 1517 when full; 1518 or a lost socket leaves, 1151 to the rest), passes on the
// chosen fish (1170), moves (1180, back to the sender too), hurts (1181) and the client's own relays (1160 to all,
// 1162 to the others), and runs each room's round: its time (1520), then monsters that appear (1500), move (1502),
// attack (1503), die from 1181 (1501) and come back, until the round is over.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EatGameMsg;

namespace BattleServer
{
    // Frame: [ushort length][ushort msgId][body], little-endian; length counts msgId + body.
    // Role ids start at 1, monster ids at 100001, so a 1181 whose target is a live monster id hurts that monster.
    // Monster templates are hero config keys of the client (names "Monster N", length field = its HP), placed in [-20, 20] x [-20, 20].
    public class Server
    {
        public int Port { get; set; } = 9806;               // 0 = any free port; the real one after Start()
        public int Players { get; set; } = 1;               // players per room before 1517
        public float RoundSeconds { get; set; } = 180f;     // 1520
        public int Monsters { get; set; } = 5;              // monsters alive per room
        public int MonsterHp { get; set; } = 100;
        public int[] MonsterTemplates { get; set; } = { 1001, 2001, 3001, 4001 };
        public float MonsterInterval { get; set; } = 1f;    // seconds between monster moves / attacks
        public Action<string> OnLog;                        // one line per connect / disconnect / room event

        public const float MapHalf = 20f, ChaseRange = 10f, AttackRange = 2f, MonsterSpeed = 2f;

        class Client
        {
            public Socket m_pSocket;
            public int m_nRoleId;
            public Room m_pRoom;
            public byte[] m_pChooseBody;        // last 1170 body
            public string m_strName = "";
            public bool m_bInRound;             // got 1520 and the monsters
            public bool m_bHasPos;
            public float m_fX, m_fY;
            public readonly object m_pSendLock = new object();
        }

        class Monster
        {
            public int m_nId, m_nTemplateId, m_nHp;
            public float m_fX, m_fY, m_fTargetX, m_fTargetY;
        }

        class Room
        {
            public int m_nId;
            public List<Client> m_pPlayers = new List<Client>();
            public bool m_bFull, m_bRoundStarted, m_bRoundOver;
            public DateTime m_tRoundEnd;
            public Dictionary<int, Monster> m_pMonsters = new Dictionary<int, Monster>();
            public Random m_pRandom = new Random();
        }

        private readonly object m_pLock = new object();     // guards m_pClients, m_pRooms; taken before a room lock, never inside one
        private readonly List<Client> m_pClients = new List<Client>();
        private readonly List<Room> m_pRooms = new List<Room>();
        private TcpListener m_pListener;
        private Thread m_pAcceptThread, m_pTickThread;
        private readonly ManualResetEvent m_pStopEvent = new ManualResetEvent(false);
        private volatile bool m_bRunning;
        private int m_nNextRoleId, m_nNextMonsterId = 100000, m_nNextRoomId;

        // Binds 127.0.0.1:Port and returns once listening.
        public void Start()
        {
            m_pListener = new TcpListener(IPAddress.Loopback, Port);
            m_pListener.Start();
            Port = ((IPEndPoint)m_pListener.LocalEndpoint).Port;
            m_bRunning = true;
            m_pStopEvent.Reset();
            m_pAcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "BattleServer accept" };
            m_pTickThread = new Thread(TickLoop) { IsBackground = true, Name = "BattleServer monsters" };
            m_pAcceptThread.Start();
            m_pTickThread.Start();
        }

        public void Stop()
        {
            if (!m_bRunning) return;
            m_bRunning = false;
            m_pStopEvent.Set();
            try { m_pListener.Stop(); } catch (Exception) { }
            List<Client> pAll;
            lock (m_pLock) pAll = new List<Client>(m_pClients);
            foreach (Client c in pAll) CloseSocket(c);
            m_pAcceptThread.Join(2000);
            m_pTickThread.Join(2000);
        }

        void Log(string str)
        {
            OnLog?.Invoke(str);
        }

        // ---------------- sockets ----------------
        void AcceptLoop()
        {
            while (m_bRunning)
            {
                Socket s;
                try { s = m_pListener.AcceptSocket(); }
                catch (Exception) { break; }
                s.NoDelay = true;
                s.SendTimeout = 5000;
                var c = new Client { m_pSocket = s, m_nRoleId = Interlocked.Increment(ref m_nNextRoleId) };
                lock (m_pLock) m_pClients.Add(c);
                Log("connect role " + c.m_nRoleId + " from " + s.RemoteEndPoint);
                new Thread(() => RecvLoop(c)) { IsBackground = true, Name = "BattleServer client " + c.m_nRoleId }.Start();
            }
        }

        void RecvLoop(Client c)
        {
            var pHead = new byte[2];
            try
            {
                while (m_bRunning)
                {
                    if (!ReadAll(c.m_pSocket, pHead, 2)) break;
                    int nLen = BitConverter.ToUInt16(pHead, 0);
                    if (nLen < 2) break;
                    var pFrame = new byte[nLen];
                    if (!ReadAll(c.m_pSocket, pFrame, nLen)) break;
                    int nMsgId = BitConverter.ToUInt16(pFrame, 0);
                    var pBody = new byte[nLen - 2];
                    Buffer.BlockCopy(pFrame, 2, pBody, 0, pBody.Length);
                    try { OnMsg(c, nMsgId, pBody); }
                    catch (Exception e) { Log("bad message " + nMsgId + " from role " + c.m_nRoleId + ": " + e.Message); }
                }
            }
            catch (Exception) { }
            OnClose(c);
        }

        static bool ReadAll(Socket s, byte[] pBuf, int nLen)
        {
            int nGot = 0;
            while (nGot < nLen)
            {
                int n = s.Receive(pBuf, nGot, nLen - nGot, SocketFlags.None);
                if (n <= 0) return false;
                nGot += n;
            }
            return true;
        }

        void Send(Client c, int nMsgId, byte[] pBody)
        {
            int nBody = pBody == null ? 0 : pBody.Length;
            var pFrame = new byte[4 + nBody];
            BitConverter.GetBytes((ushort)(2 + nBody)).CopyTo(pFrame, 0);
            BitConverter.GetBytes((ushort)nMsgId).CopyTo(pFrame, 2);
            if (nBody > 0) Buffer.BlockCopy(pBody, 0, pFrame, 4, nBody);
            try
            {
                lock (c.m_pSendLock) c.m_pSocket.Send(pFrame);
            }
            catch (Exception) { CloseSocket(c); }   // its reader thread then cleans up
        }

        static void CloseSocket(Client c)
        {
            try { c.m_pSocket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            try { c.m_pSocket.Close(); } catch (Exception) { }
        }

        void OnClose(Client c)
        {
            CloseSocket(c);
            LeaveRoom(c);
            lock (m_pLock) m_pClients.Remove(c);
            Log("disconnect role " + c.m_nRoleId);
        }

        // ---------------- messages ----------------
        void OnMsg(Client c, int nMsgId, byte[] pBody)
        {
            switch (nMsgId)
            {
                case 177: Send(c, 177, pBody); break;                            // ping
                case 1515:                                                      // match, or cancel: answered 1516 either way
                    if (pBody.Length > 0 && pBody[0] != 0) Match(c);
                    else { LeaveRoom(c); Send(c, 1516, BitConverter.GetBytes(c.m_nRoleId)); }
                    break;
                case 1518: LeaveRoom(c); break;
                case 1170: ChooseRole(c, pBody); break;
                case 1180:                                                      // role, state, speed, x, y, ...
                    SetPos(c, BitConverter.ToSingle(pBody, 12), BitConverter.ToSingle(pBody, 16));
                    // The sender gets its own copy too: the client takes its own input back from it.
                    SendRoom(c, 1180, pBody, true);
                    break;
                case 1510:                                                      // role, x, y, hp, exp
                    SetPos(c, BitConverter.ToSingle(pBody, 4), BitConverter.ToSingle(pBody, 8));
                    break;
                case 1181: Hurt(c, pBody); break;
                case 1160:
                case 1162:
                {
                    var msg = Deserialize<MsgSendToAllPlayer>(pBody);
                    if (nMsgId == 1160 && c.m_pRoom == null) Send(c, msg.nCommand, msg.extraMsg);
                    else SendRoom(c, msg.nCommand, msg.extraMsg, nMsgId == 1160);
                    break;
                }
            }
        }

        static T Deserialize<T>(byte[] pBody)
        {
            using (var ms = new MemoryStream(pBody)) return ProtoBuf.Serializer.Deserialize<T>(ms);
        }

        static byte[] Serialize<T>(T msg)
        {
            using (var ms = new MemoryStream()) { ProtoBuf.Serializer.Serialize(ms, msg); return ms.ToArray(); }
        }

        void SetPos(Client c, float fX, float fY)
        {
            c.m_fX = fX; c.m_fY = fY; c.m_bHasPos = true;
        }

        // Sends to the sender's room: everyone, or everyone but the sender.
        void SendRoom(Client c, int nMsgId, byte[] pBody, bool bToSender)
        {
            Room r = c.m_pRoom;
            if (r == null) return;
            lock (r)
                foreach (Client p in r.m_pPlayers)
                    if (bToSender || p != c) Send(p, nMsgId, pBody);
        }

        void Match(Client c)
        {
            lock (m_pLock)
            {
                if (c.m_pRoom != null) { Send(c, 1516, BitConverter.GetBytes(c.m_nRoleId)); return; }
                Room r = m_pRooms.Find(x => !x.m_bFull);
                if (r == null)
                {
                    r = new Room { m_nId = ++m_nNextRoomId };
                    m_pRooms.Add(r);
                    Log("room " + r.m_nId + " opened");
                }
                lock (r)
                {
                    r.m_pPlayers.Add(c);
                    c.m_pRoom = r;
                    Send(c, 1516, BitConverter.GetBytes(c.m_nRoleId));
                    Log("role " + c.m_nRoleId + " joined room " + r.m_nId + " (" + r.m_pPlayers.Count + "/" + Players + ")");
                    if (r.m_pPlayers.Count >= Players)
                    {
                        r.m_bFull = true;
                        foreach (Client p in r.m_pPlayers) Send(p, 1517, null);
                        Log("room " + r.m_nId + " matched");
                    }
                }
            }
        }

        void LeaveRoom(Client c)
        {
            lock (m_pLock)
            {
                Room r = c.m_pRoom;
                if (r == null) return;
                lock (r)
                {
                    r.m_pPlayers.Remove(c);
                    c.m_pRoom = null;
                    c.m_bInRound = false;
                    c.m_pChooseBody = null;
                    byte[] pLeave = Serialize(new MsgPlayerId { RoleID = c.m_nRoleId, Name = c.m_strName });
                    foreach (Client p in r.m_pPlayers) Send(p, 1151, pLeave);
                    Log("role " + c.m_nRoleId + " left room " + r.m_nId);
                    if (r.m_pPlayers.Count == 0)
                    {
                        m_pRooms.Remove(r);
                        r.m_bRoundOver = true;
                        Log("room " + r.m_nId + " closed");
                    }
                }
            }
        }

        // 1170: role id, hero template id, name length, UTF-8 name.
        void ChooseRole(Client c, byte[] pBody)
        {
            int nLen = BitConverter.ToInt32(pBody, 8);
            string strName = Encoding.UTF8.GetString(pBody, 12, nLen);
            Room r = c.m_pRoom;
            if (r == null) { Send(c, 1170, pBody); return; }
            lock (r)
            {
                c.m_pChooseBody = pBody;
                c.m_strName = strName;
                foreach (Client p in r.m_pPlayers) Send(p, 1170, pBody);
                if (!r.m_bRoundStarted)
                {
                    r.m_bRoundStarted = true;
                    r.m_tRoundEnd = DateTime.UtcNow.AddSeconds(RoundSeconds);
                    while (r.m_pMonsters.Count < Monsters) SpawnMonster(r, false);
                    Log("room " + r.m_nId + " round started (" + RoundSeconds + " s, " + r.m_pMonsters.Count + " monsters)");
                }
                if (!c.m_bInRound)
                {
                    // a late chooser also gets the fish already chosen, the time left and the monsters
                    c.m_bInRound = true;
                    foreach (Client p in r.m_pPlayers)
                        if (p != c && p.m_pChooseBody != null) Send(c, 1170, p.m_pChooseBody);
                    float fLeft = Math.Max(0f, (float)(r.m_tRoundEnd - DateTime.UtcNow).TotalSeconds);
                    Send(c, 1520, BitConverter.GetBytes(fLeft));
                    foreach (Monster m in r.m_pMonsters.Values) Send(c, 1500, MonsterBody(m));
                }
            }
        }

        // 1181: bullet id, attacker id, target id, hp lost.
        void Hurt(Client c, byte[] pBody)
        {
            int nTarget = BitConverter.ToInt32(pBody, 8);
            int nHp = BitConverter.ToInt32(pBody, 12);
            SendRoom(c, 1181, pBody, false);
            Room r = c.m_pRoom;
            if (r == null) return;
            lock (r)
            {
                if (!r.m_pMonsters.TryGetValue(nTarget, out Monster m)) return;
                m.m_nHp -= nHp;
                if (m.m_nHp > 0) return;
                r.m_pMonsters.Remove(nTarget);
                SendRound(r, 1501, BitConverter.GetBytes(nTarget));
                Log("room " + r.m_nId + " monster " + nTarget + " killed by role " + BitConverter.ToInt32(pBody, 4));
            }
        }

        // ---------------- monsters ----------------
        void SendRound(Room r, int nMsgId, byte[] pBody)
        {
            foreach (Client p in r.m_pPlayers)
                if (p.m_bInRound) Send(p, nMsgId, pBody);
        }

        // 1500: id, template id, x, y, length, name length, UTF-8 name.
        static byte[] MonsterBody(Monster m)
        {
            byte[] pName = Encoding.UTF8.GetBytes("Monster " + m.m_nTemplateId);
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(m.m_nId); w.Write(m.m_nTemplateId); w.Write(m.m_fX); w.Write(m.m_fY);
            w.Write(m.m_nHp); w.Write(pName.Length); w.Write(pName);
            return ms.ToArray();
        }

        float RandomCoord(Room r)
        {
            return (float)(r.m_pRandom.NextDouble() * 2 - 1) * MapHalf;
        }

        void SpawnMonster(Room r, bool bAnnounce)
        {
            var m = new Monster
            {
                m_nId = Interlocked.Increment(ref m_nNextMonsterId),
                m_nTemplateId = MonsterTemplates[r.m_pRandom.Next(MonsterTemplates.Length)],
                m_nHp = MonsterHp,
                m_fX = RandomCoord(r), m_fY = RandomCoord(r),
            };
            m.m_fTargetX = RandomCoord(r); m.m_fTargetY = RandomCoord(r);
            r.m_pMonsters[m.m_nId] = m;
            if (bAnnounce) SendRound(r, 1500, MonsterBody(m));
        }

        void TickLoop()
        {
            while (!m_pStopEvent.WaitOne(TimeSpan.FromSeconds(Math.Max(0.01, MonsterInterval))))
            {
                List<Room> pRooms;
                lock (m_pLock) pRooms = new List<Room>(m_pRooms);
                foreach (Room r in pRooms)
                    lock (r) Tick(r);
            }
        }

        // Each monster attacks a player within AttackRange (1503), chases one within ChaseRange or wanders (1502);
        // dead monsters are replaced (1500). The round ends after RoundSeconds.
        void Tick(Room r)
        {
            if (!r.m_bRoundStarted || r.m_bRoundOver) return;
            if (DateTime.UtcNow >= r.m_tRoundEnd)
            {
                r.m_bRoundOver = true;
                r.m_pMonsters.Clear();
                Log("room " + r.m_nId + " round over");
                return;
            }
            float fStep = MonsterSpeed * MonsterInterval;
            foreach (Monster m in r.m_pMonsters.Values)
            {
                Client pNear = null;
                float fNear = float.MaxValue;
                foreach (Client p in r.m_pPlayers)
                {
                    if (!p.m_bInRound || !p.m_bHasPos) continue;
                    float d = Dist(m.m_fX, m.m_fY, p.m_fX, p.m_fY);
                    if (d < fNear) { fNear = d; pNear = p; }
                }
                if (pNear != null && fNear <= AttackRange)
                {
                    var ms = new MemoryStream();
                    var w = new BinaryWriter(ms);
                    w.Write(m.m_nId); w.Write(pNear.m_nRoleId); w.Write((float)m.m_nHp);
                    SendRound(r, 1503, ms.ToArray());
                    continue;
                }
                if (pNear != null && fNear <= ChaseRange) { m.m_fTargetX = pNear.m_fX; m.m_fTargetY = pNear.m_fY; }
                else if (Dist(m.m_fX, m.m_fY, m.m_fTargetX, m.m_fTargetY) < 0.5f) { m.m_fTargetX = RandomCoord(r); m.m_fTargetY = RandomCoord(r); }
                float fDist = Dist(m.m_fX, m.m_fY, m.m_fTargetX, m.m_fTargetY);
                float k = fDist <= fStep ? 1f : fStep / fDist;
                m.m_fX += (m.m_fTargetX - m.m_fX) * k;
                m.m_fY += (m.m_fTargetY - m.m_fY) * k;
                var mv = new MemoryStream();
                var wm = new BinaryWriter(mv);
                wm.Write(m.m_nId); wm.Write(m.m_fX); wm.Write(m.m_fY);
                SendRound(r, 1502, mv.ToArray());
            }
            while (r.m_pMonsters.Count < Monsters) SpawnMonster(r, true);
        }

        static float Dist(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }
    }
}
