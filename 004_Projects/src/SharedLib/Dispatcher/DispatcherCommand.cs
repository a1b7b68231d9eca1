using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// A command received by a <see cref="MessageDispatcherBase"/>.
    /// </summary>
    internal sealed class DispatcherCommand : IDispatcherCommand
    {
        public DispatcherCommand(MessageDispatcherBase owner, int id, CommandType type, object[] parameters)
        {
            Owner = owner;
            Id = id;
            Type = type;
            ParamsArray = parameters;
        }

        /// <summary>
        /// Gets the dispatcher the command was received on.
        /// </summary>
        public MessageDispatcherBase Owner { get; }

        /// <summary>
        /// Gets the id the caller gave the operation.
        /// </summary>
        public int Id { get; }

        public CommandType Type { get; }

        public object[] ParamsArray { get; }

        public IOperationBase Operation { get; set; }

        public IMessageDispatcher Dispatcher => Owner;

        public int DestinationId { get; set; }
    }
}
