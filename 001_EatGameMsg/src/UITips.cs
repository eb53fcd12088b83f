/*
 * Shows a short-lived text tip: Instance builds one panel on demand under the first Canvas found,
 * and Show fills it, raises it and schedules it to destroy itself after three seconds.
 */
using UnityEngine;
using EatGameMsg;
using ProtoBuf;
using UnityEngine.UI;

public class UITips : MonoBehaviour {
    public static UITips m_pThis = null;
    GameObject m_UIRoot;
    Text m_Content;

    public static UITips Instance()
    {
        if (m_pThis == null)
        {
            var goUI = AssetMgr.instance.LoadInstance("Prefabs/UI/UI_Tips");
            goUI.transform.SetParent(GameObject.FindObjectOfType<Canvas>().transform, false);
            m_pThis = goUI.AddComponent<UITips>();
            m_pThis.m_UIRoot = goUI;
            m_pThis.Init();
        }
        return m_pThis;
    }

    public void Init()
    {
        m_pThis = this;

        m_Content = transform.Find("Text").GetComponent<Text>();
    }

    public void Show(string szContent)
    {
        m_Content.text = szContent;
        gameObject.transform.SetAsLastSibling();

        // Clearing the static reference means the next Instance call builds a fresh panel instead
        // of reusing this one while it waits to be destroyed.
        m_pThis = null;

        Destroy(gameObject, 3);
    }

	public bool IsShow()
	{
        return m_UIRoot.activeSelf;
	}

	public void Hide()
	{
		m_UIRoot.SetActive(false);
	}
	
}
