/*
 * Runs a TCP client that prefixes each outgoing packet with a 2-byte length and splits the
 * incoming byte stream back into packets, with one background thread for each direction. Send
 * frames a payload and queues it under a lock; the send thread takes queued frames in order and
 * writes them. The receive thread reads a header, then the body, into a shared 32 KB buffer,
 * copies each finished packet into a list, and GetPacket hands that list to the caller. Connect
 * starts both threads. A failure on either thread logs an error and calls Close, which clears both
 * queues and stops the threads.
 */
using UnityEngine;

using System.Net;
using System.Net.Sockets;
using System.Threading;
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


public class SocketBlockClient
{
    private Socket m_Socket;
    private byte[] m_RecvBuff;
    private List<byte[]> m_RecvList;
    private List<byte[]> m_SendList;

    private System.Object m_RecvListlockObj;
    private System.Object m_SendListlockObj;
    private Thread m_Threadsend;
    private Thread m_Threadrecv;
    /// <summary>
    /// Header length in bytes. Send writes the first 2 bytes of a ushort, and RecvThread reads them
    /// back as an Int16.
    /// </summary>
    private int m_iheadsize;
    private List<string> m_LastErrMsgList;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public SocketBlockClient()
	{
		m_RecvBuff = new byte[32 * 1024];
		m_RecvList = new List<byte[]>();
		m_SendList = new List<byte[]>();
		m_RecvListlockObj = new System.Object();
		m_SendListlockObj = new System.Object();
		m_iheadsize = 2;
		m_LastErrMsgList = new List<string>();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	~SocketBlockClient()
	{
		Close();
	}

	#region err
	[MethodImpl(MethodImplOptions.NoInlining)]
	public List<string> GetLastErrMsg()
	{
		return m_LastErrMsgList;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void MsgError(string msg)
	{
		m_LastErrMsgList.Add(msg);
		// Keeps at most 100 messages by dropping the oldest.
		if (m_LastErrMsgList.Count > 100)
		{
			m_LastErrMsgList.RemoveAt(0);
		}
		Debug.LogError(msg);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void MsgDebug(string msg)
	{
		Debug.Log(msg);
	}
	#endregion
	
	#region 接收数据
	// 获取线程已接收到的包
	[MethodImpl(MethodImplOptions.NoInlining)]
	public List<byte[]> GetPacket()
	{
		lock (m_RecvListlockObj)
		{
			if (m_RecvList.Count > 0)	
			{
				// Swaps in a fresh list so the caller takes every packet received so far without
				// copying. When nothing is waiting, the method returns null rather than an empty
				// list.
				List<byte[]> tmplist = m_RecvList;
				m_RecvList = new List<byte[]>();
				return tmplist;
			}
		}
		
		return null;
	}
	#endregion
	
	#region 发送数据
	// 线程发送一个包
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Send(byte[] pBuff, int nBufLen)
	{
        Send(pBuff, (ushort)nBufLen);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Send(byte[] pBuff, ushort nBufLen)
	{
		try
		{
			// A zero-length payload queues nothing.
			if (nBufLen <= 0)
				return;
			// For a 5-byte payload the frame is 7 bytes. The header holds BitConverter's bytes for
			// 5 in machine byte order, followed by the payload.
			var sendBuf = new byte[nBufLen + m_iheadsize];
			var pLen = BitConverter.GetBytes(nBufLen);
			Buffer.BlockCopy(pLen, 0, sendBuf, 0, m_iheadsize);
			Buffer.BlockCopy(pBuff, 0, sendBuf, m_iheadsize, nBufLen);
			lock (m_SendListlockObj)
			{
				m_SendList.Add(sendBuf);
			}
		}
		catch (Exception e)
		{
			MsgError(e.Message);
			// A copy failure, such as pBuff being shorter than nBufLen, logs the error and tears
			// down the whole connection.
			Close();
		}
	}
    #endregion
    #region 外部接口
    // 连接服务器
    [MethodImpl(MethodImplOptions.NoInlining)]
	public bool Connect(string strHost, int nPort, EventHandler<SocketAsyncEventArgs> OnConnected = null)
	{
		if (m_Socket != null)
			Close();

		// Accepts only a literal address, not a host name. A bad string throws out of Connect, as
		// does a failed synchronous connect.
		IPAddress ip = IPAddress.Parse(strHost);
		
		IPEndPoint ep = new IPEndPoint(ip, nPort);
		m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		m_Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
		m_Socket.NoDelay = true;

		// The workers are started only once the connection is made, and the error list is reset
		// for the new session.
		Action pFunc = () => {
			m_Threadsend = new Thread(SendThread);
			m_Threadsend.Priority = System.Threading.ThreadPriority.Highest;
			m_Threadrecv = new Thread(RecvThread);
			m_Threadrecv.Priority = System.Threading.ThreadPriority.Highest;
			m_Threadsend.Start();
			m_Threadrecv.Start();
			m_LastErrMsgList.Clear();
		};

		if(OnConnected == null)
		{
			m_Socket.Connect(ep);

			pFunc();
		}
		else
		{
			SocketAsyncEventArgs e = new SocketAsyncEventArgs();
			e.RemoteEndPoint = ep;
			// Starts the workers first, then forwards the completion to the caller's handler.
			EventHandler<SocketAsyncEventArgs> pDone = (object sender, SocketAsyncEventArgs args) =>{
				pFunc();
				OnConnected(sender, args);
			};
			e.Completed += pDone;

			// A connect that completes at once raises no Completed event.
			if (!m_Socket.ConnectAsync(e))
				pDone(m_Socket, e);
		}

		// Reaching this line means the connect succeeded (sync) or was started (async); the async
		// result arrives in OnConnected.
		return true;
	}

    // 关闭连接
    [MethodImpl(MethodImplOptions.NoInlining)]
	public void Close()
	{
        try
        {
            if (m_Socket != null)
            {
                if (m_Socket.Connected)
                {
                    m_Socket.Shutdown(SocketShutdown.Both);
                    m_Socket.Close();
                }

                m_Socket = null;
            }
		}
		catch(Exception)
		{
		}

        // Frames not yet sent and packets not yet read by GetPacket are discarded.
        m_RecvList.Clear();
        m_SendList.Clear();

		// Each worker is taken by one Close only, and a worker closing on its own error ends by
		// returning: aborting a thread twice at once, or itself, crashed Mono.
		Thread pThreadsend = Interlocked.Exchange(ref m_Threadsend, null);
		if (pThreadsend != null && pThreadsend != Thread.CurrentThread)
		{
			try
			{
				pThreadsend.Abort();
				pThreadsend.Join();
            }
            catch (Exception)
            {
            }
        }
		Thread pThreadrecv = Interlocked.Exchange(ref m_Threadrecv, null);
		if (pThreadrecv != null && pThreadrecv != Thread.CurrentThread)
		{
			try
			{
				// The closed socket ends the receive thread; aborting it inside a socket call crashed Mono.
				if (!pThreadrecv.Join(500))
					pThreadrecv.Abort();
				pThreadrecv.Join();
			}
			catch (Exception)
			{

			}
		}
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsOpen()
	{
		// Connected reflects the socket's state as of its last operation, so a silently dropped
		// peer can still read as open.
		if (m_Socket == null || !m_Socket.Connected)
			return false;

		return true;
	}
 
    #endregion
    #region 内部函数
    #region recvThread
    [MethodImpl(MethodImplOptions.NoInlining)]
	void RecvThread()
	{
		Int32 nPacketSize;
		Int32 totalRecvLen;
		while (true)
		{
			nPacketSize = 0;
			totalRecvLen = 0;

			// 接收包头
			try
			{
				Int32 recvlen = 0;
				totalRecvLen = 0;
				while (totalRecvLen < m_iheadsize)
				{
					// Each read goes into a temporary buffer and is copied to m_RecvBuff at offset
					// totalRecvLen. This lets a header split across two reads join correctly.
					byte[] recvHeadData = new byte[m_iheadsize + 1];
					recvlen = m_Socket.Receive(recvHeadData, m_iheadsize - totalRecvLen, 0);
					if (recvlen <= 0)
					{
						// 网络异常
						MsgError("Close() because m_Socket.Receive < 0, when receive packet_head");
						Close();
						return;
					}
					Buffer.BlockCopy(recvHeadData, 0, m_RecvBuff, totalRecvLen, recvlen);
					totalRecvLen += recvlen;
				}

				// 数据长度错误
				if (totalRecvLen != m_iheadsize)
				{
					MsgError(string.Format("Close() because len != packet_head_size, len:{0}", totalRecvLen));
					Close();
					return;
				}
			}
			catch (Exception e)
			{
				MsgError(e.Message);
				Close();
				return;
			}

			// The header is read as signed, so values above 32767 become negative and are
			// rejected. The upper limit is 32768 - 100, so the body must be at most 32667 bytes.
			nPacketSize = BitConverter.ToInt16(m_RecvBuff, 0);
			if (nPacketSize < 0 || nPacketSize >= m_RecvBuff.Length - 100)
			{
				MsgError("nPacketSize >= m_RecvBuff.Length - 100, " + nPacketSize);
				Close();
				return;
			}

			// 接收数据包
			try
			{
				Int32 recvlen = 0;
				totalRecvLen = 0;
				while (totalRecvLen < nPacketSize)
				{
					byte[] pBuff = new byte[nPacketSize + 1];
					recvlen = m_Socket.Receive(pBuff, nPacketSize - totalRecvLen, 0);
					if (recvlen <= 0)
					{
						// 网络异常
						MsgError("Close() because m_Socket.Receive < 0");
						Close();
						return;
					}
					Buffer.BlockCopy(pBuff, 0, m_RecvBuff, totalRecvLen, recvlen);
					totalRecvLen += recvlen;
				}
			}
			catch (Exception e)
			{
				MsgError(e.Message);
				Close();
				return;
			}

			// 数据长度错误
			if (totalRecvLen != nPacketSize || totalRecvLen <= 0)
			{
				MsgError("Close() because len == nPacketSize && len > 0");
				Close();
				return;
			}

			// 已接受完整数据包
			byte[] packet = new byte[nPacketSize];
			Buffer.BlockCopy(m_RecvBuff, 0, packet, 0, nPacketSize);
			lock (m_RecvListlockObj)
			{
				m_RecvList.Add(packet);
			}
		}
	}
	#endregion
	
	#region sendThread
	[MethodImpl(MethodImplOptions.NoInlining)]
	void SendThread()
	{
		byte[] pBuff = null;
		int len = 0;
		
		while (true)
		{
			// clear
			pBuff = null;

			// Get send buff
			lock (m_SendListlockObj)
			{
				// Takes one frame per lock, oldest first, so frames go out in the order Send
				// queued them.
				if (m_SendList.Count > 0)
				{
					pBuff = m_SendList[0];
					m_SendList.RemoveAt(0);
				}
			}
			
			if (pBuff == null)
			{
				// The thread polls the queue, sleeping 1 ms while it is empty.
				Thread.Sleep(1);
				continue;
			}

			// Send
			len = 0;
			try
			{
				// Socket.Send may write only part of the frame, so the offset advances until every
				// byte is written.
				while (len < pBuff.Length)
				{
					int sendLen = m_Socket.Send(pBuff, len, pBuff.Length - len, 0);
					if(sendLen <= 0) 
					{
						// Error and exit
						MsgError("Close() because m_Socket.Send <= 0");
                        Close();
                        return;
					}
					else
					{
						len += sendLen;
					}
				}
			}
			catch (Exception e)
			{
				MsgError(e.Message);
				Close();
                return;
			}
		}
	}
	#endregion

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string getSocketIp()
    {
		try
        {
			// Returns null when the connection is not open or the endpoint cannot be read.
			return IsOpen() ? (m_Socket.RemoteEndPoint as IPEndPoint).Address.ToString() : null;
		} catch(Exception)
        {
			return null;
        }
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string getSocketPort()
    {
		try
        {
			return IsOpen() ? (m_Socket.RemoteEndPoint as IPEndPoint).Port.ToString() : null;
		}
		catch (Exception)
		{
			return null;
		}
	}
	#endregion
}
