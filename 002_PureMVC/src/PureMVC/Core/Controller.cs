/*
 * Maps notification names to command types and runs a fresh command for each notification, using
 * the View singleton as the dispatcher. RegisterCommand subscribes this controller's
 * ExecuteCommand to a name in View only when the name is new, with this controller as the context.
 * ExecuteCommand is therefore called by View.NotifyObservers, and RemoveCommand drops the mapping
 * and that observer together.
 */
using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;

namespace PureMVC.Core
{
    /// <summary>
    /// Maps notification names to command types and runs a new command for each notification.
    /// </summary>
    public class Controller
    {
        protected static Controller m_instance;
        protected static readonly object m_staticSyncRoot = new object();
        protected readonly object m_syncRoot = new object();
        /// <summary>
        /// Holds at most one command type per name; the observer in View exists exactly while a
        /// name is in this map.
        /// </summary>
        protected IDictionary<string, Type> m_commandMap = new Dictionary<string, Type>();
        protected View m_view;

        public Controller()
        {
            // Creating the controller also creates the View singleton if it does not exist yet.
            m_view = View.Instance;
        }

        public static Controller Instance
        {
            get
            {
                lock (m_staticSyncRoot)
                {
                    if (m_instance == null)
                    {
                        m_instance = new Controller();
                    }
                }
                return m_instance;
            }
        }

        public virtual void ExecuteCommand(INotification notification)
        {
            Type commandType;
            lock (m_syncRoot)
            {
                // An unmapped name just returns. The lock covers only the lookup, so the command
                // runs unlocked and may register or remove commands itself.
                if (!m_commandMap.TryGetValue(notification.Name, out commandType))
                {
                    return;
                }
            }
            // The type needs a public parameterless constructor and must implement ICommand, or
            // Activator or the cast throws.
            ICommand command = (ICommand)Activator.CreateInstance(commandType);
            command.Execute(notification);
        }

        public virtual void RegisterCommand(string notificationName, Type commandType)
        {
            lock (m_syncRoot)
            {
                // Only the first registration of a name adds an observer, so registering again
                // swaps the type without making the command run twice.
                if (!m_commandMap.ContainsKey(notificationName))
                {
                    m_view.RegisterObserver(notificationName, new Observer(ExecuteCommand, this));
                }
                m_commandMap[notificationName] = commandType;
            }
        }

        public virtual void RemoveCommand(string notificationName)
        {
            lock (m_syncRoot)
            {
                if (m_commandMap.Remove(notificationName))
                {
                    // Removes the single View observer whose context is this controller for that
                    // name.
                    m_view.RemoveObserver(notificationName, this);
                }
            }
        }
    }
}
