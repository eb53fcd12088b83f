/*
 * Gives one entry point that forwards commands, proxies, mediators and notifications to the
 * Controller, Model and View. The protected constructor fills the three fields through virtual
 * Initialize methods, in model, controller, view order. Unless a subclass overrides those methods,
 * the fields hold the shared singletons, so every Facade works on the same maps.
 */
using System;
using PureMVC.Core;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// One entry point to the model, the view and the controller.
    /// </summary>
    public class Facade
    {
        protected static readonly object m_staticSyncRoot = new object();

        protected Controller m_controller;
        protected Model m_model;
        protected View m_view;

        /// <summary>
        /// These virtual calls run a subclass's overrides before that subclass's own constructor
        /// body has run.
        /// </summary>
        protected Facade()
        {
            InitializeModel();
            InitializeController();
            InitializeView();
        }

        protected virtual void InitializeModel()
        {
            m_model = Model.Instance;
        }

        protected virtual void InitializeController()
        {
            m_controller = Controller.Instance;
        }

        protected virtual void InitializeView()
        {
            m_view = View.Instance;
        }

        public void RegisterCommand(string notificationName, Type commandType)
        {
            m_controller.RegisterCommand(notificationName, commandType);
        }

        public IProxy RemoveProxy(string proxyName)
        {
            return m_model.RemoveProxy(proxyName);
        }

        public void RegisterMediator(IMediator mediator)
        {
            m_view.RegisterMediator(mediator);
        }

        public IMediator RetrieveMediator(string mediatorName)
        {
            return m_view.RetrieveMediator(mediatorName);
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            return m_view.RemoveMediator(mediatorName);
        }

        public void SendNotification(string notificationName, object body = null, string type = null)
        {
            // Wraps the arguments in a new Notification. Every observer of the name, including the
            // Controller's command runner, is called synchronously before this returns.
            m_view.NotifyObservers(new Notification(notificationName, body, type));
        }
    }
}
