using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// Named holder of one data object, with empty OnRegister / OnRemove hooks that Model calls.
    /// The name is fixed at construction; Data can be replaced at any time without notifying
    /// anyone.
    /// </summary>
    public class Proxy : IProxy
    {
        protected string m_proxyName;
        protected object m_data;

        public Proxy(string proxyName = null, object data = null)
        {
            m_proxyName = proxyName;
            m_data = data;
        }

        public string ProxyName
        {
            get { return m_proxyName; }
        }

        public object Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
