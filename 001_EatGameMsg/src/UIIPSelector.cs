/*
 * Shows three server choices as buttons found by object name in the scene. Each choice stores that
 * server's address and port in the global common server data, starts loading the main scene
 * through UILoading and hides the selector.
 */
using PureSingle;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIIPSelector : MonoBehaviour
{
    public static string m_sIp1 = "192.168.88.80";
    public static string m_sIp2 = "203.0.113.10";
    public static string m_sIp3 = "203.0.113.12";
    /// <summary>
    /// Scene passed to UILoading.LoadNewScene after a server is chosen.
    /// </summary>
    private string m_sSceneName = "EatMain";

    void Start()
    {
       UIEventListener.Get(GameObject.Find("001")).onClick = delegate (GameObject go, PointerEventData data)
       {
           SelectIP1();
           gameObject.SetActive(false);
        };

        UIEventListener.Get(GameObject.Find("002")).onClick = delegate(GameObject go, PointerEventData data)
        {
            SelectIP2();
            gameObject.SetActive(false);
        };

        UIEventListener.Get(GameObject.Find("002 (1)")).onClick = delegate (GameObject go, PointerEventData data)
        {
            SelectIP3();
            gameObject.SetActive(false);
        };

    }
    
    /// <summary>
    /// All three methods use the same port and differ only in the address field, which is read from
    /// the public static strings.
    /// </summary>
    public void SelectIP1()
    {
        PureSingleton<GlobalData>.instance.m_CommonServerData = new tagServerData
        {
            ip = m_sIp1,
            port = 9806,
        };
        UILoading.LoadNewScene(m_sSceneName);
    }

    public void SelectIP2()
    {
        PureSingleton<GlobalData>.instance.m_CommonServerData = new tagServerData
        {
            ip = m_sIp2,
            port = 9806,
        };
        UILoading.LoadNewScene(m_sSceneName);
    }

    public void SelectIP3()
    {
        PureSingleton<GlobalData>.instance.m_CommonServerData = new tagServerData
        {
            ip = m_sIp3,
            port = 9806,
        };
        UILoading.LoadNewScene(m_sSceneName);
    }
}
