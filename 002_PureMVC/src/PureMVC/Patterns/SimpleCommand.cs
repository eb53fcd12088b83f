using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// A command made anew for each notification it is registered for.
    /// </summary>
    public class SimpleCommand : ICommand
    {
        public virtual void Execute(INotification notification)
        {
        }
    }
}
