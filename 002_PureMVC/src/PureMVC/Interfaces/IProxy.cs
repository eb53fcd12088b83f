namespace PureMVC.Interfaces
{
    /// <summary>
    /// Holds a data object under a fixed name; register and remove callbacks bracket its lifetime.
    /// </summary>
    public interface IProxy
    {
        /// <summary>
        ///     Get the Proxy name
        /// </summary>
        string ProxyName { get; }

        /// <summary>
        ///     Set the data object
        /// </summary>
        object Data { get; set; }

        /// <summary>
        ///     Called by the View when the Proxy is registered
        /// </summary>
        void OnRegister();

        /// <summary>
        ///     Called by the View when the Proxy is removed
        /// </summary>
        void OnRemove();
    }
}
