using PureSingle;

/// <summary>
/// 服务器地址
/// </summary>
public class tagServerData
{
    public string ip;
    public int port;
}

/// <summary>
/// 全局数据: the chosen servers, the account id and the versions compared before a battle connects.
/// </summary>
public class GlobalData : PureSingleton<GlobalData>
{
    public tagServerData m_CommonServerData;
    public tagServerData m_BattleServerData;
    public int m_nGUID;
    public int m_nVersion;
    public int m_nServerVersion;
}
