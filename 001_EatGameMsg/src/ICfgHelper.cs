/*
 * Generic base for config tables keyed by string. ReLoad maps each member of a JSON object to a U,
 * stores it and then calls the Init hook. T is the concrete subclass, which callers reach through
 * a lazily created shared instance.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

public abstract class ICfgHelper<T, U> where T : new() where U : class, new()
{
    static T m_Instance = default(T);
    public static T instance
    {
        get
        {
            if (ICfgHelper<T, U>.m_Instance == null)
            {
                ICfgHelper<T, U>.m_Instance = new T();
            }
            return ICfgHelper<T, U>.m_Instance;
        }
    }

    protected Dictionary<string, U> m_Dictionary = new Dictionary<string, U>();
    public void ReLoad(JsonData jsonData)
    {
        // Non-object JSON adds nothing, but Init still runs; keys absent from the new data are
        // kept and repeated keys are overwritten.
        if (jsonData.IsObject)
        {
            foreach (string key in jsonData.Keys)
            {
                U value = JsonUtil.ToObject<U>(jsonData[key]);
                if (m_Dictionary.ContainsKey(key))
                {
                    m_Dictionary[key] = value;
                }
                else
                {
                    m_Dictionary.Add(key, value);
                }
            }
        }

        Init();
    }
    protected virtual void Init() { }
    

    public U GetCfg(string key)
    {
        if (!m_Dictionary.ContainsKey(key)) 
        { 
            // A missing key gives null rather than an exception.
            return (U)(object)null; 
        }
        return m_Dictionary[key];
    }

    public Dictionary<string, U> GetAllCfg()
    {
        // Callers get the live dictionary, so changes they make show up in later lookups.
        return m_Dictionary;
    }

    public bool Contains(string key)
    {
        if (m_Dictionary.ContainsKey(key)) 
        { 
            return true; 
        }
        return false;
    }
}
