using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ConfigMgr
{
    /// <summary>
    /// Eager static instance, created once when the type is first used.
    /// </summary>
    static readonly ConfigMgr m_instance = new ConfigMgr();
    public static ConfigMgr instance
    {
        get
        {
            return m_instance;
        }
    }

    public void Init()
    {
        ReLoad();
    }

    public void ReLoad()
    {
        JsonData data = null;

        ReLoadBattle();
    }

    public void InitBattle()
    {
        ReLoadBattle();
    }

    private void ReLoadBattle()
    {
        JsonData data = null;
    }

    /// <summary>
    /// Returns null instead of throwing when the key is absent, so callers must null-check.
    /// </summary>
    public JsonData GetJsonData(JsonData data, String strKey)
    {
        JsonData keyData = null;

        try
        {
            keyData = data[strKey];
        }
        catch (KeyNotFoundException)
        {

        }

        return keyData;
    }

    /// <summary>
    /// Returns the text unparsed. If the resource is missing, LoadRes yields null and reading text
    /// throws before the log line is reached.
    /// </summary>
    public string LoadRawConfig(string strPath)
    {
        TextAsset textAsset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));
        string str = textAsset.text;

        if (str == null)
        {
            Debug.LogError(strPath + " LoadConfig failed");
        }

        return str;
    }

    /// <summary>
    /// The error is only logged; parsing still runs on the same string.
    /// </summary>
    public JsonData LoadConfig(string strPath)
    {
        TextAsset textAsset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));
        string str = textAsset.text;

        if (str == null)
        {
            Debug.LogError(strPath + " LoadConfig failed");
        } 

        return JsonMapper.ToObject(str);
    }

    public void Clear()
    {
        
    }
}
