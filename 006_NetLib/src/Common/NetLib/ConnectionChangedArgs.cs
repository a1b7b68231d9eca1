using System;

namespace NetLib
{
    /// <summary>
    /// Arguments of the event raised when a network replaces one of its connections.
    /// </summary>
    public class ConnectionChangedArgs : EventArgs
    {
        public ConnectionChangedArgs(IConnection oldConnection, IConnection newConnection)
        {
            OldConnection = oldConnection;
            NewConnection = newConnection;
        }

        /// <summary>
        /// Gets the replaced connection, null if there was none.
        /// </summary>
        public IConnection OldConnection { get; }

        /// <summary>
        /// Gets the new connection.
        /// </summary>
        public IConnection NewConnection { get; }
    }
}
