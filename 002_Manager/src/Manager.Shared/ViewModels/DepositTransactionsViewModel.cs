/*
 * List view model for deposit transactions, paired with an imported filter. It adds a void command
 * that is assigned from outside and a switch for the user column. The void command's state is
 * refreshed together with the base class's commands.
 */
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositTransactionsViewModel :
        ItemsListViewModelBaseOfType<DepositTransactionViewModel, DepositTransactionsView>
    {
        [ImportingConstructor]
        public DepositTransactionsViewModel(DepositTransactionsView view) : base(view)
        {
        }

        [Import]
        public DepositTransactionsFilterViewModel Filter { get; private set; }

        #region VoidCommand

        private IExecutionChangedAwareCommand voidCommand;

        /// <summary>
        /// Not created here; whoever hosts the list assigns it, and it stays null until then.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand VoidCommand
        {
            get => voidCommand;
            set => SetProperty(ref voidCommand, value);
        }

        #endregion

        #region ShowUserColumn

        /// <summary>
        /// Visible by default; hosts showing a single user's transactions can hide it.
        /// </summary>
        private bool showUserColumn = true;

        public bool ShowUserColumn
        {
            get => showUserColumn;
            set => SetProperty(ref showUserColumn, value);
        }

        #endregion

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            VoidCommand?.RaiseCanExecuteChanged();
        }
    }
}
