using SharedLib.Commands;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Base class of the parsers that create the handlers of received commands.
    /// </summary>
    public abstract class CommandParserBase
    {
        /// <summary>
        /// Sets <see cref="IDispatcherCommand.Operation"/> to the handler of the command.
        /// </summary>
        /// <returns>True when this parser handles the command.</returns>
        public abstract bool TryParse(IDispatcherCommand cmd);
    }
}
