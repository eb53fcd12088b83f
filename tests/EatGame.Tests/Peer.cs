using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// A second player on the battle server, speaking the client's framing by hand.
/// </summary>
class Peer : IDisposable
{
    readonly TcpClient m_client = new TcpClient();
    readonly List<KeyValuePair<int, byte[]>> m_got = new List<KeyValuePair<int, byte[]>>();

    public Peer(int port)
    {
        m_client.Connect("127.0.0.1", port);
        new Thread(Read) { IsBackground = true }.Start();
    }

    void Read()
    {
        try
        {
            BinaryReader reader = new BinaryReader(m_client.GetStream());
            while (true)
            {
                int len = reader.ReadUInt16();
                int id = reader.ReadUInt16();
                byte[] body = reader.ReadBytes(len - 2);
                lock (m_got) m_got.Add(new KeyValuePair<int, byte[]>(id, body));
            }
        }
        catch (Exception) { }
    }

    public void Send(int id, byte[] body)
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write((ushort)(body.Length + 2));
        w.Write((ushort)id);
        w.Write(body);
        m_client.GetStream().Write(ms.ToArray(), 0, (int)ms.Length);
    }

    public byte[] WaitFor(int id, Func<byte[], bool> wanted = null)
    {
        for (int i = 0; i < 500; i++)
        {
            lock (m_got)
            {
                int at = m_got.FindIndex(m => m.Key == id && (wanted == null || wanted(m.Value)));
                if (at >= 0)
                {
                    byte[] body = m_got[at].Value;
                    m_got.RemoveAt(at);
                    return body;
                }
            }
            Thread.Sleep(10);
        }
        throw new TimeoutException("no message " + id);
    }

    /// <summary>
    /// Matches, waits for the room, and chooses a hero under a name; gives the role id.
    /// </summary>
    public int Join(int nTemplateId, string name)
    {
        Send(1515, new byte[] { 1 });
        int roleId = BitConverter.ToInt32(WaitFor(1516), 0);
        WaitFor(1517);
        Choose(roleId, nTemplateId, name);
        return roleId;
    }

    /// <summary>
    /// Chooses a hero (1170) for the role under a name.
    /// </summary>
    public void Choose(int roleId, int nTemplateId, string name)
    {
        byte[] utf = Encoding.UTF8.GetBytes(name);
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(roleId);
        w.Write(nTemplateId);
        w.Write(utf.Length);
        w.Write(utf);
        Send(1170, ms.ToArray());
    }

    /// <summary>
    /// A message for the other players of the room (1162), as NetMsg_Game sends its own.
    /// </summary>
    public void SendToOthers(int nCommand, byte[] body)
    {
        Send(1162, ProtobufHelper.Serialize(new EatGameMsg.MsgSendToAllPlayer { nCommand = nCommand, extraMsg = body }));
    }

    public void Dispose()
    {
        m_client.Close();
    }
}
