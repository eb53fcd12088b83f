using System;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// Pairs a callback with the object that owns it. CompareNotifyContext compares the two object
    /// references, so View removes an observer only when handed the very instance used at
    /// registration.
    /// </summary>
    public class Observer : IObserver
    {
        private readonly Action<INotification> m_notifyMethod;
        private readonly object m_notifyContext;

        public Observer(Action<INotification> notifyMethod, object notifyContext)
        {
            m_notifyMethod = notifyMethod;
            m_notifyContext = notifyContext;
        }

        public void NotifyObserver(INotification notification)
        {
            m_notifyMethod(notification);
        }

        public bool CompareNotifyContext(object obj)
        {
            return m_notifyContext == obj;
        }
    }
}
