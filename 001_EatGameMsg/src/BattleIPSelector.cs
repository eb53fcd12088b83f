/*
 * Picks the battle server with the quickest response. Assigning ServerList gives each server its
 * own MsgHandler, which connects, sends message 177 and times the reply in milliseconds. Update
 * pumps every handler each frame so their callbacks run. CheckResult polls the recorded times,
 * stores the fastest server in GlobalData, and sends CMD_Connect_BattleServer when client and
 * server versions match. If no server has replied within 2 seconds of the assignment, it logs and
 * throws.
 */
using PureSingle;
using System;
using System.Net.Sockets;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// @file BattleIPSelector.cs
/// @brief 战斗服务器选择
///

class BattleIPSelector : MonoBehaviour
{
    private float m_fStartTime;
    private tagServerData[] m_pServerList;
    private List<string> m_LogList = new List<string>();
    private bool m_bIsDebug = true;

    public class tagPingData
    {
        public tagServerData data;
        public MsgHandler msgHandler;
        public float nPingTime;
        /// <summary>
        /// Holds milliseconds from GameUtil.GetMillisecond at the moment the ping was started.
        /// nPingTime stays 0 until a reply arrives, and a zero time counts as no reply.
        /// </summary>
        public double m_fStartTime = -1;
        public int m_nIndex = -1;
        public tagPingData()
        {
            msgHandler = new MsgHandler();
        }
    }

    private List<tagPingData> m_PingDataList = new List<tagPingData>();

    /// <summary>
    /// 外界调用赋值
    /// </summary>
    internal tagServerData[] ServerList
    {
        set
        {
            // Assigning restarts the 2 second window and appends one ping entry per server;
            // existing entries are not replaced.
            m_pServerList = value;
            m_fStartTime = Time.time;
            for (int i = 0; i < m_pServerList.Length; ++i)
            {
                tagPingData pingData = new tagPingData();
                pingData.data = m_pServerList[i];
                pingData.m_nIndex = i;
                ConnectAndPing(pingData);
                m_PingDataList.Add(pingData);
            }
            StartCoroutine(CheckResult());
        }
    }

    void OnDestroy()
    {
        foreach (var c in m_PingDataList)
        {
            c.msgHandler.OnDestroy();
        }
        m_PingDataList.Clear();
    }

    private void Update()
    {
        if (m_PingDataList.Count() == 0 && !m_bIsDebug)
        {
            GameObject.Destroy(this);
        }

        foreach (var c in m_PingDataList)
        {
            c.msgHandler.Update();
        }
    }

    IEnumerator CheckResult()
    {
        yield return new WaitForSeconds(0.5f);
        
        // After the first 0.5 s wait this polls for the remaining 1.5 s. The lowest positive time
        // wins, and on a tie the server earlier in the list is kept.
        while (Time.time - m_fStartTime < 2f)
        {
            tagPingData pSelectedPingData = null;
            foreach (var c in m_PingDataList)
            {
                if (c.nPingTime > 0)
                {
                    if (pSelectedPingData == null)
                    {
                        pSelectedPingData = c;
                    }
                    else if (pSelectedPingData.nPingTime> c.nPingTime) {
                        pSelectedPingData = c;
                    }
                }
            }

            if (pSelectedPingData != null)
            {
                // The selection is stored even when the versions differ; only the connect
                // notification depends on the version match.
                PureSingleton<GlobalData>.instance.m_BattleServerData = pSelectedPingData.data;
                if (PureSingleton<GlobalData>.instance.m_nVersion == PureSingleton<GlobalData>.instance.m_nServerVersion)
                {
                    AppFacade.instance.SendNotification("CMD_Connect_BattleServer");
                }
                // While m_bIsDebug is set, the handlers stay alive and Update keeps pumping them.
                if (!m_bIsDebug)
                {
                    foreach (var c in m_PingDataList)
                    {
                        c.msgHandler.OnDestroy();
                    }
                    m_PingDataList.Clear();
                }
                yield break;
            }
            yield return new WaitForSeconds(0.01f);
        }

        Debug.Log("无法连接到战斗服务器");
        throw new Exception("无法连接到战斗服务器");
    }

    public void ConnectAndPing(object obj)
    {
        tagPingData pPingData = obj as tagPingData;
        string ip = pPingData.data.ip;
        int port = pPingData.data.port;

        MsgHandler pMsgHandler = pPingData.msgHandler;

        //TCP 三次握手延时
        string msg = pMsgHandler.ConnectServer(ip, port, delegate (object sender, SocketAsyncEventArgs e)
        {
            // A failed connect only logs, leaving nPingTime at 0, so this server can never be
            // selected.
            if (e.SocketError != SocketError.Success)
            {
                Debug.Log(string.Format("{0},无法连接 原因:{1}", ip, e.SocketError));
                return;
            }
            Debug.Log(string.Format("Try to Ping {0}:{1}", ip, port));
            pMsgHandler.SendMsg(177, null, 0);
        });


        //战斗服务器的ping 反馈
        pMsgHandler.RegEvent(177, (int nMsgId, byte[] MsgData) =>
        {
            // Measures time since m_fStartTime, so it covers the TCP connect plus the 177 round
            // trip. For example, a start at 1000 ms and a reply at 1042 ms give 42.
            pPingData.nPingTime = (float)(GameUtil.GetMillisecond() - pPingData.m_fStartTime);

            string log = string.Format("server ping time:{0} {1} {2}", pPingData.nPingTime, ip, port);
            Debug.Log(log);
            // After the first reply the handler drops its events and closes its socket.
            pMsgHandler.RemoveAllEvent();
            pMsgHandler.CloseSocket();
            pMsgHandler.OnDestroy();
        });

        // Set after ConnectServer and RegEvent return, so the start time is taken once the connect
        // has been started.
        pPingData.m_fStartTime = GameUtil.GetMillisecond();
    }
}
