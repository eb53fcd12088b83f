/*
 * Declares a command contract whose Execute receives the notification that triggered it.
 */
namespace PureMVC.Interfaces
{
    public interface ICommand
    {
        void Execute(INotification notification);
    }
}
