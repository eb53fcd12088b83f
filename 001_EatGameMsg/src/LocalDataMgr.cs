/*
 * Wraps PlayerPrefs as a shared store that saves strings Base64-encoded and stores objects as JSON
 * text on top of that.
 */
using PureSingle;
using UnityEngine;
using System.Text;
using LitJson;

public class LocalDataMgr : PureSingleton<LocalDataMgr>
{
    private const string m_szVersion = "2"; 
    public LocalDataMgr()
    {
        // On a first run the stored version reads as empty and differs from "2", so all
        // preferences are wiped and the version is written; raising the constant later wipes old
        // data the same way.
        string savedVersion = GetString("LocalDataMgr_Ver");
        if (savedVersion != m_szVersion)
        {
            PlayerPrefs.DeleteAll();
            SetString("LocalDataMgr_Ver", m_szVersion);
        }
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    public string GetString(string key)
    {
        // A missing key yields an empty string.
        string encoded = PlayerPrefs.GetString(key);
        return Base64.Decode(encoded);
    }

    public string GetString(string key, string defaultStr)
    {
        // The default is encoded like stored data, so it comes back as given.
        string encoded = PlayerPrefs.GetString(key, Base64.Encode(defaultStr));
        return Base64.Decode(encoded);
    }

    public void SetString(string key, string value)
    {
        string encoded = Base64.Encode(value);
        PlayerPrefs.SetString(key, encoded);
    }

    public void SetObject(string key, object value)
    {
        string str = JsonMapper.ToJson(value);
        SetString(key, str);
    }

    public T GetObject<T>(string key)
    {
        string str = GetString(key);
        return JsonMapper.ToObject<T>(str);
    }
}
