using PureSingle;
using UnityEngine;
using System.Text;
using LitJson;

public class LocalDataMgr : PureSingleton<LocalDataMgr>
{
    /// <summary>
    /// Changing this string wipes every saved preference on the next start.
    /// </summary>
    private const string m_nVersion = "2"; 
    public LocalDataMgr()
    {
        // An unset key reads as empty, which never equals the version, so a first run also clears
        // everything.
        string str = GetString("LocalDataMgr_Ver");
        if (str != m_nVersion)
        {
            // This clears all PlayerPrefs for the app, not only keys written by this class.
            PlayerPrefs.DeleteAll();
            SetString("LocalDataMgr_Ver", m_nVersion);
        }
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    public string GetString(string key)
    {
        string s1 = PlayerPrefs.GetString(key);
        string s2 = Base64.Decode(s1);
        return s2;
    }

    public string GetString(string key, string defaultStr)
    {
        // The default is encoded like stored data, so it comes back as given.
        string s1 = PlayerPrefs.GetString(key, Base64.Encode(defaultStr));
        string s2 = Base64.Decode(s1);
        return s2;
    }

    public void SetString(string key, string value)
    {
        string s1 = Base64.Encode(value);
        // Not written to disk until Save or a normal application quit.
        PlayerPrefs.SetString(key, s1);
    }

    public void SetObject(string key, object value)
    {
        string str = JsonMapper.ToJson(value);
        SetString(key, str);
    }

    public T GetObject<T>(string key)
    {
        string str = GetString(key);
        // An absent key gives an empty string to the JSON mapper.
        return JsonMapper.ToObject<T>(str);
    }
}
