/*
 * Keeps mediators by name and, for each notification name, a list of observers that
 * NotifyObservers calls in registration order. Registering a mediator subscribes its
 * HandleNotification to every name it lists, with the mediator as context, and then calls
 * OnRegister. Removing it unsubscribes by that same context and calls OnRemove. The Controller's
 * command observers share these lists. Each method locks a per-instance root only around the maps,
 * so callbacks and hooks run unlocked.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    /// <summary>
    /// Holds the mediators and the observers of each notification name.
    /// </summary>
    public class View
    {
        protected static View m_instance;
        protected static readonly object m_staticSyncRoot = new object();
        protected readonly object m_syncRoot = new object();
        protected IDictionary<string, IMediator> m_mediatorMap = new Dictionary<string, IMediator>();
        /// <summary>
        /// A name's list is created with its first observer and deleted when RemoveObserver empties
        /// it, so a key present here always has at least one observer.
        /// </summary>
        protected IDictionary<string, IList<IObserver>> m_observerMap = new Dictionary<string, IList<IObserver>>();

        public static View Instance
        {
            get
            {
                lock (m_staticSyncRoot)
                {
                    if (m_instance == null)
                    {
                        m_instance = new View();
                    }
                }
                return m_instance;
            }
        }

        public virtual void RegisterObserver(string notificationName, IObserver observer)
        {
            lock (m_syncRoot)
            {
                IList<IObserver> observers;
                if (!m_observerMap.TryGetValue(notificationName, out observers))
                {
                    observers = new List<IObserver>();
                    m_observerMap[notificationName] = observers;
                }
                observers.Add(observer);
            }
        }

        public virtual void NotifyObservers(INotification notification)
        {
            // A copy is notified, so an observer may register or remove observers meanwhile.
            List<IObserver> observers = null;
            lock (m_syncRoot)
            {
                IList<IObserver> list;
                if (m_observerMap.TryGetValue(notification.Name, out list))
                {
                    // The snapshot also means an observer removed during the loop still receives
                    // this notification, and one added during it does not.
                    observers = new List<IObserver>(list);
                }
            }
            if (observers != null)
            {
                foreach (IObserver observer in observers)
                {
                    observer.NotifyObserver(notification);
                }
            }
        }

        public virtual void RemoveObserver(string notificationName, object notifyContext)
        {
            lock (m_syncRoot)
            {
                IList<IObserver> observers;
                if (!m_observerMap.TryGetValue(notificationName, out observers))
                {
                    return;
                }
                // Only the first observer whose context matches is removed. A context registered
                // twice for the same name keeps its second entry.
                for (int i = 0; i < observers.Count; i++)
                {
                    if (observers[i].CompareNotifyContext(notifyContext))
                    {
                        observers.RemoveAt(i);
                        break;
                    }
                }
                if (observers.Count == 0)
                {
                    m_observerMap.Remove(notificationName);
                }
            }
        }

        public virtual void RegisterMediator(IMediator mediator)
        {
            lock (m_syncRoot)
            {
                // A name already taken is ignored silently: the new mediator gets no observers and
                // no OnRegister, and the existing one stays.
                if (m_mediatorMap.ContainsKey(mediator.MediatorName))
                {
                    return;
                }
                m_mediatorMap[mediator.MediatorName] = mediator;
            }
            // Each listed name gets its own Observer with the mediator as context, which
            // RemoveMediator later matches by reference.
            foreach (string name in mediator.ListNotificationInterests())
            {
                RegisterObserver(name, new Observer(mediator.HandleNotification, mediator));
            }
            mediator.OnRegister();
        }

        public virtual IMediator RetrieveMediator(string mediatorName)
        {
            lock (m_syncRoot)
            {
                IMediator mediator;
                return m_mediatorMap.TryGetValue(mediatorName, out mediator) ? mediator : null;
            }
        }

        public virtual IMediator RemoveMediator(string mediatorName)
        {
            IMediator mediator;
            lock (m_syncRoot)
            {
                if (!m_mediatorMap.TryGetValue(mediatorName, out mediator))
                {
                    return null;
                }
                m_mediatorMap.Remove(mediatorName);
            }
            // ListNotificationInterests is called again here, and only the names it returns now
            // are unsubscribed.
            foreach (string name in mediator.ListNotificationInterests())
            {
                RemoveObserver(name, mediator);
            }
            mediator.OnRemove();
            return mediator;
        }
    }
}
