using System;
using System.Threading.Tasks;

namespace Manager.Services
{
    /// <summary>
    /// Drives a shown progress dialog.
    /// </summary>
    public interface IProgressDialogController
    {
        /// <summary>
        /// Occurs when the operator cancels.
        /// </summary>
        event EventHandler Canceled;

        bool IsCanceled { get; }

        void SetIndeterminate();

        void SetMessage(string message);

        void SetTitle(string title);

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        Task CloseAsync();
    }
}
