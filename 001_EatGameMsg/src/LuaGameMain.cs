using PureSingle;
using System.Collections;
using UnityEngine;

/// <summary>
/// EatMain场景的根: starts the facade, the Lua engine, the configs and the UI root, pings the chosen
/// server and runs the battle's MsgHandler and the Lua engine every frame.
/// </summary>
public class LuaGameMain : MySingleton<LuaGameMain>
{
    public GameObject m_UIRoot;
    public MsgHandler m_BattleMsgHandler = new MsgHandler();
    public LuaEngine m_LuaEngine;

    protected override void Awake()
    {
        base.Awake();
        if (m_UIRoot == null)
        {
            m_UIRoot = transform.Find("UIRoot/Canvas").gameObject;
        }

        AppFacade.Init();
        AppFacade.instance.StartUp();
        m_LuaEngine = AppFacade.instance.m_LuaEngine;
        StartLuaEngine();

        ConfigMgr.instance.Init();
        UIMgr.instance.Init(m_UIRoot);
    }

    /// <summary>
    /// Lua虚拟机
    /// </summary>
    void StartLuaEngine()
    {
        m_LuaEngine.Init(new XLuaEnv());
    }

    void Start()
    {
        // The server picked on GameStart is pinged; the fastest answer starts the battle.
        gameObject.AddComponent<BattleIPSelector>().ServerList = new tagServerData[] { PureSingleton<GlobalData>.instance.m_CommonServerData };
    }

    void Update()
    {
        m_BattleMsgHandler.Update();
        m_LuaEngine.Update();
    }

    void OnDestroy()
    {
        m_BattleMsgHandler.OnDestroy();
    }

    /// <summary>
    /// 重新开始战斗: the old battle is gone before the new one registers its messages.
    /// </summary>
    public IEnumerator RestartBattle()
    {
        if (BattleMain.instance != null)
        {
            Destroy(BattleMain.instance.gameObject);
            yield return null;
        }

        tagServerData server = PureSingleton<GlobalData>.instance.m_BattleServerData;
        string err = m_BattleMsgHandler.ConnectServer(server.ip, server.port);
        if (err != null)
        {
            Debug.LogError(err);
        }
        new GameObject("BattleMain").AddComponent<BattleMain>();
    }
}
