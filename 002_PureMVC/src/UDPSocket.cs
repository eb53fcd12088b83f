/*
 * Wraps one IPv4 UDP socket in two packet queues, each guarded by its own lock. Send copies the
 * caller's bytes into a packet on the send queue. A send thread takes packets off that queue in
 * order and passes each to SendTo. In server mode, a receive thread blocks on ReceiveFrom and
 * appends each datagram to the receive queue, which callers poll with GetPacket. Any failure in a
 * send, a start or a worker thread ends in Close, which drops the socket, both queues and the
 * workers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class UDPSocket
{
    Socket m_Socket;
    /// <summary>
    /// Only the receive thread writes this buffer, and it copies each datagram out, so one 64 KB
    /// array is reused for every datagram and covers any IPv4 UDP payload.
    /// </summary>
    byte[] m_RecvBuffer;

    /// <summary>
    /// Holds one datagram: the peer's endpoint and a byte array exactly as long as the data.
    /// </summary>
    public class tagPacket
    {
        public IPEndPoint m_Remote;
        public byte[] m_Buff;
    }

    List<tagPacket> m_RecvList;			// 接受缓冲列表
    List<tagPacket> m_SendList;			// 发送缓冲列表

    object m_RecvLock;
    object m_SendLock;

    Thread m_RecvThread;            // 收包线程
    Thread m_SendThread;            // 发包线程


    int m_nLocalPort;
    int m_nRefCount;

    /// <summary>
    /// MsgError appends to this list from any thread, and a successful StartServer or StartClient
    /// empties it.
    /// </summary>
    List<string> m_ErrMsg = new List<string>();

    public UDPSocket()
    {
        m_RecvBuffer = new byte[64 * 1024];
        m_RecvList = new List<tagPacket>();
        m_SendList = new List<tagPacket>();
        m_RecvLock = new object();
        m_SendLock = new object();
    }

    ~UDPSocket()
    {
        Close();
    }

    /// <summary>
    /// Returns the live list, not a copy, so later errors keep appearing in it.
    /// </summary>
    public List<string> GetLastErrMsg()
    {
        return m_ErrMsg;
    }

    void MsgError(string msg)
    {
        m_ErrMsg.Add(msg);
        UnityEngine.Debug.LogError(msg);
    }
    void MsgDebug(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }

    // 获取一个数据包
    public tagPacket GetPacket()
    {
        // Packets come out oldest first; null means the queue is empty, so callers poll.
        tagPacket pkt;
        lock (m_RecvLock)
        {
            if (m_RecvList.Count > 0)
            {
                pkt = m_RecvList[0];
                m_RecvList.RemoveAt(0);
            }
            else
            {
                pkt = null;
            }
        }
        return pkt;
    }

    // 发送数据
    public void Send(string strHost, int nPort, byte[] pBuff, int nBufLen)
    {
        // The unchecked cast wraps lengths above 65535, e.g. 70000 becomes 70000 - 65536 = 4464
        // bytes.
        Send(strHost, nPort, pBuff, (ushort)nBufLen);
    }
    public void Send(string strHost, int nPort, byte[] pBuff, ushort nBufLen)
    {
        try
        {
            // A ushort cannot be negative, so only a zero length returns here with nothing queued.
            if (nBufLen <= 0)
            {
                return;
            }

            // The copy lets the caller reuse pBuff once Send returns; a pBuff shorter than nBufLen
            // throws here.
            byte[] pBuf = new byte[nBufLen];
            Buffer.BlockCopy(pBuff, 0, pBuf, 0, nBufLen);
            tagPacket pkt = new tagPacket();
            // IPAddress.Parse takes only a literal address; a host name throws and reaches the
            // catch below.
            pkt.m_Remote = new IPEndPoint(IPAddress.Parse(strHost), nPort);
            pkt.m_Buff = pBuf;

            lock (m_SendLock)
            {
                m_SendList.Add(pkt);
            }
        }
        catch (Exception e)
        {
            MsgError(e.Message);

            // Any failure while queuing closes the whole socket and discards every pending packet.
            Close();
        }
    }

    // 启动服务器
    public bool StartServer(int nPort)
    {
        if (m_Socket != null)
        {
            // Restarting first tears down the previous socket and its threads.
            Close();
        }

        try
        {
            m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            m_nLocalPort = nPort;
            IPEndPoint local = new IPEndPoint(IPAddress.Any, m_nLocalPort);
            m_Socket.Bind(local);
        }
        catch (Exception e)
        {
            MsgError(e.Message);
            Close();
            return false;
        }

        // The threads start only after Bind succeeded, so a bind failure leaves none running.
        m_SendThread = new Thread(SendThread);
        m_SendThread.Priority = ThreadPriority.Highest;
        m_RecvThread = new Thread(RecvThread);
        m_RecvThread.Priority = ThreadPriority.Highest;

        m_SendThread.Start();
        m_RecvThread.Start();

        if (m_ErrMsg.Count > 0)
        {
            m_ErrMsg.Clear();
        }

        return true;
    }

    // 启动客户端
    public bool StartClient()
    {
        if (m_Socket != null)
        {
            Close();
        }

        // There is no Bind and no receive thread, so in client mode GetPacket never returns a
        // packet.
        m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        m_SendThread = new Thread(SendThread);
        m_SendThread.Priority = ThreadPriority.Highest;
        m_SendThread.Start();

        if (m_ErrMsg.Count > 0)
        {
            m_ErrMsg.Clear();
        }

        return true;
    }

    // 关闭
    public void Close()
    {
        // A UDP socket is never Connected, so it is closed either way; that also ends a blocked ReceiveFrom.
        Socket socket = m_Socket;
        // Clearing the field first makes IsOpen false at once, and a worker that reads the field
        // next throws and leaves through its catch.
        m_Socket = null;
        if (null != socket)
        {
            if (socket.Connected)
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            socket.Close();
        }
        m_RecvList.Clear();
        m_SendList.Clear();
        // Each worker is taken by one Close only (aborting a thread twice at once crashed Mono), and
        // Join after Abort so the thread has ended before its reference is dropped.
        Thread sendThread = Interlocked.Exchange(ref m_SendThread, null);
        // The current-thread check stops a worker that calls Close from aborting or joining
        // itself; that worker's loop ends after Close returns.
        if (sendThread != null && sendThread != Thread.CurrentThread)
        {
            sendThread.Abort();
            sendThread.Join();
        }
        Thread recvThread = Interlocked.Exchange(ref m_RecvThread, null);
        if (recvThread != null && recvThread != Thread.CurrentThread)
        {
            // Closing the socket should end the blocked ReceiveFrom, so the receive thread gets
            // 500 ms to leave on its own before it is aborted.
            if (!recvThread.Join(500))
                recvThread.Abort();
            recvThread.Join();
        }
    }

    public bool IsOpen()
    {
        // A UDP socket is never Connected; it is open from Start until Close.
        if (null == m_Socket)
        {
            return false;
        }
        return true;
    }

    // 接受线程
    void RecvThread()
    {
        try
        {
            // The loop ends only through an exception, such as the one ReceiveFrom throws once the
            // socket is closed.
            while (true)
            {
                // A new endpoint each time, because ReceiveFrom fills in the sender through the
                // ref.
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int nRecv = m_Socket.ReceiveFrom(m_RecvBuffer, ref remote);
                byte[] pBuffer = new byte[nRecv];
                Buffer.BlockCopy(m_RecvBuffer, 0, pBuffer, 0, nRecv);
                tagPacket pkt = new tagPacket();
                pkt.m_Remote = remote as IPEndPoint;
                pkt.m_Buff = pBuffer;

                lock (m_RecvLock)
                {
                    m_RecvList.Add(pkt);
                }
            }
        }
        catch (Exception e)
        {
            MsgError(e.Message);
            Close();
        }
    }

    // 发送线程
    void SendThread()
    {
        while (true)
        {
            tagPacket pkt = null;
            lock (m_SendLock)
            {
                if (m_SendList.Count > 0)
                {
                    pkt = m_SendList[0];
                    m_SendList.RemoveAt(0);
                }
            }

            if (pkt == null)
            {
                // When the queue is empty, the thread polls it again after sleeping for 1 ms.
                Thread.Sleep(1);
                continue;
            }

            try
            {
                // Each packet goes out as one datagram, in the order Send queued it.
                int nSend = m_Socket.SendTo(pkt.m_Buff, pkt.m_Remote);
                if (nSend <= 0)
                {
                    MsgError("Close() because m_Socket.SendTp <= 0");
                    Close();
                    break;
                }
            }
            catch (Exception e)
            {
                MsgError(e.Message);
                Close();
                break;
            }
        }
    }
    public string getSocketIp()
    {
        String ip = null;
        try
        {
            if (IsOpen())
            {
                // Any exception while reading the remote endpoint is swallowed and yields null, as
                // does a closed socket.
                ip = ((IPEndPoint)m_Socket.RemoteEndPoint).Address + "";
            }
        }
        catch (Exception)
        {
        }
        return ip;
    }
    public string getSocketPort()
    {
        String port = null;
        try
        {
            if (IsOpen())
            {
                // Same as the address: the port comes back as a decimal string, or null when it
                // cannot be read.
                port = ((IPEndPoint)m_Socket.RemoteEndPoint).Port + "";
            }
        }
        catch (Exception)
        {
        }
        return port;
    }
}
