using NetLib;
using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Sends operations to a peer.
    /// </summary>
    public interface IMessageDispatcher
    {
        /// <summary>
        /// Gets the connection to the peer.
        /// </summary>
        IConnection Connection { get; }

        /// <summary>
        /// Gets a value that indicates whether the dispatcher can send operations.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets the address of the peer.
        /// </summary>
        string Hostname { get; }

        /// <summary>
        /// Creates an operation of the type with its parameters; the first parameter is usually the operation type.
        /// </summary>
        ISyncOperation CreateSyncOperation(CommandType type, params object[] parameters);
    }
}
