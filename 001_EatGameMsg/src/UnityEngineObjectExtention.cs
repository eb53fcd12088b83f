/*
 * Lets Lua test a Unity object for null, destroyed objects included.
 */
using UnityEngine;

[XLua.ReflectionUse, XLua.LuaCallCSharp(XLua.GenFlag.No)]
public static class UnityEngineObjectExtention
{
    public static bool IsNull(this Object o)
    {
        return o == null ;
    }
}
