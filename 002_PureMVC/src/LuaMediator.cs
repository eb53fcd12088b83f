/*
 * Bridges a PureMVC mediator to a Lua class table. Init builds a Lua instance with the table's new
 * function and takes the mediator name from its Name function. It then hands the UI object to
 * UIMgr, which parents it and runs the instance's Start. Notification interests and handling go to
 * Lua, and OnRemove lets Lua clean up before the window is destroyed and the table disposed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PureMVC.Interfaces;
using System.Runtime.CompilerServices;

public class LuaMediator: PureMVC.Patterns.Mediator
{
    /// <summary>
    /// Lua instance built in Init; every other method reads it, so Init must run first.
    /// </summary>
    private ILuaTable m_pLuaTable;

    //初始化方法
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Init(ILuaTable pTable, GameObject pUIObj)
    {
        m_pLuaTable = (ILuaTable)AppFacade.Instance.m_LuaEngine.CallClassFunc(pTable, "new")[0];

        m_mediatorName = (string)AppFacade.Instance.m_LuaEngine.CallClassFunc(m_pLuaTable, "Name")[0];

        UIMgr.instance.Add(pUIObj, m_pLuaTable);
    }

    //返回需要监听的一组通知名称
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IList<string> ListNotificationInterests()
    {
        object[] arrObject = AppFacade.Instance.m_LuaEngine.CallClassFunc(m_pLuaTable, "ListNotificationInterests");
        IList<string> notiList = new List<string>();
        // A null or empty result from Lua gives an empty list, so the mediator listens to nothing.
        if (arrObject != null && arrObject.Length > 0)
        {
            foreach (object objNoti in arrObject)
                notiList.Add(objNoti.ToString());
        }

        return notiList;
    }

    //处理通知
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void HandleNotification(INotification notification)
    {
        AppFacade.Instance.m_LuaEngine.CallClassFunc(m_pLuaTable, "HandleNotification", notification);
    }

    //移除时通知
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void OnRemove()
    {
        ILuaFunction pLuaFunction = AppFacade.Instance.m_LuaEngine.GetFunction(m_pLuaTable, "OnRemove");
        // OnRemove is optional on the Lua side; the lookup skips the call when Lua defines none.
        if (pLuaFunction != null)
        {
            AppFacade.Instance.m_LuaEngine.CallClassFunc(m_pLuaTable, pLuaFunction);
        }

        //移除窗口
        UIMgr.instance.Remove(m_pLuaTable);
        //引用一定要释放
        m_pLuaTable.Dispose();
    }
}
