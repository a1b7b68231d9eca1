using SharedLib.Dispatcher;

namespace SharedLib.Commands
{
    /// <summary>
    /// An operation request received through a message dispatcher.
    /// </summary>
    public interface IDispatcherCommand
    {
        /// <summary>
        /// Gets the group of the requested operation.
        /// </summary>
        CommandType Type { get; }

        /// <summary>
        /// Gets the request parameters; the first one is usually the operation type.
        /// </summary>
        object[] ParamsArray { get; }

        /// <summary>
        /// Gets or sets the handler a parser created for this command.
        /// </summary>
        IOperationBase Operation { get; set; }

        /// <summary>
        /// Gets the dispatcher the command was received on.
        /// </summary>
        IMessageDispatcher Dispatcher { get; }

        /// <summary>
        /// Gets the id of the dispatcher the command is addressed to through the receiver; 0 for the receiver itself.
        /// </summary>
        int DestinationId { get; }
    }
}
