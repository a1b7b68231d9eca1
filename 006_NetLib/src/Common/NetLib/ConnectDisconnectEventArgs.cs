using System;

namespace NetLib
{
    /// <summary>
    /// Arguments of the events raised when a connection is established or closed.
    /// </summary>
    public class ConnectDisconnectEventArgs : EventArgs
    {
    }
}
