/*
 * Lists a user's deposit transactions and hides items by type through four toggles that all start
 * switched on. OnFilter keeps an item when the toggle for its Type is on. OnPropertyChanged
 * schedules a refresh whenever one of those toggles changes, so the filter is applied again.
 */
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using Manager.Services;
using Manager.Views;
using SkinInterfaces;
using SharedLib;
using System.Windows;

namespace Manager.ViewModels
{
    [Export]
    public class UserDetailTransactionViewModel : SelectViewModelBaseOfType<DepositTransactionViewModel, DepositTransactionsView>
    {
        bool showUserColumn;
        IExecutionChangedAwareCommand voidCommand;

        /// <summary>
        /// Backs ShowWithdraw. All four type toggles start as true, so every listed type is shown
        /// at first.
        /// </summary>
        bool showWitdaraw = true;
        bool showDeposit = true;
        bool showCredit = true;
        bool showCharge = true;

        [ImportingConstructor]
        public UserDetailTransactionViewModel(DepositTransactionsView view) : base(view)
        {
        }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand VoidCommand
        {
            get
            {
                return voidCommand;
            }
            set
            {
                this.SetProperty(ref voidCommand, value);
            }
        }

        public bool ShowWithdraw
        {
            get => showWitdaraw;
            set => this.SetProperty(ref showWitdaraw, value);
        }

        public bool ShowDeposit
        {
            get => showDeposit;
            set => this.SetProperty(ref showDeposit, value);
        }

        public bool ShowCredit
        {
            get => showCredit;
            set => this.SetProperty(ref showCredit, value);
        }

        public bool ShowCharge
        {
            get => showCharge;
            set => this.SetProperty(ref showCharge, value);
        }

        /// <summary>
        /// Settable only inside this assembly; the transactions section module sets it to false.
        /// </summary>
        public bool ShowUserColumn {
            get => showUserColumn;
            internal set => this.SetProperty(ref showUserColumn, value);
        }

        /// <summary>
        /// Items whose Type is none of the four listed are never shown. Example: with ShowDeposit
        /// off and the other toggles on, a Deposit item returns false while a Charge item returns
        /// true.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            var item = obj as DepositTransactionViewModel;
            if (this.ShowWithdraw && item.Type == DepositTransactionType.Withdraw)
            {
                return true;
            }

            if (this.ShowCredit && item.Type == DepositTransactionType.Credit)
            {
                return true;
            }

            if (this.ShowDeposit && item.Type == DepositTransactionType.Deposit)
            {
                return true;
            }

            if (this.ShowCharge && item.Type == DepositTransactionType.Charge)
            {
                return true;
            }

            return false;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // Only the four type toggles call DeferrRefresh; changes to other properties do not
            // run OnFilter again.
            if (args.PropertyName == nameof(ShowCharge) ||
                args.PropertyName == nameof(ShowWithdraw) ||
                args.PropertyName == nameof(ShowCredit) ||
                args.PropertyName == nameof(ShowDeposit)
                )
            {
                DeferrRefresh();
            }
        }
    }
}
