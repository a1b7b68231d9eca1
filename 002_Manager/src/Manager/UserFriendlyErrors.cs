using System.Threading.Tasks;
using Manager.Services;
using Welvinex.Server.Exceptions;

namespace Manager
{
    /// <summary>
    /// Shows errors to the operator in words, where the resource strings have them.
    /// </summary>
    public static class UserFriendlyErrors
    {
        /// <summary>
        /// Shows the error of the fiscal printer: the resource string its message names, else the message itself.
        /// </summary>
        public static Task<ManagerMessageDialogResult> ShowFiscalPrinterError(ManagerMetroMessageServiceBase messageService,
            LocalizationService localizationService, FiscalPrinterException ex)
        {
            var text = string.IsNullOrWhiteSpace(ex.Message) ? null : localizationService.Loc(ex.Message);
            return messageService.ShowErrorMessageAsync(string.IsNullOrEmpty(text) ? ex.Message : text);
        }

        /// <summary>
        /// Shows the server's refusal of a deposit operation: the resource string its message names, else the message itself.
        /// </summary>
        public static Task<ManagerMessageDialogResult> ShowDepositError(ManagerMetroMessageServiceBase messageService,
            LocalizationService localizationService, DepositException ex)
        {
            var text = string.IsNullOrWhiteSpace(ex.Message) ? null : localizationService.Loc(ex.Message);
            return messageService.ShowErrorMessageAsync(string.IsNullOrEmpty(text) ? ex.Message : text);
        }
    }
}
