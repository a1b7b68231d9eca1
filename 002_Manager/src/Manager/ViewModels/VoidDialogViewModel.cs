using System.ComponentModel.Composition;
using Manager.Controls;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    /// <summary>
    /// The dialog that voids an invoice: how its payments and points are refunded.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class VoidDialogViewModel : ViewAwareViewModel<VoidDialogView>, IPartImportsSatisfiedNotification
    {
        private const int NO_REFUND_ID = -999;

        private InvoiceViewModel order;
        private IExecutionChangedAwareCommand acceptCommand;
        private int refundType;
        private bool refundPoints = true;

        [ImportingConstructor]
        public VoidDialogViewModel([Import(RequiredCreationPolicy = CreationPolicy.NonShared)] ManagerDialog dialog, VoidDialogView view)
            : base(view)
        {
            Dialog = dialog;
            dialog.Content = view;
        }

        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; private set; }

        public ManagerDialog Dialog { get; set; }

        public InvoiceViewModel Order
        {
            get => order;
            set => SetProperty(ref order, value);
        }

        public IExecutionChangedAwareCommand AcceptCommand
        {
            get => acceptCommand;
            set => SetProperty(ref acceptCommand, value);
        }

        /// <summary>
        /// Gets or sets the id of the payment method the paid amount is refunded with; 0 refunds nothing.
        /// </summary>
        public int RefundType
        {
            get => refundType;
            set => SetProperty(ref refundType, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the points paid are given back.
        /// </summary>
        public bool RefundPoints
        {
            get => refundPoints;
            set => SetProperty(ref refundPoints, value);
        }

        private void OnPaymentMethodsViewModelSelectedChanged(object sender, SelectedChangeEventArgs<PaymentMethodViewModel> e)
        {
            RefundType = e.Current == null || e.Current.Id == NO_REFUND_ID ? 0 : e.Current.Id;
        }

        public void OnImportsSatisfied()
        {
            Dialog.DialogSettings.AnimateShow = false;
            Dialog.DialogSettings.AnimateHide = false;

            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Return);
            PaymentMethodsViewModel.HideDisallowedMethods = true;
            PaymentMethodsViewModel.ShowNoRefundMethod = true;
            PaymentMethodsViewModel.SelectedChanged += OnPaymentMethodsViewModelSelectedChanged;
            PaymentMethodsViewModel.SetCurrent(PaymentMethodType.Cash);
        }
    }
}
