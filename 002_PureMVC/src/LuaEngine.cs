/*
 * Wraps an ILuaEnv supplied through Init and forwards script loading, search paths, garbage
 * collection and function calls to it. Each call goes through CallFunc, which returns null when
 * the function is missing and also logs and returns null when the call throws, so a null result
 * can mean either case. The CallClassFunc overloads put the table first in the arguments so Lua
 * receives it as self. CallTableFunc and CallGlobleFunc look up a function by name and dispose it
 * after calling it. Update warns about a non-empty Lua stack and ticks the state at most once per
 * TickInterval seconds.
 */
using LuaInterface;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lua 管理器，提供 lua 状态初始化、lua 脚本加载、搜索路径管理与 lua 方法调用等功能。
/// </summary>
public class LuaEngine
{
    const float TickInterval = 1f;
    /// <summary>
    /// Starts at 0, so the first Update after one second of game time ticks.
    /// </summary>
    float lastTickTime;
    /// <summary>
    /// Stays null until Init, so every method that uses it needs Init to run first.
    /// </summary>
    ILuaEnv luaState;

    protected List<string> searchPaths = new List<string>();

    public LuaEngine()
    {
    }

    #region API

    public ILuaEnv GetLuaState()
    {
        return luaState;
    }

    public void Init(ILuaEnv pLuaState)
    {
        luaState = pLuaState;
        // OpenLibs is an empty virtual hook that subclasses override to add libraries once the
        // state is set.
        OpenLibs();
    }

    public void Destory()
    {
        luaState.Dispose();
    }

    /// <summary>
    /// 打印堆栈上没有清空的内容
    /// </summary>
    public bool CheckTop()
    {
        // Returns true only for an empty stack; otherwise it warns with the leftover count and
        // returns false.
        int top = luaState.GetTop();
        if (top != 0)
        {
            Debugger.LogWarning("Lua stack top is {0}", top);
        }
        else
        {
            return true;
        }

        return false;
    }

    public void Update()
    {
        CheckTop();

        // 每隔 TickInterval 秒执行一次 Tick
        if (Time.time - lastTickTime > TickInterval)
        {
            // The test is strict: with lastTickTime 0, a tick at Time.time 1.2 means the next one
            // needs Time.time above 2.2.
            luaState.Tick();
            lastTickTime = Time.time;
        }
    }

    /// <summary>
    /// 立即执行垃圾收集
    /// </summary>
    public void LuaGC()
    {
        luaState.GC();
    }

    /// <summary>
    /// 添加搜索lua脚本路径
    /// </summary>
    public void AddLoader(Func<string, byte[]> loader)
    {
        luaState.AddLoader(loader);
    }

    /// <summary>
    /// 添加搜索路径
    /// </summary>
    public void AddSearchPath(string fullPath)
    {
        // Duplicate paths are ignored. After each addition the whole list is passed to the state
        // again.
        int index = searchPaths.IndexOf(fullPath);
        if (index < 0)
        {
            searchPaths.Add(fullPath);
            luaState.SetSearchPath(searchPaths);
        }
    }

    /// <summary>
    /// 删除搜索路径
    /// </summary>
    public void RemoveSeachPath(string fullPath)
    {
        // Removing a path that was never added changes nothing.
        int index = searchPaths.IndexOf(fullPath);
        if (index >= 0)
        {
            searchPaths.RemoveAt(index);
            luaState.SetSearchPath(searchPaths);
        }
    }

    /// <summary>
    /// 加载lua脚本，可以是字符串
    /// </summary>
    public object[] DoString(string chunk)
    {
        return luaState.DoString(chunk, "chunk");
    }

    /// <summary>
    /// 加载lua脚本，路径要保证存在
    /// </summary>
    public void DoFile(string fileName)
    {
        luaState.DoFile(fileName);
    }

    /// <summary>
    /// 获取方法
    /// </summary>
    public ILuaFunction GetFunction(ILuaTable pTable, string FuncName)
    {
        // Unlike CallTableFunc, neither GetFunction overload disposes the function it returns.
        return pTable.Get<ILuaFunction>(FuncName);
    }

    public ILuaFunction GetFunction(string FuncName)
    {
        return luaState.GetGlobal().Get<ILuaFunction>(FuncName);
    }

    /// <summary>
    /// 调用类中的方法
    /// </summary>
    public object[] CallClassFunc(ILuaTable pTable, ILuaFunction func, params object[] args)
    {
        // 是类方法，需要把表String自身变量加入
        ArrayList arrayList = new ArrayList();
        // The table goes first, so CallClassFunc(t, f, 5) calls f(t, 5).
        arrayList.Add(pTable);
        arrayList.AddRange(args);

        return CallFunc(func, arrayList.ToArray());
    }

    /// <summary>
    /// 调用类中的方法
    /// </summary>
    public object[] CallClassFunc(ILuaTable pTable, string FuncName, params object[] args)
    {
        // 是类方法，需要把表String自身变量加入
        ArrayList arrayList = new ArrayList();
        arrayList.Add(pTable);
        arrayList.AddRange(args);

        // The table serves both for the lookup and as the first argument, so CallClassFunc(t,
        // "Name") calls t.Name(t).
        return CallTableFunc(pTable, FuncName, arrayList.ToArray());
    }

    /// <summary>
    /// 调用类中的方法
    /// </summary>
    public object[] CallClassFunc(string strClassName, string FuncName, params object[] args)
    {
        object[] data;
        ILuaTable ltClass = luaState.GetGlobal().Get<ILuaTable>(strClassName);
        // A missing class gives a null result, as a missing global function does.
        if (ltClass == null)
        {
            return null;
        }

        // 是类方法，需要把表String自身变量加入
        ArrayList arrayList = new ArrayList();
        arrayList.Add(ltClass);

        arrayList.AddRange(args);
        data = CallTableFunc(ltClass, FuncName, arrayList.ToArray());
        // The class table fetched here is disposed after the call, while the overloads that take a
        // table leave it with the caller.
        ltClass.Dispose();

        return data;
    }

    /// <summary>
    /// 调用类中的方法
    /// </summary>
    public object[] CallTableFunc(ILuaTable pTable, string FuncName, params object[] args)
    {
        object[] data;
        // A missing function gives null here, CallFunc then returns null, and only a function that
        // was actually fetched gets disposed.
        ILuaFunction func = pTable.Get<ILuaFunction>(FuncName);
        data = CallFunc(func, args);
        if (func != null)
        {
            func.Dispose();
        }
        return data;
    }

    public object[] CallFunc(ILuaFunction func, params object[] args)
    {
        object[] data = null;

        if (func != null)
        {
            try
            {
                // If the Lua call throws, only the message is logged and data stays null, so
                // callers never see the exception.
                data = func.Call(args);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
        else
        {
            return null;
        }

        return data;
    }


    /// <summary>
    /// 查找方法，并调用
    /// </summary>
    public object[] CallGlobleFunc(string FuncName, params object[] args)
    {
        ILuaFunction func = null;
        object[] objs = null;
        // Same lookup, call and dispose pattern as CallTableFunc, applied to the global table.
        func = luaState.GetGlobal().Get<ILuaFunction>(FuncName);
        objs = CallFunc(func, args);
        if (func != null)
        {
            func.Dispose();
        }

        return objs;
    }

    protected virtual void OpenLibs()
    {
    }

    protected void OpenCJson()
    {
    }

    #endregion
}
