using System;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Arguments of a change of the connection state of a dispatcher.
    /// </summary>
    public class DispatcherStateEventArgs : EventArgs
    {
        public DispatcherStateEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        /// <summary>
        /// Gets a value that indicates whether the dispatcher is connected.
        /// </summary>
        public bool IsConnected { get; }
    }
}
