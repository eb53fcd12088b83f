/*
 * Tests the game's socket clients against a real loopback TCP listener or UDP socket. Each fact
 * binds to a port the OS picks, connects the client under test, and plays the other side by hand
 * with raw bytes. The helpers read exact byte counts and poll for results with a bounded wait. The
 * facts cover two framings: MsgHandler's length-plus-id header, and the bare length prefix of
 * AsyncSocketClient and TCPClientVer. They also cover split and joined frames, bad headers, and a
 * UDP send and receive.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class SocketTests
{
    static TcpListener Listen()
    {
        // Port 0 asks the OS for a free port, read back by PortOf.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return listener;
    }

    static int PortOf(TcpListener listener)
    {
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>
    /// Read may return fewer bytes than asked, so it loops until count bytes have arrived. A return
    /// of 0 means the peer closed, and the 5000 ms read timeout keeps a silent peer from hanging
    /// the test.
    /// </summary>
    static byte[] ReadExactly(NetworkStream stream, int count)
    {
        byte[] data = new byte[count];
        int read = 0;
        stream.ReadTimeout = 5000;
        while (read < count)
        {
            int n = stream.Read(data, read, count - read);
            Assert.True(n > 0, "peer closed");
            read += n;
        }
        return data;
    }

    /// <summary>
    /// Prefixes the payload with its length in BitConverter's byte order, low byte first on
    /// little-endian machines; for example, payload 0x0A, 0x00 becomes 2, 0, 0x0A, 0x00.
    /// </summary>
    static byte[] Frame(params byte[] payload)
    {
        byte[] frame = new byte[payload.Length + 2];
        BitConverter.GetBytes((ushort)payload.Length).CopyTo(frame, 0);
        payload.CopyTo(frame, 2);
        return frame;
    }

    /// <summary>
    /// Polls up to 500 times, 10 ms apart, for about five seconds, and returns the first non-null
    /// value.
    /// </summary>
    static T WaitFor<T>(Func<T> poll) where T : class
    {
        for (int i = 0; i < 500; i++)
        {
            T value = poll();
            if (value != null)
            {
                return value;
            }
            Thread.Sleep(10);
        }
        throw new TimeoutException();
    }

    [Fact]
    public void MsgHandlerFramesSendsAndDispatchesOverSocketBlockClient()
    {
        TcpListener listener = Listen();
        MsgHandler handler = new MsgHandler();
        // A null result from ConnectServer goes with a successful connection, as the IsOpen check
        // confirms.
        Assert.Null(handler.ConnectServer("127.0.0.1", PortOf(listener)));
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            NetworkStream stream = peer.GetStream();
            Assert.True(handler.IsOpen());

            // [ushort length][ushort id][body]
            handler.SendMsg(1515, new byte[] { 1 }, 1);
            // The length counts id and body, so one body byte gives 3; 1515 is 0x05EB, sent low
            // byte first as 0xEB, 0x05.
            Assert.Equal(new byte[] { 3, 0, 0xEB, 0x05, 1 }, ReadExactly(stream, 5));
            handler.SendMsg(177, null, 0);
            // A null body with count 0 still sends a header: length 2, then id 177.
            Assert.Equal(new byte[] { 2, 0, 177, 0 }, ReadExactly(stream, 4));
            // Too big: dropped
            handler.SendMsg(1, new byte[2000], 2000);

            List<string> got = new List<string>();
            // The catch-all handler runs before the id-specific one, as the expected order shows.
            handler.RegAllEvent((id, data) => got.Add("all " + id));
            handler.RegEvent(1516, (id, data) => got.Add("1516 " + BitConverter.ToInt32(data, 0)));
            // Two frames go out in one write: id 1516 (0xEC, 0x05) with the int 7 as its body,
            // then id 10 with no body. The client must split them.
            List<byte> two = new List<byte>(Frame(0xEC, 0x05, 7, 0, 0, 0));
            two.AddRange(Frame(0x0A, 0x00));
            stream.Write(two.ToArray(), 0, two.Count);
            // Dispatch happens in Update on the calling thread, so Update is called inside the
            // poll until all three records exist.
            WaitFor(() => { handler.Update(); return got.Count == 3 ? got : null; });
            Assert.Equal(new[] { "all 1516", "1516 7", "all 10" }, got);

            // A second handler for an id that already has one throws; after RemoveEvent the id can
            // be registered again.
            Assert.Throws<ArgumentException>(() => handler.RegEvent(1516, (id, data) => { }));
            handler.RemoveEvent(1516);
            handler.RegEvent(1516, (id, data) => { });
            handler.OnDestroy();
            Assert.False(handler.IsOpen());
        }
        listener.Stop();
    }

    [Fact]
    public void SocketBlockClientClosesOnOversizedHeader()
    {
        TcpListener listener = Listen();
        SocketBlockClient client = new SocketBlockClient();
        client.Connect("127.0.0.1", PortOf(listener));
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            // 0xFF, 0x7F is a length of 0x7FFF, or 32767. The client rejects it: it closes itself,
            // records an error starting with nPacketSize, and yields no packet.
            peer.GetStream().Write(new byte[] { 0xFF, 0x7F }, 0, 2);
            WaitFor(() => client.IsOpen() ? null : "closed");
            Assert.Contains(client.GetLastErrMsg(), m => m.StartsWith("nPacketSize"));
            Assert.Null(client.GetPacket());
        }
        listener.Stop();
    }

    [Fact]
    public void AsyncSocketClientRoundTripsSplitAndJoinedFrames()
    {
        TcpListener listener = Listen();
        AsyncSocketClient client = new AsyncSocketClient();
        Assert.True(client.Connect("127.0.0.1", PortOf(listener)));
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            NetworkStream stream = peer.GetStream();
            client.Send(new byte[] { 9, 8, 7 }, 3);
            client.Send(new byte[] { 6 }, 1);
            // This client's frames have only a ushort length before the payload: 3 then 9, 8, 7,
            // then 1 then 6, with the two sends arriving back to back.
            Assert.Equal(new byte[] { 3, 0, 9, 8, 7, 1, 0, 6 }, ReadExactly(stream, 8));

            // one frame and half of the next, then the rest
            stream.Write(new byte[] { 1, 0, 42, 2, 0, 5 }, 0, 6);
            // The flush and the 100 ms pause let the first write arrive alone, giving one whole
            // frame plus the header and first byte of a two-byte frame.
            stream.Flush();
            Thread.Sleep(100);
            stream.Write(new byte[] { 6 }, 0, 1);
            List<byte[]> packets = new List<byte[]>();
            // GetPacket yields a list of whole packets or null, so packets from several polls are
            // gathered until two exist.
            WaitFor(() => { List<byte[]> p = client.GetPacket(); if (p != null) packets.AddRange(p); return packets.Count == 2 ? packets : null; });
            Assert.Equal(new byte[] { 42 }, packets[0]);
            // The split frame is joined: 5 from the first write, 6 from the second.
            Assert.Equal(new byte[] { 5, 6 }, packets[1]);
            client.Close();
            Assert.False(client.IsOpen());
        }
        listener.Stop();
    }

    [Fact]
    public void TCPClientVerRoundTripsAndRejectsZeroLength()
    {
        TcpListener listener = Listen();
        TCPClientVer client = new TCPClientVer();
        Assert.True(client.Connect("127.0.0.1", PortOf(listener)));
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            NetworkStream stream = peer.GetStream();
            client.Send(new byte[] { 1, 2 }, 2);
            // The same framing: length 2, then 1, 2.
            Assert.Equal(new byte[] { 2, 0, 1, 2 }, ReadExactly(stream, 4));

            // Two frames in one write come back one per GetPacket call.
            stream.Write(new byte[] { 2, 0, 3, 4, 1, 0, 5 }, 0, 7);
            byte[] first = WaitFor(() => client.GetPacket());
            byte[] second = WaitFor(() => client.GetPacket());
            Assert.Equal(new byte[] { 3, 4 }, first);
            Assert.Equal(new byte[] { 5 }, second);

            // A length of 0 is refused and reported as an error message rather than delivered as
            // an empty packet.
            stream.Write(new byte[] { 0, 0 }, 0, 2);
            WaitFor(() => client.GetLastErrMsg().Count > 0 ? "err" : null);
            Assert.Contains("packet head not right [0]", client.GetLastErrMsg());
        }
        client.Close();
        listener.Stop();
    }

    [Fact]
    public void UDPSocketServerReceivesWhatClientSends()
    {
        // Binding a UDP socket to port 0 and closing it gives the server a port that was free a
        // moment before.
        UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        int port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        probe.Close();

        UDPSocket server = new UDPSocket();
        Assert.True(server.StartServer(port));
        Assert.True(server.IsOpen());
        UDPSocket client = new UDPSocket();
        Assert.True(client.StartClient());
        // A count of 3 limits the datagram to the first three bytes of the four-byte array.
        client.Send("127.0.0.1", port, new byte[] { 1, 2, 3, 4 }, 3);
        UDPSocket.tagPacket packet = WaitFor(() => server.GetPacket());
        Assert.Equal(new byte[] { 1, 2, 3 }, packet.m_Buff);
        // One datagram gives one packet, and the queue is empty afterwards.
        Assert.Null(server.GetPacket());
        client.Close();
        server.Close();
        Assert.False(server.IsOpen());
        // Closed, the port is free for a restart.
        Assert.True(server.StartServer(port));
        server.Close();
    }
}
