using System.Windows;

namespace SharedLib.Services
{
    /// <summary>
    /// Shows messages to the user in message boxes.
    /// </summary>
    public class MessageService : IMessageService
    {
        /// <summary>
        /// Shows a message.
        /// </summary>
        public virtual void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Shows a message over the owner window.
        /// </summary>
        public void ShowMessage(Window owner, string message)
        {
            if (owner == null)
                MessageBox.Show(message);
            else
                MessageBox.Show(owner, message);
        }

        /// <summary>
        /// Shows an error message over the owner window.
        /// </summary>
        public void ShowError(Window owner, string message)
        {
            if (owner == null)
                MessageBox.Show(message, null, MessageBoxButton.OK, MessageBoxImage.Error);
            else
                MessageBox.Show(owner, message, null, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
