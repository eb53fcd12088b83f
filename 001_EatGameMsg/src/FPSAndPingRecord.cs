/*
 * Collects frame-rate and ping statistics over windows of 60 seconds of game time, then logs the
 * average, maximum and minimum of each and passes them to DCEvent twice: once as one formatted
 * string and once as a key-value dictionary. LateUpdate drives it all, calling OnFPS and OnPing
 * each frame inside the window and reporting and resetting once the window has passed. Ping
 * samples arrive through the static SetPing, which stores the latest value for OnPing to fold in.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 记录帧数跟Ping
/// </summary>
public class FPSAndPingRecord : MySingleton<BattleMain>
{
    // FPS
    private long m_pAverageFPS;
    /// <summary>
    /// Max and min both at zero mark a window with no FPS sample yet.
    /// </summary>
    private long m_pMaxFPS;
    private long m_pMinFPS;

    // Ping
    private float m_pAveragePing;
    private float m_pMaxPing;
    private float m_pMinPing;

    /// <summary>
    /// Window length, measured in seconds of Time.time.
    /// </summary>
    private float m_pLimitdTime = 60f;
    private float m_pCurrentTime;

    private long m_pLastFps = 0;
    private long m_pFrameCount;
    /// <summary>
    /// Wall-clock milliseconds at which the current one-second FPS sample began; 0 means no sample
    /// has started.
    /// </summary>
    private long m_pLastFrameTime;

    /// <summary>
    /// Number of one-second FPS samples in the window, used as the divisor for the average.
    /// </summary>
    private int m_pIndex;

    // 累计的ping值
    private float m_pLastPing;
    /// <summary>
    /// Counts frames on which a ping was added, not distinct pings.
    /// </summary>
    private int m_pPingIndex;
    // 每一次ping的值
    private static float m_pEveryPing;


    private void Start()
    {
        m_pCurrentTime = Time.time;

    }

    private void PrintAllValue()
    {
        string str = string.Format("AverFPS:{0}, MaxFPS:{1}, MinFPS:{2}, AverPing:{3}, MaxPing:{4}, MinPing:{5}"
            , m_pAverageFPS, m_pMaxFPS, m_pMinFPS, m_pAveragePing, m_pMaxPing, m_pMinPing);

        Debug.Log(str);
        DCEvent.onEvent("report1", str);

        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("AverFPS", m_pAverageFPS.ToString());
        dic.Add("MaxFPS", m_pMaxFPS.ToString());
        dic.Add("MinFPS", m_pMinFPS.ToString());
        dic.Add("AverPing", m_pAveragePing.ToString());
        dic.Add("MaxPing", m_pMaxPing.ToString());
              dic.Add("MinPing", m_pMinPing.ToString());
        DCEvent.onEvent("report2", dic);
    }

    #region Ping逻辑

    /// <summary>
    /// Static so callers need no instance. OnPing reads it every frame, so one value is counted
    /// again each frame until replaced; 0 means no value yet and is not counted.
    /// </summary>
    public static void SetPing(float lastTime)
    {
        m_pEveryPing = lastTime;
    }

    public void OnPing()
    {
        if (m_pEveryPing == 0)
        {
            return;
        }
        m_pPingIndex++;

        float lastTime = m_pEveryPing;

        m_pLastPing += lastTime;
        if (m_pMaxPing == 0 && m_pMinPing == 0)
        {
            m_pMaxPing = lastTime;
            m_pMinPing = lastTime;
        }
        else
        {
            m_pMaxPing = Mathf.Max(m_pMaxPing, lastTime);
            m_pMinPing = Mathf.Min(m_pMinPing, lastTime);
        }
    }
    #endregion


    #region FPS逻辑

    private void OnFPS()
    {
        m_pFrameCount++;
        // FPS is timed with DateTime.Now, so it follows the wall clock and not Time.time.
        long now = TickToMilliSec(System.DateTime.Now.Ticks);
        if (m_pLastFrameTime == 0)
        {
            m_pLastFrameTime = TickToMilliSec(System.DateTime.Now.Ticks);
        }
        if (now - m_pLastFrameTime >= 1000)
        {
            // Example: 62 frames over 1,240 ms gives 62 / 1.24 = 50 fps, truncated to a long.
            long fps = (long)((m_pFrameCount * 1.0f) / ((now - m_pLastFrameTime) / 1000.0f));

            if (m_pMaxFPS == 0 && m_pMinFPS == 0)
            {
                m_pMaxFPS = fps;
                m_pMinFPS = fps;
            }
            else
            {
                m_pMaxFPS = (long)Mathf.Max(m_pMaxFPS, fps);
                m_pMinFPS = (long)Mathf.Min(m_pMinFPS, fps);
            }

            //累计总共的Fps
            m_pLastFps += fps;
            m_pIndex++;

            m_pFrameCount = 0;
            // The frame count restarts with the new sample, so each sample counts only its own
            // frames.
            m_pLastFrameTime = now;
        }
    }

    private static long TickToMilliSec(long tick)
    {
        return tick / TimeSpan.TicksPerMillisecond;
    }

    #endregion

    private void LateUpdate()
    {
        if ((Time.time - m_pCurrentTime) <= m_pLimitdTime)
        {
            OnFPS();
            OnPing();
        }
        else
        {
            // Integer division, so the average FPS is truncated.
            m_pAverageFPS = m_pLastFps / m_pIndex;
            m_pAveragePing = m_pLastPing / m_pPingIndex;
            PrintAllValue();

            // The reporting frame takes no sample; the next window starts from here.
            m_pCurrentTime = Time.time;

            // The frame count and sample start time are not reset, so the open one-second FPS
            // sample carries into the new window.
            m_pIndex = 0;
            m_pLastFps = 0;
            m_pMaxFPS = 0;
            m_pMinFPS = 0;
            m_pAverageFPS = 0;

            m_pMaxPing = 0;
            m_pMinPing = 0;
            m_pAveragePing = 0;
            m_pLastPing = 0;

            m_pPingIndex = 0;

            // Clearing the stored ping stops the old value being counted again before SetPing
            // supplies a new one.
            m_pEveryPing = 0;
        }
    }
}
