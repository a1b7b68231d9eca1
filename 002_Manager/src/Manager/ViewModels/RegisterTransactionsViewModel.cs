/*
 * List view model for register transactions, built over RegisterTransactionsView by the base
 * items-list class. Its only addition is Filter, the RegisterTransactionsFilterViewModel supplied
 * by MEF import.
 */
using Manager.Views;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Manager.Services;
using System.Security;
using System.Security.Permissions;
using System.IdentityModel.Services;

namespace Manager.ViewModels
{
    [Export]
    public class RegisterTransactionsViewModel : ItemsListViewModelBase<RegisterTransactionViewModel, RegisterTransactionsView>
    {
        #region Constructors

        [ImportingConstructor]
        public RegisterTransactionsViewModel(RegisterTransactionsView view)
            : base(view)
        {
        }

        #endregion

        /// <summary>
        /// MEF assigns this through the protected setter; outside code can only read it.
        /// </summary>
        [Import]
        public RegisterTransactionsFilterViewModel Filter { get; protected set; }
    }
}
