/*
 * Wraps a SocketBlockClient so that outgoing messages are framed as a 2-byte message id followed
 * by their payload, and incoming packets are handed to registered callbacks. Update pulls queued
 * packets from the client and splits the id off each one. It then passes each packet to OnMsg,
 * which calls the single catch-all handler first and then the handler registered for that id.
 * Connect, send, query and close calls go straight through to the client.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;

//C#和服务器通讯处理类
public class MsgHandler
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void Log(string obj)
    {
    }
    /// <summary>
    /// Owned by this handler. It is created in the constructor and closed by CloseSocket or
    /// OnDestroy.
    /// </summary>
    private SocketBlockClient sockClient;
    private byte[] recvBuffer;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public MsgHandler()
    {
        sockClient = new SocketBlockClient();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SendMsg(int nMsgId, byte[] pBuffer, int nBufferLen)
    {
        // Payloads over 1024 bytes are logged and dropped, and nothing is sent.
        if (nBufferLen > 1024)
        {
            Debug.LogError("SendMsg size too big:"+nBufferLen);
            return;
        }
        Log("发送消息" + nMsgId);
        DataBuffer writebuf = new DataBuffer();// 发送缓冲区
        // The buffer is sized 4 bytes beyond the payload, and the id uses 2 of them.
        writebuf.AllocBuffer(nBufferLen + 4);
        // The id is cast to 16 bits, so only its low 16 bits are written. A 100-byte payload gives
        // a 102-byte frame.
        writebuf.WriteInt16((short)nMsgId);
        // A null payload sends only the id.
        if (pBuffer != null)
            writebuf.WriteBytes(pBuffer, nBufferLen);
        // Only the part of the buffer up to GetPos is passed to Send.
        Send(writebuf.GetBuffer(), writebuf.GetPos());
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string getSocketIp()
    {
        return sockClient.getSocketIp();
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string getSocketPort()
    {
        return sockClient.getSocketPort();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public List<string> GetLastErrMsg()
    {
        return sockClient.GetLastErrMsg();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool IsOpen()
    {
        return sockClient.IsOpen();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string ConnectServer(string strHost, int nPort, EventHandler<SocketAsyncEventArgs> OnConnected = null)
    {
        // Returns the exception message if Connect throws and null otherwise, whatever Connect
        // returns. A null result means only that no exception was raised.
        try
        {
            if (sockClient.Connect(strHost, nPort, OnConnected))
                return null;
        }
        catch (Exception e)
        {
            return e.Message;
        }

        return null;
    }

   
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Send(byte[] pBuffer, int nBufferLen)
    {
        sockClient.Send(pBuffer, nBufferLen);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public  void OnDestroy()
    {
        // The per-id handlers are cleared before the socket closes. The catch-all handler set by
        // RegAllEvent is not cleared here.
        htHandleFunc.Clear();
         
        CloseSocket();
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void CloseSocket()
    {
        sockClient.Close();
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Start()
    {
    }

    public delegate void HandleFuncDelegate(int nMsgId, byte[] MsgData);

    /// <summary>
    /// Maps a boxed int message id to its single HandleFuncDelegate, so each id has at most one
    /// handler.
    /// </summary>
    private Hashtable htHandleFunc = new Hashtable();
    /// <summary>
    /// A single handler that receives every incoming message. It is set by RegAllEvent.
    /// </summary>
    private HandleFuncDelegate AllHandleFunc;

    //响应网络回调
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void OnMsg(int nMsgId, byte[] pBuffer)
    {
        // The catch-all runs before the per-id handler, so it sees each message first.
        if (AllHandleFunc != null)
        {
            AllHandleFunc(nMsgId, pBuffer);
        }
        if (htHandleFunc.ContainsKey(nMsgId))
        {
            HandleFuncDelegate func = (HandleFuncDelegate)htHandleFunc[nMsgId];
            func(nMsgId, pBuffer);
        }
    }
    //更新逻辑
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Update()
    {
        // Must be called repeatedly, for example once per frame, and handlers run on the calling
        // thread. A null list means no packets are waiting.
        List<byte[]> pPacketList = null;
        pPacketList = sockClient.GetPacket();
        if (pPacketList == null)
            return;
        for (int i = 0; i < pPacketList.Count; i++)
        {
            byte[] buffer = pPacketList[i];
            DataBuffer pDataBuffer = new DataBuffer();
            pDataBuffer.Attach(buffer);
            // Each packet starts with the 2-byte id and the rest is payload. For example, a
            // 10-byte packet yields the id and 8 bytes of data.
            UInt16 nMsgId = pDataBuffer.ReadUInt16();// 读入消息ID
            Log("收到协议" + nMsgId);
            byte[] pMsgData = pDataBuffer.ReadBytes(buffer.Length - 2);//读取协议
            // The UInt16 id widens to int here, which matches the int keys stored by RegEvent.
            OnMsg(nMsgId, pMsgData);
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    public void RegEvent(int nMsgId, HandleFuncDelegate func)
    {
        // Hashtable.Add throws if the id already has a handler. Call RemoveEvent first to replace
        // one.
        htHandleFunc.Add(nMsgId, func);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    public void RegAllEvent(HandleFuncDelegate func)
    {
        // Replaces any earlier catch-all handler instead of adding to it.
        AllHandleFunc = func;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    public void RemoveEvent(int nMsgId)
    {
        // Removing an id that has no handler does nothing.
        htHandleFunc.Remove(nMsgId);
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

    public void RemoveAllEvent()
    {
        htHandleFunc.Clear();
    }
}
