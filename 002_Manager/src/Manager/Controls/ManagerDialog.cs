using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using SkinInterfaces;

namespace Manager.Controls
{
    /// <summary>
    /// NonShared export, so every import or GetExportedValue call creates a new dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ManagerDialog : BaseMetroDialog
    {
        /// <summary>
        /// Holds the Escape handler attached by the most recent WaitForCloseAsync call.
        /// </summary>
        private KeyEventHandler escapeKeyHandler;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ManagerDialog" /> class.
        /// </summary>
        public ManagerDialog() : this(null, null)
        {

        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ManagerDialog" /> class.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        public ManagerDialog(MetroWindow parentWindow)
            : this(parentWindow, null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ManagerDialog" /> class.
        /// </summary>
        /// <param name="settings">The meta dialog settings.</param>
        public ManagerDialog(MetroDialogSettings settings)
            : this(null, settings)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ManagerDialog" /> class.
        /// </summary>
        /// <param name="parentWindow">The parent window.</param>
        /// <param name="settings">The meta dialog settings.</param>
        public ManagerDialog(MetroWindow parentWindow, MetroDialogSettings settings)
            : base(parentWindow, settings)
        {
        }

        /// <summary>
        ///     Identifies the <see cref="CloseCommandProperty" /> dependency property.
        /// </summary>
        public new static readonly DependencyProperty CloseCommandProperty =
            DependencyProperty.Register("CloseCommand", typeof(IExecutionChangedAwareCommand), typeof(BaseMetroDialog),
                new PropertyMetadata(null));

        /// <summary>
        /// Hides the base CloseCommand so that code holding a ManagerDialog gets an
        /// IExecutionChangedAwareCommand.
        /// </summary>
        public new IExecutionChangedAwareCommand CloseCommand
        {
            get => (IExecutionChangedAwareCommand) GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        /// <summary>
        ///     call for wait this dialog.
        /// </summary>
        /// <returns></returns>
        public Task<bool> WaitForCloseAsync()
        {
            return WaitForCloseAsync(new TaskCompletionSource<bool>());
        }

        /// <summary>
        /// The caller may complete tcs itself, for example from a button. Escape supplies false
        /// only if nothing has completed it yet, because TrySetResult leaves a finished task
        /// unchanged. Throws ArgumentNullException for a null tcs.
        /// </summary>
        public Task<bool> WaitForCloseAsync(TaskCompletionSource<bool> tcs)
        {
            if (tcs == null)
            {
                throw new ArgumentNullException(nameof(tcs));
            }

            escapeKeyHandler = (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    tcs.TrySetResult(false);
                }
            };

            KeyDown += escapeKeyHandler;

            return tcs.Task;
        }

        /// <summary>
        /// Escape completes the task with default(T): null for reference types, zero or false for
        /// value types.
        /// </summary>
        public async Task<T> WaitForCloseAsync<T>(TaskCompletionSource<T> tcs)
        {
            if (tcs == null)
            {
                throw new ArgumentNullException(nameof(tcs));
            }

            escapeKeyHandler = (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    tcs.TrySetResult(default);
                }
            };

            KeyDown += escapeKeyHandler;

            try
            {
                return await tcs.Task;
            }
            finally
            {
                // Runs on success, fault or cancellation, so later Escape presses never reach this
                // tcs.
                KeyDown -= escapeKeyHandler;
            }
        }
    }
}
