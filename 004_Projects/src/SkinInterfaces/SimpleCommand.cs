using System;
using System.Threading;
using System.Windows.Threading;

namespace SkinInterfaces
{
    /// <summary>
    /// Command that delegates its execution and its can-execute state to the given handlers.
    /// </summary>
    /// <typeparam name="TCanExecuteParameter">Type of the parameter passed to the can-execute handler.</typeparam>
    /// <typeparam name="TExecuteParameter">Type of the parameter passed to the execute handler.</typeparam>
    public class SimpleCommand<TCanExecuteParameter, TExecuteParameter> : IExecutionChangedAwareCommand
    {
        #region Fields

        private readonly Func<TCanExecuteParameter, bool> canExecute;
        private readonly Action<TExecuteParameter> execute;

        /// <summary>
        /// Dispatcher of the thread that created the command, null when that thread has none.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.FromThread(Thread.CurrentThread);

        #endregion

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">Executes the command.</param>
        public SimpleCommand(Action<TExecuteParameter> execute) : this(null, execute)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="canExecute">Returns whether the command can execute; null means it always can.</param>
        /// <param name="execute">Executes the command; null means it does nothing.</param>
        public SimpleCommand(Func<TCanExecuteParameter, bool> canExecute, Action<TExecuteParameter> execute)
        {
            this.canExecute = canExecute;
            this.execute = execute;
        }

        #region Events

        /// <summary>
        /// Occurs when the can-execute state may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the execute handler.
        /// </summary>
        protected Action<TExecuteParameter> ExecuteHandler => execute;

        #endregion

        #region Functions

        /// <summary>
        /// Returns whether the command can execute with the parameter.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(Convert<TCanExecuteParameter>(parameter));
        }

        /// <summary>
        /// Executes the command with the parameter.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            execute?.Invoke(Convert<TExecuteParameter>(parameter));
        }

        /// <summary>
        /// Raises <see cref="CanExecuteChanged"/> on the thread that created the command.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (dispatcher == null || dispatcher.CheckAccess())
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            else
                dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
        }

        private static T Convert<T>(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }

        #endregion
    }
}
