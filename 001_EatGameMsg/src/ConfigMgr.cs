/*
 * Loads JSON text assets through AssetMgr, parses them with LitJson and stores the results in
 * static fields on GameUtil. ReLoad fills the general and name tables and then the battle tables,
 * while InitBattle refreshes only the battle tables. The hero rows are also indexed by id and
 * level, so lookups need not scan the array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ConfigMgr
{
    /// <summary>
    /// Created once when the class is first used, so every caller shares this one instance.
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
        GameUtil.m_pGeneralCfg = LoadConfig("Config/General");
        GameUtil.m_pMonster_NameCfg = LoadConfig("Config/MonsterName");
        GameUtil.m_pInvaildNameCfg = LoadConfig("Config/InvaildName");

        ReLoadBattle();
    }

    public void InitBattle()
    {
        ReLoadBattle();
    }

    private void ReLoadBattle()
    {
        JsonData heroCfg = null;
        GameUtil.m_pSkillCfg = LoadConfig("Config/Skill");
        GameUtil.m_pBuffCfg = LoadConfig("Config/Buff");
        heroCfg = LoadConfig("Config/Hero");
        GameUtil.m_pHeroCfg = heroCfg;

        // 职业 -> 等级 -> 英雄配置, levels counted from 1
        GameUtil.m_pHerosLevelCfg.Clear();
        // The index is cleared first so rows dropped from a reloaded table do not linger; each row
        // must be an object with integer id and level.
        for (int i = 0; i < heroCfg.Count; ++i)
        {
            int nProfession = (int)heroCfg[i]["id"];
            if (!GameUtil.m_pHerosLevelCfg.ContainsKey(nProfession))
            {
                GameUtil.m_pHerosLevelCfg[nProfession] = new Dictionary<int, JsonData>();
            }
            // A repeated id and level pair keeps the later row, for example rows (1,1), (1,2),
            // (2,1) give {1: {1, 2}, 2: {1}}.
            GameUtil.m_pHerosLevelCfg[nProfession][(int)heroCfg[i]["level"]] = heroCfg[i];
        }
    }

    public JsonData GetJsonData(JsonData data, String strKey)
    {
        JsonData keyData = null;

        try
        {
            // LitJson's indexer throws on a missing key; here that becomes a null result.
            keyData = data[strKey];
        }
        catch (KeyNotFoundException)
        {

        }

        return keyData;
    }

    /// <summary>
    /// Returns the text unparsed; a missing resource is logged and gives null.
    /// </summary>
    public string LoadRawConfig(string strPath)
    {
        TextAsset textAsset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));
        string str = textAsset ? textAsset.text : null;

        if (str == null)
        {
            Debug.LogError(strPath + " LoadConfig failed");
        }

        return str;
    }

    public JsonData LoadConfig(string strPath)
    {
        TextAsset textAsset = (TextAsset)AssetMgr.instance.LoadRes(strPath, typeof(TextAsset));
        string str = textAsset ? textAsset.text : null;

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
