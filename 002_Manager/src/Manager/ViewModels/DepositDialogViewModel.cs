/*
 * Drives a deposit-entry view. After MEF satisfies its imports, it points the numpad's accept
 * command at its own checks, offers payment methods other than Deposit and Return, and listens for
 * user selection changes and key presses. Accepting parses the numpad display into ResultAmount,
 * copies the selected user and payment method ids into ResultUserId and ResultPaymentMethod, sets
 * IsAccepted, closes the view and signals WaitEvent. Escape closes and signals without setting
 * IsAccepted, so code awaiting WaitEvent can tell the two outcomes apart.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositDialogViewModel : ValidateViewModelBase<DepositView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public DepositDialogViewModel(DepositView view)
            : base(view)
        {
            ViewCore.Width = 350;
        }

        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; protected set; }

        [Import]
        public NumpadViewModel NumpadViewModel { get; protected set; }

        [Import]
        public PaymentUserViewModel PaymentUserViewModel { get; protected set; }

        private bool isOpen;

        /// <summary>
        /// Signalled on both accept and Escape, so an awaiting caller resumes whichever way the
        /// view closes; as a manual-reset event it stays set once signalled.
        /// </summary>
        private AsyncManualResetEvent waitEvent = new AsyncManualResetEvent();

        public decimal ResultAmount { get; protected set; }

        public int ResultUserId { get; protected set; }

        public int ResultPaymentMethod { get; protected set; }

        public bool IsAccepted { get; protected set; }
        
        /// <summary>
        /// Enabled only when both a current user and a payment method are chosen; the entered
        /// amount in param is not checked here.
        /// </summary>
        private bool OnCanAcceptValueCommand(decimal param)
        {
            var validUser = PaymentUserViewModel.CurrentUserId != null;

            var validPaymentMethod = PaymentMethodsViewModel.SelectedItem != null;

            return validUser && validPaymentMethod;
        }

        private void OnAcceptValueCommand(decimal param)
        {
            // decimal.Parse uses the current culture and throws FormatException if the display
            // text is not a number, for example when it is empty.
            var amount = decimal.Parse(NumpadViewModel.DisplayAmount);

            var userId = PaymentUserViewModel.SelectedItem.UserId;

            var paymentMethod = PaymentMethodsViewModel.SelectedItem.Id;

            ResultAmount = amount;
            ResultPaymentMethod = paymentMethod;
            ResultUserId = userId;

            // The results and IsAccepted are set before WaitEvent is signalled, so an awaiter that
            // resumes can already read them.
            IsAccepted = true;
            IsOpen = false;
            WaitEvent.Set();
        }

        private void OnPaymentUserViewModelSelectedChanged(object sender, SelectedChangeEventArgs<UserMemberViewModel> e)
        {
            // The accept command depends on the current user, so its state is reset whenever the
            // user selection changes.
            ResetCommands();
        }

        private void OnViewCorePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Returning early while a TextBox has focus lets typed characters reach the text box
            // instead of the numpad.
            var focusedElement = Keyboard.FocusedElement;

            if (focusedElement != null)
            {
                if (focusedElement is TextBox)
                {
                    return;
                }
            }

            // Escape closes the view and signals without touching the result properties or
            // IsAccepted.
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                IsOpen = false;
                WaitEvent.Set();
            }

            // Auto-repeated key events are ignored, so holding a digit down enters it once.
            if (e.IsRepeat)
            {
                return;
            }

            if (NumpadViewModel.NumericCommand.CanExecute(e.Key))
            {
                NumpadViewModel.NumericCommand.Execute(e.Key);

                // Escape is not marked handled here; other keys the numpad accepts are consumed.
                if (e.Key != Key.Escape)
                {
                    e.Handled = true;
                }
            }
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // A reset of this view model also reaches the numpad, user and payment method view
            // models.
            NumpadViewModel.ResetCommands();
            PaymentUserViewModel.ResetCommands();
            PaymentMethodsViewModel.ResetCommands();
        }

        public void OnImportsSatisfied()
        {
            // Routes the numpad's accept button to this class's checks and acceptance logic.
            NumpadViewModel.AcceptCommand = new SimpleCommand<decimal, decimal>(OnCanAcceptValueCommand, OnAcceptValueCommand);
            

            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Deposit);
            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Return);
            PaymentMethodsViewModel.HideDisallowedMethods = true;

            PaymentMethodsViewModel.SelectFirstOrDefault();

            // Unlike the numpad and key wiring, this handler keeps the accept command in step with
            // user selection.
            PaymentUserViewModel.SelectedChanged += OnPaymentUserViewModelSelectedChanged;

            ViewCore.PreviewKeyDown += OnViewCorePreviewKeyDown;
        }

        public bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        public AsyncManualResetEvent WaitEvent => waitEvent;
    }
}
