/*
 * Wraps a given Lua table as a PureMVC proxy: Init stores the table and proxy name, GetLuaTable
 * hands the table to callers, and OnRemove disposes it when the proxy is unregistered.
 */
using UnityEngine;
using PureMVC.Interfaces;
using System.Runtime.CompilerServices;

public class LuaProxy : PureMVC.Patterns.Proxy
{
    private ILuaTable m_pLuaTable = null;

    //初始
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(ILuaTable pTable, string strName)
    {
        m_pLuaTable = pTable;
        m_proxyName = strName;
    }

    //得到脚本文件
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ILuaTable GetLuaTable()
    {
        return m_pLuaTable;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnRemove()
    {
        m_pLuaTable.Dispose();
    }
}
