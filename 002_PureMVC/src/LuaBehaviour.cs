/*
 * A MonoBehaviour that relays Unity lifecycle calls to a Lua table. BindLuaClass must run before
 * Start: it stores the table and caches whichever of Start and FixedUpdate the table defines.
 * Start writes transform and gameObject into the table, then calls Lua Start with the table as
 * self. OnDestroy disposes the cached functions and the table.
 */
using LuaInterface;
using System.Collections.Generic;
using UnityEngine;

public class LuaBehaviour : MonoBehaviour
{
    private ILuaTable luaTable;

    private Dictionary<string, ILuaFunction> luaFunctions = new Dictionary<string, ILuaFunction>();
    private Dictionary<string, ILuaFunction> otherFunctions;

    #region Mono回调

    protected void Awake()
    {
    }

    protected void Start()
    {
        luaTable.SetInPath<Transform>("transform", transform);
        luaTable.SetInPath<GameObject>("gameObject", gameObject);

        CallMethod("Start");
    }

    public void CheckFunc(string funcName)
    {
        // Only functions the table actually defines are cached.
        ILuaFunction func = luaTable.Get<ILuaFunction>(funcName);
        if (func != null)
        {
            luaFunctions[funcName] = func;
        }
    }

    public void BindLuaClass(ILuaTable pTable)
    {
        this.luaTable = pTable;
        this.CheckFunc("Start");
        this.CheckFunc("FixedUpdate");
    }

    private object[] CallMethod(string func, params object[] args)
    {
        if (this.luaFunctions.ContainsKey(func))
        {
            // Any name that was not cached returns null, so a missing Lua handler is skipped
            // without an error.
            return AppFacade.Instance.m_LuaEngine.CallClassFunc(this.luaTable, this.luaFunctions[func], args);
        }
        return null;
    }

    protected void OnDestroy()
    {
        Debug.Log("~" + name + " was destroy!");
        foreach (ILuaFunction func in luaFunctions.Values)
        {
            func.Dispose();
        }
        luaFunctions.Clear();
        if (luaTable != null)
        {
            luaTable.Dispose();
        }
    }

    #endregion
}
