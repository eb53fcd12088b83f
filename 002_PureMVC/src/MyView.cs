/*
 * Installs MyView as the shared PureMVC view and extends notification dispatch to log an error for
 * any notification name with no registered observers.
 */
using UnityEngine;
using PureMVC.Interfaces;
using System.Runtime.CompilerServices;

public class MyView : PureMVC.Core.View
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static new void Init()
    {
        m_instance = new MyView();
    }

    //通知观察者
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void NotifyObservers(INotification notification)
    {
        base.NotifyObservers(notification);

        // The check runs after normal dispatch, under the same lock that guards the observer map.
        lock (m_syncRoot)
        {
            if (m_observerMap.ContainsKey(notification.Name))
            {

            }
            else
            {
                string strErrString = string.Format("Can't Find Observers, notification: {0}", notification.Name);
                UnityEngine.Debug.LogError(strErrString);
            }
        }
    }

}
