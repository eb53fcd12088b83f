/*
 * Keeps proxies in a name-keyed dictionary behind a lazily created singleton. Registering calls
 * the proxy's OnRegister, and removing calls OnRemove on the proxy taken out. Both hooks run after
 * the lock is released, so they may call back into the model.
 */
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Core
{
    /// <summary>
    /// Holds the proxies by name.
    /// </summary>
    public class Model
    {
        protected static Model m_instance;
        protected static readonly object m_staticSyncRoot = new object();
        protected readonly object m_syncRoot = new object();
        protected IDictionary<string, IProxy> m_proxyMap = new Dictionary<string, IProxy>();

        public static Model Instance
        {
            get
            {
                lock (m_staticSyncRoot)
                {
                    if (m_instance == null)
                    {
                        m_instance = new Model();
                    }
                }
                return m_instance;
            }
        }

        public virtual void RegisterProxy(IProxy proxy)
        {
            lock (m_syncRoot)
            {
                // The same name overwrites the earlier proxy, and the replaced proxy gets no
                // OnRemove call.
                m_proxyMap[proxy.ProxyName] = proxy;
            }
            proxy.OnRegister();
        }

        public virtual IProxy RetrieveProxy(string proxyName)
        {
            lock (m_syncRoot)
            {
                IProxy proxy;
                // An unknown name gives null rather than throwing.
                return m_proxyMap.TryGetValue(proxyName, out proxy) ? proxy : null;
            }
        }

        public virtual IProxy RemoveProxy(string proxyName)
        {
            IProxy proxy;
            lock (m_syncRoot)
            {
                if (!m_proxyMap.TryGetValue(proxyName, out proxy))
                {
                    return null;
                }
                m_proxyMap.Remove(proxyName);
            }
            // OnRemove runs only when a proxy was actually removed; a missing name returns null
            // with no hook.
            proxy.OnRemove();
            return proxy;
        }
    }
}
