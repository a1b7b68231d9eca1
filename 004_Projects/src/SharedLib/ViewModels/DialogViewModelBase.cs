using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SharedLib.Views;
using SkinInterfaces;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of a modal dialog that closes with a result through its accept and cancel commands.
    /// </summary>
    /// <typeparam name="TView">Type of the dialog view.</typeparam>
    public abstract class DialogViewModelBase<TView> : ValidateViewModelBase<TView> where TView : IClosableView
    {
        #region Fields

        private IExecutionChangedAwareCommand acceptCommand;
        private IExecutionChangedAwareCommand cancelCommand;
        private string title;

        #endregion

        protected DialogViewModelBase(TView view) : base(view)
        {
            if (view is FrameworkElement element)
                element.Loaded += OnViewLoaded;
        }

        #region Properties

        /// <summary>
        /// Gets the dialog view.
        /// </summary>
        public TView Dialog => ViewCore;

        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        [IgnorePropertyModification]
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AcceptCommand
        {
            get => acceptCommand ?? (acceptCommand = new SimpleCommand<object, object>(OnCanAcceptCommand, OnAcceptCommand));
            set => SetProperty(ref acceptCommand, value);
        }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand CancelCommand
        {
            get => cancelCommand ?? (cancelCommand = new SimpleCommand<object, object>(OnCanCancelCommand, OnCancelCommand));
            set => SetProperty(ref cancelCommand, value);
        }

        private System.Windows.Threading.Dispatcher ViewDispatcher => (ViewCore as DispatcherObject)?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher;

        #endregion

        #region Functions

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>True when accepted, false or null when cancelled or closed.</returns>
        public bool? ShowDialog()
        {
            return ViewCore.ShowDialog();
        }

        /// <summary>
        /// Shows the dialog modally once the current operation of the dialog's dispatcher has completed;
        /// the caller goes on while the dialog is open.
        /// </summary>
        /// <returns>True when accepted, false or null when cancelled or closed.</returns>
        public Task<bool?> ShowDialogAsync()
        {
            return ViewDispatcher.InvokeAsync(ShowDialog).Task;
        }

        /// <summary>
        /// Closes the dialog without a result.
        /// </summary>
        public void Close()
        {
            ViewCore.Close();
        }

        /// <summary>
        /// Closes the dialog without a result on the dialog's dispatcher.
        /// </summary>
        public Task CloseAsync()
        {
            return ViewDispatcher.InvokeAsync(Close).Task;
        }

        protected virtual bool OnCanAcceptCommand(object parameter) => IsValid;

        /// <summary>
        /// Closes the dialog with the result true.
        /// </summary>
        protected virtual void OnAcceptCommand(object parameter)
        {
            ViewCore.DialogResult = true;
        }

        protected virtual bool OnCanCancelCommand(object parameter) => true;

        /// <summary>
        /// Closes the dialog with the result false.
        /// </summary>
        protected virtual void OnCancelCommand(object parameter)
        {
            ViewCore.DialogResult = false;
        }

        /// <summary>
        /// Called when the dialog view has been loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            ResetCommands();
        }

        protected override void OnErrorsChanged(System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            base.OnErrorsChanged(e);
            acceptCommand?.RaiseCanExecuteChanged();
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            acceptCommand?.RaiseCanExecuteChanged();
            cancelCommand?.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
