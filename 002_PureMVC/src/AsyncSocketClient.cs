/*
 * Gives a Unity client a TCP connection that exchanges frames made of a two-byte length header and
 * a payload. Send builds each frame and keeps only one asynchronous send in flight, queuing the
 * rest for SendCallback. ReceiveCallback adds incoming bytes to recvBuffer, and ProcessRecvData
 * cuts complete payloads into packetList, which GetPacket hands over under qlock. Errors are
 * logged and stored in MessageList, and most socket failures end in Close.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

public class AsyncSocketClient
{
	private const int MAX_RECV_SIZE = 30710;
	private Socket m_Socket;

	/// <summary>
	/// Length of the frame whose header has been read but whose body is still incomplete, or 0
	/// while waiting for a header; it carries over between receive callbacks.
	/// </summary>
	private int packetSize;
	/// <summary>
	/// Number of unparsed bytes held at the start of recvBuffer.
	/// </summary>
	private int totalReceive;
	private byte[] recvBuffer;
	private List<byte[]> packetList;

	private List<byte[]> sendList;
	/// <summary>
	/// Frame currently being sent; when it is non-null, a BeginSend is outstanding and new frames
	/// must queue in sendList.
	/// </summary>
	private byte[] sendData;

	private object qlock;
	private object slock;
	private int headerSize;
	private List<string> MessageList;

	public AsyncSocketClient()
	{
		recvBuffer = new byte[MAX_RECV_SIZE];
		packetList = new List<byte[]>();
		sendList = new List<byte[]>();
		qlock = new object();
		slock = new object();
		headerSize = 2;
		MessageList = new List<string>();
	}

	/// <summary>
	/// Runs Close when the object is collected, so the socket and queues are released.
	/// </summary>
	~AsyncSocketClient()
	{
		Close();
	}

	public List<string> GetLastErrMsg()
	{
		return MessageList;
	}

	public void MsgError(string str, object arg0)
	{
		string msg = string.Format(str, arg0);
		MsgError(msg);
	}

	public void MsgError(string str, object arg0, object arg1)
	{
		string msg = string.Format(str, arg0, arg1);
		MsgError(msg);
	}

	private void MsgError(string msg)
	{
		MessageList.Add(msg);

		UnityEngine.Debug.LogError(msg);
	}

	public void MsgDebug(string str, object arg0)
	{
		string msg = string.Format(str, arg0);
		MsgDebug(msg);
	}

	public void MsgDebug(string str, object arg0, object arg1)
	{
		string msg = string.Format(str, arg0, arg1);
		MsgDebug(msg);
	}

	private void MsgDebug(string msg)
	{
		UnityEngine.Debug.Log(msg);
	}

	/// <summary>
	/// Replaces the list instead of copying it, so the caller owns the returned list; returns null
	/// when nothing is queued.
	/// </summary>
	public List<byte[]> GetPacket()
	{
		lock (qlock)
		{
			if (packetList.Count > 0)
			{
				List<byte[]> packets = packetList;
				packetList = new List<byte[]>();
				return packets;
			}
		}
		return null;
	}

	public void Send(byte[] pBuff, int nBufLen)
	{
		// Narrows the length to ushort to match the two-byte header.
		Send(pBuff, (ushort)nBufLen);
	}

	private void SendCallback(IAsyncResult result)
	{
		try
		{
			int sent = m_Socket.EndSend(result);
			if (sent >= 0)
			{
				// A fully sent frame makes way for the next queued one; clearing sendData when the
				// queue is empty lets the next Send start a new BeginSend.
				if (sent >= sendData.Length)
				{
					lock (slock)
					{
						if (sendList.Count == 0)
						{
							sendData = null;
							return;
						}
						sendData = sendList[0];
						sendList.RemoveAt(0);
					}
					m_Socket.BeginSend(sendData, 0, sendData.Length, SocketFlags.None, SendCallback, null);
				}
				else
				{
					// On a partial send only the rest is resent; e.g. with a 12-byte frame and 5
					// bytes sent, a 7-byte copy goes out next.
					byte[] unsent = new byte[sendData.Length - sent];
					Buffer.BlockCopy(this.sendData, sent, unsent, 0, unsent.Length);
					this.sendData = unsent;
					m_Socket.BeginSend(sendData, 0, sendData.Length, SocketFlags.None, SendCallback, null);
				}
			}
			else
			{
				MsgError("Close() because m_Socket.EndReceive < 0");
				Close();
			}
		}
		catch (Exception ex)
		{
			MsgError(ex.Message);
			Close();
		}
	}

	public void Send(byte[] pBuff, ushort nBufLen)
	{
		try
		{
			if (nBufLen <= 0)
			{
				return;
			}
			// Frame length is payload plus header, e.g. a 10-byte payload becomes 10 + headerSize
			// bytes.
			byte[] frame = new byte[nBufLen + this.headerSize];
			// BitConverter writes the length in the machine's byte order, and ProcessRecvData
			// reads it back the same way.
			byte[] header = BitConverter.GetBytes(nBufLen);
			Buffer.BlockCopy(header, 0, frame, 0, this.headerSize);
			Buffer.BlockCopy(pBuff, 0, frame, this.headerSize, nBufLen);
			lock (slock)
			{
				if (this.sendData != null)
				{
					this.sendList.Add(frame);
				}
				else
				{
					this.sendData = frame;
					m_Socket.BeginSend(sendData, 0, sendData.Length, SocketFlags.None, SendCallback, null);
				}
			}
		}
		catch (Exception ex)
		{
			MsgError(ex.Message);
			Close();
		}
	}

	public bool Connect(string strHost, int nPort)
	{
		IPAddress address;
		IPEndPoint endPoint;
		if (m_Socket != null)
		{
			Close();
		}
		// IPAddress.Parse accepts only a literal address, not a host name; the connect blocks, and
		// only then does the receive loop start.
		address = IPAddress.Parse(strHost);
		endPoint = new IPEndPoint(address, nPort);
		m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
		m_Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
		m_Socket.NoDelay = true;
		m_Socket.Connect(endPoint);
		m_Socket.BeginReceive(this.recvBuffer, 0, this.recvBuffer.Length, SocketFlags.None, ReceiveCallback, null);
		MessageList.Clear();
		return true;
	}

	public void Close()
	{
		// The shutdown ends the pending receive, whose callback closes too: the socket is taken once.
		Socket pSocket = System.Threading.Interlocked.Exchange(ref m_Socket, null);
		if (pSocket != null)
		{
			if (pSocket.Connected)
			{
				pSocket.Shutdown(SocketShutdown.Both);
				pSocket.Close();
			}
		}
		// Queued frames are dropped, so data not yet sent or fetched is lost.
		this.packetList.Clear();
		this.sendList.Clear();
		this.sendData = null;
	}

	public bool IsOpen()
	{
		return m_Socket != null && m_Socket.Connected;
	}

	private void ProcessRecvData()
	{
		int remaining = this.totalReceive;
		int offset = 0;
		while (true)
		{
			// Example: 15 buffered bytes with header 10 give one 10-byte packet, and the next
			// header's data leaves 1 byte, which is moved to the front, so totalReceive becomes 1.
			if (this.packetSize == 0)
			{
				if (remaining < this.headerSize)
				{
					break;
				}
				this.packetSize = BitConverter.ToUInt16(this.recvBuffer, offset);
				offset += this.headerSize;
				remaining -= this.headerSize;
				// Rejected lengths keep a frame plus its header within the 30710-byte receive
				// buffer.
				if (this.packetSize <= 0 || this.packetSize >= 30700)
				{
					MsgError("packet head not right [{0}]", this.packetSize);
					this.packetSize = 0;
					break;
				}
			}
			if (remaining < this.packetSize)
			{
				if (remaining < 0)
				{
					this.packetSize = 0;
					remaining = 0;
					MsgError("packet left too small [{0}]", remaining);
				}
				else if (offset != 0)
				{
					// Only the body bytes are kept here, because packetSize already holds the
					// length read from the header.
					byte[] tail = new byte[remaining];
					Buffer.BlockCopy(this.recvBuffer, offset, tail, 0, remaining);
					Buffer.BlockCopy(tail, 0, this.recvBuffer, 0, remaining);
				}
				break;
			}
			byte[] packet = new byte[this.packetSize];
			Buffer.BlockCopy(this.recvBuffer, offset, packet, 0, this.packetSize);
			lock (this.qlock)
			{
				this.packetList.Add(packet);
			}
			offset += this.packetSize;
			remaining -= this.packetSize;
			this.packetSize = 0;
			// A partial header at the end is moved to the front so the next receive can complete
			// it.
			if (remaining > 0 && remaining < this.headerSize)
			{
				byte[] tail = new byte[this.headerSize + 1];
				Buffer.BlockCopy(this.recvBuffer, offset, tail, 0, remaining);
				Buffer.BlockCopy(tail, 0, this.recvBuffer, 0, remaining);
				break;
			}
		}
		this.totalReceive = remaining;
	}

	private void ReceiveCallback(IAsyncResult result)
	{
		try
		{
			// A zero-byte receive means the remote side closed the connection.
			int received = m_Socket.EndReceive(result);
			if (received <= 0)
			{
				MsgError("Close() because m_Socket.BeginReceive < 0");
				Close();
			}
			else
			{
				this.totalReceive += received;
				this.ProcessRecvData();
				// New data is appended after the leftover bytes, so partial frames stay contiguous
				// with their continuation.
				m_Socket.BeginReceive(this.recvBuffer, this.totalReceive, this.recvBuffer.Length - this.totalReceive, SocketFlags.None, ReceiveCallback, null);
			}
		}
		catch (Exception ex)
		{
			MsgError(ex.Message);
			Close();
		}
	}

	public string getSocketIp()
	{
		// Returns null when the socket is not open or reading the remote endpoint throws;
		// getSocketPort follows the same rule.
		string result;
		try
		{
			if (!this.IsOpen())
			{
				result = null;
			}
			else
			{
				result = (this.m_Socket.RemoteEndPoint as IPEndPoint).Address.ToString();
			}
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}

	public string getSocketPort()
	{
		string result;
		try
		{
			if (!this.IsOpen())
			{
				result = null;
			}
			else
			{
				int port = (this.m_Socket.RemoteEndPoint as IPEndPoint).Port;
				result = port.ToString();
			}
		}
		catch (Exception)
		{
			result = null;
		}
		return result;
	}
}
