using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// Base mediator with no notification interests and empty hooks; a subclass overrides
    /// ListNotificationInterests and HandleNotification to hear anything. The name is fixed at
    /// construction. A null name makes View's dictionary lookup throw when the mediator is
    /// registered.
    /// </summary>
    public class Mediator : IMediator
    {
        protected string m_mediatorName;

        public Mediator(string mediatorName = null)
        {
            m_mediatorName = mediatorName;
        }

        public string MediatorName
        {
            get { return m_mediatorName; }
        }

        public virtual IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public virtual void HandleNotification(INotification notification)
        {
        }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }
}
