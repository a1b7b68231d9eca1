/*
 * Shows the close-balance view model inside a fixed-size dialog, sends key presses to its numeric
 * pad, and decides when the dialog's accept command is enabled. The constructor gives the inner
 * model the dialog's own accept command and sets the model's view as the dialog content.
 * Initialize must then be called with the invoices, so the model loads them before commands are
 * re-evaluated.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Welvinex.DAL.Entities;
using Manager.Views;
using SkinInterfaces;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloseBalanceDialogViewModel : DialogViewModelBase<BaseDialog>
    {
        [ImportingConstructor]
        public CloseBalanceDialogViewModel(BaseDialog dialog, CloseBalanceViewModel bvm) : base(dialog)
        {
            ViewCore.MinHeight = 600;
            ViewCore.Height = 600;
            ViewCore.MaxHeight = 600;
            ViewCore.MaxWidth = 800;

            // The inner view uses the same command object as the dialog, so accepting from it runs
            // this class's OnCanAcceptCommand; the explicit cast throws if the base command is
            // another type.
            bvm.AcceptCommand = (SimpleCommand<object, object>)AcceptCommand;

            Model = bvm;

            dialog.Content = bvm.View;
            // Manual sizing keeps the fixed 600-pixel height instead of letting the window resize
            // to the content.
            ViewCore.SizeToContent = SizeToContent.Manual;
            ViewCore.PreviewKeyDown += OnViewCorePreviewKeyDown;
        }

        public CloseBalanceViewModel Model { get; protected set; }

        private void OnViewCorePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!Model.IsVisible)
            {
                return;
            }

            // Ignoring auto-repeat means a held key enters one digit, not many.
            if (e.IsRepeat == true)
            {
                return;
            }

            if (Model.NumpadViewModel.NumericCommand.CanExecute(e.Key))
            {
                Model.NumpadViewModel.NumericCommand.Execute(e.Key);
                // Escape is not marked handled, so it keeps propagating to the window after the
                // numpad sees it.
                if (e.Key != Key.Escape)
                {
                    e.Handled = true;
                }
            }
        }

        public void Initialize(IEnumerable<Invoice> iv, bool isSingleInvoice = false, bool useSuitablePaymentMethod = true)
        {
            Model.IsSingleInvoice = isSingleInvoice;
            Model.Initialize(iv, useSuitablePaymentMethod);
            // Payment state has changed, so command availability is recomputed.
            ResetCommands();
        }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            var total = Model.PaymentsViewModel.TotalRequired;
            // Example: total 50 with deposits 30 blocks accepting; with no user selected the
            // lifted comparison with null is false, so the deposit check passes.
            if (Model.PaymentsFullMethodViewModel.SelectedItem?.Id == (int)SharedLib.PaymentMethodType.Deposit && Model.UserViewModel.SelectedItem?.Deposits < total)
            {
                return false;
            }
            // Several invoices need a custom payment to be fully covered, while a single invoice
            // only needs some positive amount paid.
            if (!Model.IsSingleInvoice)
            {
                if (Model.PaymentsFullMethodViewModel.SelectedItem?.Id == (int)SharedLib.PaymentMethodType.Custom && Model.PaymentsViewModel.IsFulFielld == false)
                {
                    return false;
                }
            }
            else
            {
                if (Model.PaymentsFullMethodViewModel.SelectedItem?.Id == (int)SharedLib.PaymentMethodType.Custom && Model.PaymentsViewModel.TotalPaid <= 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
