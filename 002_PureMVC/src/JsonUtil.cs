/*
 * Builds a new T from a LitJson JsonData object by reflection, setting each public field from the
 * JSON member with the same name. The field list for each type is cached in the shared
 * classInfoMap. Each JSON value is turned into a string, and totype parses that string back into
 * the field's type. A KeyNotFoundException for a field is logged and that field keeps its default
 * value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using LitJson;



public class JsonUtil  {

    public static Hashtable classInfoMap;

    static JsonUtil()
    {
        classInfoMap = new Hashtable();
        intType = typeof(System.Int32);
        floatType = typeof(System.Single);
        stringType = typeof(string);

        boolType = typeof(System.Boolean);

        doubleType = typeof(System.Double);

    }

    public static T ToObject<T>(LitJson.JsonData jsonData) where T : new() {
        var info = new T();
        var type = typeof(T);
        FieldInfo[] fields = null;
        // GetFields runs only the first time a type is seen; later calls reuse the cached array.
        if (!classInfoMap.ContainsKey(type))
        {
            fields = type.GetFields();
            classInfoMap.Add(type, fields);
        }
        foreach (var field in ((FieldInfo[])classInfoMap[type]))
        {
            try
            {
                // The value is passed on as a string, so JSON 3 becomes "3" and is then parsed for
                // an int field.
                string value = jsonData[field.Name].ToString();
                field.SetValue(info, (totype(field.FieldType, value)));
            }
            catch (KeyNotFoundException e)
            {
                Debug.LogError("JsonUtil cfg=" + type + " name=" + field.Name + " " + e.Message);
            }
        }
        return info;
    }

    static System.Type intType;

    static System.Type floatType;

    static System.Type stringType;

    static System.Type boolType;

    static System.Type doubleType;

    /// <summary>
    /// Parse errors such as FormatException are not caught by ToObject's handler, so they propagate
    /// to the caller.
    /// </summary>
    static private object totype(System.Type type, string value)
    {
        if (type == stringType)
        {
            return value;
        }
        if (type == intType)
        {
            return System.Int32.Parse(value);
        }
        if (type == floatType)
        {
            return float.Parse(value);
        }
        if (type == doubleType)
        {
            return double.Parse(value);
        }
        if (type == boolType)
        {
            return bool.Parse(value);
        }
        // Any other field type is parsed as Int32.
        return System.Int32.Parse(value);
    }
}
