using System.Net.Sockets;

namespace NetLib
{
    /// <summary>
    /// A connection over a <see cref="System.Net.Sockets.Socket"/>.
    /// </summary>
    public interface ISocketConnection : IConnection
    {
        /// <summary>
        /// Gets the socket of the connection.
        /// </summary>
        Socket Socket { get; }
    }
}
