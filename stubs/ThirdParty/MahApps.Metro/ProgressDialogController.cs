// Stand-in for MahApps.Metro.Controls.Dialogs.ProgressDialogController (MahApps.Metro): drives a shown progress dialog
// (title, message, indeterminate bar, cancel button) and closes it.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public class ProgressDialogController
    {
        private readonly CustomDialog dialog;
        private readonly TextBlock messageText;
        private readonly ProgressBar progressBar;

        internal ProgressDialogController(CustomDialog dialog, TextBlock messageText, ProgressBar progressBar, Button cancelButton)
        {
            this.dialog = dialog;
            this.messageText = messageText;
            this.progressBar = progressBar;
            if (cancelButton != null)
                cancelButton.Click += (sender, e) =>
                {
                    IsCanceled = true;
                    Canceled?.Invoke(this, EventArgs.Empty);
                };
        }

        public event EventHandler Canceled;

        public bool IsCanceled { get; private set; }

        public void SetIndeterminate()
        {
            dialog.Dispatcher.Invoke(() => progressBar.IsIndeterminate = true);
        }

        public void SetMessage(string message)
        {
            dialog.Dispatcher.Invoke(() => messageText.Text = message);
        }

        public void SetTitle(string title)
        {
            dialog.Dispatcher.Invoke(() => dialog.Title = title);
        }

        public Task CloseAsync()
        {
            return dialog.Dispatcher.Invoke(() => DialogManager.HideMetroDialogAsync(dialog.OwningWindow, dialog));
        }
    }
}
