/*
 * Runs the Lua callback that AppFacade stored under the notification's name. If no callback is
 * stored, it logs an error and does nothing.
 */
using System;
using LuaInterface;
using UnityEngine;

public class LuaCommand : PureMVC.Patterns.SimpleCommand
{
    public override void Execute(PureMVC.Interfaces.INotification notification)
    {
        Action<PureMVC.Interfaces.INotification> lc = AppFacade.Instance.GetNotifyLuaMap(notification.Name);
        if (lc == null)
        {
            Debug.LogError(string.Format("Can't Find LuaCommand, Func: {0},notification : {1}", lc, notification.Name));
            return;
        }

        lc(notification);
    }
}
