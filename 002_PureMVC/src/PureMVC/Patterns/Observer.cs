using System;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    public class Observer : IObserver
    {
        public Observer(Action<INotification> notifyMethod, object notifyContext)
        {
            NotifyMethod = notifyMethod;
            NotifyContext = notifyContext;
        }

        public Action<INotification> NotifyMethod { get; private set; }

        public object NotifyContext { get; private set; }

        public void NotifyObserver(INotification notification)
        {
            NotifyMethod(notification);
        }

        public bool CompareNotifyContext(object obj)
        {
            return NotifyContext == obj;
        }
    }
}
