/*
 * Frames messages over a TCP connection with a 2-byte length prefix. Send writes the prefix and
 * payload synchronously, while Connect starts an asynchronous read loop in which ReceiveCallback
 * appends bytes to m_RecvBuf and ProcessRecvData cuts complete packets into a queue. Callers poll
 * GetPacket to take packets in arrival order; that queue is shared between the read callback's
 * thread and the caller under m_RecvLock. Errors are logged to Unity and kept in a list readable
 * through GetLastErrMsg, and any send or receive exception closes the connection.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class TCPClientVer
{
	const int MAX_PACKET_LIMIT = 30710;//协议包最大长度
	TcpClient				m_Socket;
	/// <summary>
	/// Count of unparsed bytes at the start of m_RecvBuf; the next read appends after them.
	/// </summary>
	int 					m_nReadLen;
	/// <summary>
	/// Body length from the last header read, or 0 while a header is awaited; it survives across
	/// reads when a body arrives in pieces.
	/// </summary>
	int						m_nPacketSize;
	byte[]					m_RecvBuf;
	List<byte[]>			m_RecvMsgList;
	List<byte[]>			m_SendMsgList;
	byte[]					m_HeadBuf;
	object					m_RecvLock;
	object					m_SendLock;
	int 					m_nMsgHeadLen;//包头大小
	List<string>	m_strLastErrMsg = new List<String>();
	[MethodImpl(MethodImplOptions.NoInlining)]
	public	List<String> GetLastErrMsg(){ return m_strLastErrMsg;}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public TCPClientVer()
	{
		m_RecvBuf = new byte[MAX_PACKET_LIMIT];
		m_RecvMsgList = new List<byte[]>();
		m_SendMsgList = new List<byte[]>();
		m_RecvLock = new object();
		m_SendLock = new object();
		m_nMsgHeadLen = 2;
	}
	
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	~TCPClientVer()
	{ 
		Close(); //析构函数
	}

	/* 这些都是日志函数 */
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void MsgError(string str, object arg0) 
	{ 
		string result = string.Format(str, arg0);	
		MsgError(result);
	} 
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void MsgError(string str, object arg0, object arg1) 
	{ 
		string result = string.Format(str, arg0, arg1);	
		MsgError(result);
	} 

	[MethodImpl(MethodImplOptions.NoInlining)]
	void MsgError(string msg)
	{
		m_strLastErrMsg.Add(msg);
		UnityEngine.Debug.LogError(msg);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void MsgDebug(string str, object arg0) 
	{ 
		string result = string.Format(str, arg0);	
		MsgDebug(result);
	} 
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void MsgDebug(string str, object arg0, object arg1) 
	{ 
		string result = string.Format(str, arg0, arg1);	
		MsgDebug(result);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void MsgDebug(string msg)
	{
		UnityEngine.Debug.Log(msg);
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	/* 取得接收到的消息 */
	public byte[] GetPacket()
	{
		byte[] pRetBuff =null;
		// Locked because ProcessRecvData adds to the same list from the read callback's thread;
		// returns null when nothing is queued.
		lock(m_RecvLock)
		{
			if (m_RecvMsgList.Count > 0)
			{
				pRetBuff = m_RecvMsgList[0];
				m_RecvMsgList.RemoveAt(0);
			}
		}
		return pRetBuff;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	/* 发送粘包 */
	public void Send(byte[] pBuff, int nBufLen)
	{
		// The length is narrowed to ushort, the width of the header.
		Send(pBuff, (ushort)nBufLen);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Send(byte[] pBuff, ushort nBufLen)
	{
		try
		{
			if (nBufLen <= 0)
			{
				return;
			}
			
			// Frame is the length in BitConverter's native byte order followed by the payload, so
			// 5 payload bytes become a 7-byte frame.
			byte[] bytes = new byte[nBufLen + m_nMsgHeadLen];
			byte[] headBytes = BitConverter.GetBytes(nBufLen);
			Buffer.BlockCopy(headBytes, 0, bytes, 0, m_nMsgHeadLen);
			Buffer.BlockCopy(pBuff, 0, bytes, m_nMsgHeadLen, nBufLen);
			
			m_Socket.GetStream().Write(bytes, 0, bytes.Length);
		}
		catch (Exception oEx)
		{
			MsgError(oEx.Message);
			Close(); //出现异常，关闭连接
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/* 连接 */
	public bool Connect(string strHost, int nPort)
	{
		if (m_Socket != null)
			Close();
		// IPAddress.Parse takes only a literal address, and a failed parse or connect throws out
		// of this method instead of returning false.
		IPAddress oIpAddr = IPAddress.Parse(strHost);
		IPEndPoint oEp = new IPEndPoint(oIpAddr, nPort);
		m_Socket = new TcpClient(oIpAddr.AddressFamily);
		m_Socket.Client.NoDelay = true;
		m_Socket.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);

		m_Socket.Connect(oEp);
		// Starts the read loop; each ReceiveCallback issues the next read.
		m_Socket.GetStream().BeginRead(m_RecvBuf, 0, m_RecvBuf.Length, new AsyncCallback(ReceiveCallback), null);

		m_strLastErrMsg.Clear();
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Close()
	{
		if (m_Socket != null)
		{
			if (m_Socket.Connected)
			{
				m_Socket.Close();
			}
				
			m_Socket = null;
		}
		// Packets queued but not yet taken by GetPacket are discarded.
		m_RecvMsgList.Clear();
		m_SendMsgList.Clear();
		m_HeadBuf = null;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	/* 是否在连接状态 */
	public bool IsOpen()
	{
		if ( ( m_Socket == null )||( !m_Socket.Connected ) )
		{ return false; }
		return true;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void ProcessRecvData()
	{
		// Example: 6 bytes holding header 3, three body bytes and one byte of the next header give
		// size 3, then the packet is queued at offset 2, leaving offset 5 and nLen 1, which is
		// under the header size, so the loop stops.
		int nLen = m_nReadLen;
		int nOffset = 0;
		while (true)
		{
			if (m_nPacketSize == 0)
			{
				//包头没接收完
				if (nLen < m_nMsgHeadLen)
				{
					break;
				}
				m_nPacketSize = BitConverter.ToUInt16(m_RecvBuf, nOffset);
				nOffset += m_nMsgHeadLen;
				nLen -= m_nMsgHeadLen;
				if (m_nPacketSize <= 0 || m_nPacketSize >= 30700)
				{//数据包太长
					MsgError("packet head not right [{0}]", m_nPacketSize);
					m_nPacketSize = 0;
					m_nReadLen = nLen;
					return;
				}
			}
			
			//包没接收完
			if( nLen < m_nPacketSize )
			{
				break;
			}
			byte[] pRetBuf = new byte[ m_nPacketSize ];
			
			Buffer.BlockCopy( m_RecvBuf, nOffset, pRetBuf, 0, m_nPacketSize );
			lock(m_RecvLock)
			{
				m_RecvMsgList.Add(pRetBuf);	//压入消息队列
			}
			
			nOffset += m_nPacketSize;
			nLen -= m_nPacketSize;
			m_nPacketSize = 0;
		}

		// The partial tail is moved to the front so the next read appends after it; if
		// m_nPacketSize is set, these are body bytes because the header was already consumed.
		if (nOffset > 0 && nLen > 0)
		{//把剩余的移到缓冲区开头
			byte[] pTemp = new byte[nLen];
			Buffer.BlockCopy(m_RecvBuf, nOffset, pTemp, 0, nLen);
			Buffer.BlockCopy(pTemp, 0, m_RecvBuf, 0, nLen);
		}
		m_nReadLen = nLen;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	/* 接收回调函数 */
	void ReceiveCallback( IAsyncResult result )
	{
		try
		{
			int nBytes	= m_Socket.GetStream().EndRead( result );
			if( nBytes < 0 )
			{
				MsgError("Close() because m_Socket.BeginReceive < 0" );
				Close();
				return;
			}
			m_nReadLen += nBytes;
			// A zero-byte read means the peer closed the stream.
			if (nBytes <= 0 )
			{
				Close();
				return;
			}
			// Parsing runs before the next read, whose free space is what remains after the
			// unparsed bytes.
			ProcessRecvData();
			//开始下一次读取
			m_Socket.GetStream().BeginRead( m_RecvBuf, m_nReadLen, (m_RecvBuf.Length - m_nReadLen), 
			                   new AsyncCallback( ReceiveCallback ), null );
			
		}
		catch( Exception oEx )
		{
			MsgError(oEx.Message );
			Close(); //出现异常，关闭连接
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string getSocketIp() {
		try {
			// Returns null when closed or if reading the remote endpoint throws.
			return IsOpen() ? (m_Socket.Client.RemoteEndPoint as IPEndPoint).Address.ToString() : null;
		}
		catch(Exception) {
			return null;
		}
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	public string getSocketPort() {
		try {
			return IsOpen() ? (m_Socket.Client.RemoteEndPoint as IPEndPoint).Port.ToString() : null;
		}
		catch(Exception) {
			return null;
		}
	}
}
