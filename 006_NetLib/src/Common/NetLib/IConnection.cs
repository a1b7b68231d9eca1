using System;
using System.Threading;
using System.Threading.Tasks;

namespace NetLib
{
    /// <summary>
    /// A connection that exchanges messages with a peer.
    /// </summary>
    public interface IConnection
    {
        /// <summary>
        /// Occurs when the connection is established.
        /// </summary>
        event EventHandler<ConnectDisconnectEventArgs> EndpointConnected;

        /// <summary>
        /// Occurs when the connection is closed.
        /// </summary>
        event EventHandler<ConnectDisconnectEventArgs> EndpointDisconnected;

        /// <summary>
        /// Occurs when data has been received.
        /// </summary>
        event EventHandler<SentReceivedEventArgs> Received;

        /// <summary>
        /// Gets a value that indicates whether the connection is established.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Connects to the peer at the address.
        /// </summary>
        void Connect(Uri uri);

        /// <summary>
        /// Closes the connection and releases its resources.
        /// </summary>
        void Close();

        /// <summary>
        /// Starts receiving in the background.
        /// </summary>
        void Receive();

        /// <summary>
        /// Ends the connection gracefully.
        /// </summary>
        void ShutDown();

        /// <summary>
        /// Sends a message and returns its size.
        /// </summary>
        int Send(byte[] buffer, int offset, int size);

        /// <summary>
        /// Sends a message asynchronously and returns its size.
        /// </summary>
        Task<int> SendAsync(byte[] buffer, int offset, int size, CancellationToken cancellationToken);
    }
}
