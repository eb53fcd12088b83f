/*
 * Base for config readers that take one entry from a JSON object by id and map it to T.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using LitJson;

public abstract class IConfig
{
    public virtual void ReLoad()
    {

    }

    public bool IsContains(string Id, JsonData jsonCfg)
    {
        IDictionary dic = (IDictionary)jsonCfg;

        return dic.Contains(Id);
    }

    public object GetCfg<T>(string Id, JsonData jsonCfg)
    {
        if (!IsContains(Id, jsonCfg))
        {
            UnityEngine.Debug.LogError(this + " error id:" + Id);
            return null;
        }

        // The entry is written back to JSON text and mapped again into a new T.
        string json = jsonCfg[Id].ToJson();
        T t = LitJson.JsonMapper.ToObject<T>(json);

        return t;
    }
}
