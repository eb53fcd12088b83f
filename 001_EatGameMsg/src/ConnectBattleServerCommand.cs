using PureMVC.Interfaces;
using PureMVC.Patterns;

/// <summary>
/// 连接战斗服务器: connects the battle MsgHandler to the chosen server and starts a fresh battle.
/// </summary>
public class ConnectBattleServerCommand : SimpleCommand
{
    public override void Execute(INotification notification)
    {
        LuaGameMain.instance.StartCoroutine(LuaGameMain.instance.RestartBattle());
    }
}
