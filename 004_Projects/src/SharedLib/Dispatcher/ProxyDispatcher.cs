using System;
using NetLib;
using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Sends operations to another dispatcher reached through the peer of a parent dispatcher: each operation travels over the
    /// parent's connection addressed to the destination id.
    /// </summary>
    public class ProxyDispatcher : IMessageDispatcher
    {
        #region Fields
        private readonly MessageDispatcherBase parent;
        private readonly int destinationId;
        #endregion

        #region Constructor
        public ProxyDispatcher(MessageDispatcherBase parent, int destId)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
            destinationId = destId;
        }
        #endregion

        #region Properties

        public IConnection Connection => parent.Connection;

        public bool IsValid => parent.IsValid;

        public string Hostname => parent.Hostname;

        #endregion

        #region Functions

        public ISyncOperation CreateSyncOperation(CommandType type, params object[] parameters)
        {
            return parent.CreateOperation(MessageKind.Start, destinationId, type, parameters);
        }

        #endregion
    }
}
