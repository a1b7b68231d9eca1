/*
 * Backs a dialog for voiding a deposit. MEF builds it with its own dialog and view and places the
 * view into the dialog. Once imports are set, it limits the payment method picker and keeps the
 * chosen method's Id as the refund type. RefundDifference compares the entered refund total with
 * the deposit transaction's amount, and the setters raise change notices so bound views refresh
 * it.
 */
using System.ComponentModel.Composition;
using Manager.Controls;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own view model instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositVoidDialogViewModel : ViewAwareViewModel<DepositVoidDialogView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public DepositVoidDialogViewModel([Import(RequiredCreationPolicy = CreationPolicy.NonShared)]ManagerDialog dialog, DepositVoidDialogView view)
            :base(view)
        {
            Dialog = dialog;
            // The view becomes the dialog's content.
            dialog.Content = view;
        }

        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; private set; }

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        public ManagerDialog Dialog { get; set; }

        /// <summary>
        /// The value -1 means no payment method is selected; it is set back to -1 when the
        /// selection clears.
        /// </summary>
        private int refundType = -1;
        private decimal refundTotal;
        private DepositTransactionViewModel depositTransaction;
        private IExecutionChangedAwareCommand acceptCommand;

        public DepositTransactionViewModel DepositTransaction
        {
            get => depositTransaction;
            set
            {
                SetProperty(ref depositTransaction, value);
                RaisePropertyChanged(nameof(DepositTransaction));
                RaisePropertyChanged(nameof(RefundDifference));
            }
        }

        public IExecutionChangedAwareCommand AcceptCommand
        {
            get => acceptCommand;
            set => SetProperty(ref acceptCommand, value);
        }

        public int RefundType
        {
            get => refundType;
            set
            {
                SetProperty(ref refundType, value);
                RaisePropertyChanged(nameof(RefundTotal));
            }
        }

        public decimal RefundTotal
        {
            get => refundTotal;
            set
            {
                SetProperty(ref refundTotal, value);
                RaisePropertyChanged(nameof(RefundTotal));
                RaisePropertyChanged(nameof(RefundDifference));
            }
        }

        /// <summary>
        /// If refundTotal is 50 and Amount is 80, the result is -30; with no transaction, the
        /// result is refundTotal.
        /// </summary>
        public decimal RefundDifference => refundTotal - (depositTransaction?.Amount ?? 0);

        private void OnPaymentMethodsViewModelSelectedChanged(object sender, SelectedChangeEventArgs<PaymentMethodViewModel> e)
        {
            if (e.Current == null)
            {
                RefundType = -1;
                return;
            }

            RefundType = e.Current.Id;
        }

        /// <summary>
        /// MEF calls this after imports are set, so PaymentMethodsViewModel is only usable from
        /// here on, not in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            Dialog.DialogSettings.AnimateShow = false;
            Dialog.DialogSettings.AnimateHide = false;

            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Deposit);
            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Return);
            PaymentMethodsViewModel.HideDisallowedMethods = true;

            // The handler is attached before SelectFirstOrDefault, so an initial selection can
            // reach RefundType.
            PaymentMethodsViewModel.SelectedChanged += OnPaymentMethodsViewModelSelectedChanged;

            PaymentMethodsViewModel.SelectFirstOrDefault();
        }
    }
}
