namespace PureMVC.Interfaces
{
    /// <summary>
    /// A method to call, and the object it belongs to, for one notification name.
    /// </summary>
    public interface IObserver
    {
        void NotifyObserver(INotification notification);

        bool CompareNotifyContext(object obj);
    }
}
