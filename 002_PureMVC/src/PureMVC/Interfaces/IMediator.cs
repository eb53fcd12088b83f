using System.Collections.Generic;

namespace PureMVC.Interfaces
{
    /// <summary>
    /// Stands between a view component and the rest of the program; it hears the notifications it lists.
    /// </summary>
    public interface IMediator
    {
        string MediatorName { get; }

        IList<string> ListNotificationInterests();

        void HandleNotification(INotification notification);

        void OnRegister();

        void OnRemove();
    }
}
