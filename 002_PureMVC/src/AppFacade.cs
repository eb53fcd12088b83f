/*
 * A PureMVC facade singleton that connects Lua tables to the MVC core. Lua proxies go into the
 * model inside a LuaProxy, and Lua mediators are built and registered once their UI asset has
 * loaded. Lua command callbacks are kept in a map keyed by notification name, while the controller
 * maps that same name to LuaCommand, which reads the callback back through GetNotifyLuaMap. Init
 * calls Init on MyView, MyModel and MyController, drops the current facade and gives a newly built
 * one a fresh LuaEngine. Mediator lookup and removal get the mediator name by calling the Lua
 * table's Name method through that engine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

public class AppFacade : PureMVC.Patterns.Facade
{
    /// <summary>
    /// Each entry must exist for as long as the controller maps its name to LuaCommand, or
    /// LuaCommand only logs an error.
    /// </summary>
    private Dictionary<string, Action<PureMVC.Interfaces.INotification>> luaCommandMap = new Dictionary<string, Action<PureMVC.Interfaces.INotification>>();

    protected static AppFacade m_instance;
    public LuaEngine m_LuaEngine = null;

    public static void Init()
    {
        MyView.Init();
        MyModel.Init();
        MyController.Init();
        // Clearing the instance makes the Instance access below construct a new AppFacade, so the
        // new LuaEngine belongs to that new facade.
        m_instance = null;
        Instance.m_LuaEngine = new LuaEngine();
    }

    public static AppFacade instance
    {
        get
        {
            return Instance;
        }
    }

    public static AppFacade Instance
    {
        get
        {
            // Double-checked locking: the outer test skips the lock once an instance exists, and
            // the inner test stops two threads that both saw null from each building a facade.
            if (m_instance == null)
            {
                lock (m_staticSyncRoot)
                {
                    if (m_instance == null)
                    {
                        m_instance = new AppFacade();
                    }
                }
            }
            return m_instance;
        }
    }

    protected override void InitializeController()
    {
        base.InitializeController();
    }

    public void RegisterProxy(ILuaTable pTable, string strProxyName)
    {
        LuaProxy lp = new LuaProxy();
        lp.Init(pTable, strProxyName);
        m_model.RegisterProxy(lp);
    }

    /// <summary>
    /// Returns null both for an unknown name and for a proxy that is not a LuaProxy.
    /// </summary>
    public ILuaTable GetProxy(string proxyName)
    {
        PureMVC.Interfaces.IProxy proxy = m_model.RetrieveProxy(proxyName);
        if (proxy is LuaProxy)
        {
            return ((LuaProxy)proxy).GetLuaTable();
        }

        return null;
    }

    /// <summary>
    /// The mediator is created and registered only inside pHandler, so it exists only once the
    /// loader has invoked that handler and not merely because this method returned.
    /// </summary>
    public virtual void RegisterMediator(object pTableObj)
    {
        string strFileName = null;
        UIAssetMgr.LoadHandler pHandler = null;
        ILuaTable pTable = (ILuaTable)pTableObj;

        pHandler = delegate (UnityEngine.Object loadedObj)
        {
            LuaMediator pMediator = new LuaMediator();
            pMediator.Init(pTable, (GameObject)loadedObj);
            RegisterMediatorInternal(pMediator);
        };

        try
        {
            // The Lua UIResPath function is called without a self argument, and its first return
            // value is the asset path. A missing function gives a null result, so the indexing
            // throws; the exception is logged and thrown again.
            object[] arrResult = Instance.m_LuaEngine.CallTableFunc(pTable, "UIResPath", new object[] { });
            strFileName = (string)arrResult[0];
            UIAssetMgr.UIAssetMgr_Instance.UI_LoadObjectInstance(strFileName, pHandler);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            throw e;
        }
    }

    public virtual PureMVC.Interfaces.IMediator RemoveMediator(object pTableObj)
    {
        ILuaTable pTable = (ILuaTable)pTableObj;
        // This CallClassFunc overload passes the table itself as the first argument, so Name runs
        // as a method, and its first return value is the mediator name.
        object[] arrResult = Instance.m_LuaEngine.CallClassFunc(pTable, "Name", new object[] { });
        return base.RemoveMediator((string)arrResult[0]);
    }

    public virtual PureMVC.Interfaces.IMediator RetrieveMediator(object pTableObj)
    {
        ILuaTable pTable = (ILuaTable)pTableObj;
        object[] arrResult = Instance.m_LuaEngine.CallClassFunc(pTable, "Name", new object[] { });
        return base.RetrieveMediator((string)arrResult[0]);
    }

    private static LuaCommand s_luaCommand = new LuaCommand();

    /// <summary>
    /// 注册Lua命令
    /// </summary>
    public void RegisterLuaCommand(string notificationName, Action<PureMVC.Interfaces.INotification> pFunc)
    {
        // Registering a name that is already present is ignored, so the first callback stays and
        // the command is not registered twice.
        if (!luaCommandMap.ContainsKey(notificationName))
        {
            this.luaCommandMap[notificationName] = pFunc;
            RegisterCommand(notificationName, typeof(LuaCommand));
        }
    }

    /// <summary>
    /// 删除Lua命令
    /// </summary>
    public void RemoveLuaCommand(string notificationName)
    {
        // Both the callback and the controller mapping are removed, so this notification no longer
        // runs a LuaCommand.
        this.luaCommandMap.Remove(notificationName);
        m_controller.RemoveCommand(notificationName);
    }

    /// <summary>
    /// 获取Lua命令回调
    /// </summary>
    public Action<PureMVC.Interfaces.INotification> GetNotifyLuaMap(string notificationName)
    {
        if (this.luaCommandMap.ContainsKey(notificationName))
        {
            return this.luaCommandMap[notificationName];
        }

        return null;
    }

    public void StartUp()
    {
        RegisterCommand("CMD_Connect_BattleServer", typeof(ConnectBattleServerCommand));
    }

    private void RegisterMediatorInternal(PureMVC.Interfaces.IMediator mediator)
    {
        // Gives the load handler a direct route to the base registration of an already built
        // IMediator.
        base.RegisterMediator(mediator);
    }
}
