using System;
using System.Net;

namespace NetLib
{
    /// <summary>
    /// Arguments of the event raised when a connection to an end point is established.
    /// </summary>
    public class ConnectDisconnectEndpointEventArgs : ConnectDisconnectEventArgs
    {
        public ConnectDisconnectEndpointEventArgs(EndPoint endpoint)
        {
            Endpoint = endpoint;
        }

        /// <summary>
        /// Gets the remote end point.
        /// </summary>
        public EndPoint Endpoint { get; }
    }
}
