using System.Windows.Input;

namespace SkinInterfaces
{
    /// <summary>
    /// Command whose can-execute state can be refreshed on request.
    /// </summary>
    public interface IExecutionChangedAwareCommand : ICommand
    {
        /// <summary>
        /// Raises <see cref="ICommand.CanExecuteChanged"/> so that the command sources query the state again.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
