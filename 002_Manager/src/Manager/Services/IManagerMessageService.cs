using System;
using System.Threading.Tasks;

namespace Manager.Services
{
    /// <summary>
    /// Shows messages and dialogs over the shell.
    /// </summary>
    public interface IManagerMessageService
    {
        /// <summary>
        /// Shows an error dialog with the exception.
        /// </summary>
        Task ShowExceptionMessageAsync(Exception ex);

        /// <summary>
        /// Shows a warning and returns the button pressed.
        /// </summary>
        Task<ManagerMessageDialogResult> ShowWarningMessageAsync(string message, ManagerMessageDialogStyle style = ManagerMessageDialogStyle.Info);
    }
}
