/*
 * Wraps the deposit entry in a BaseDialog. It fixes the dialog size, loads a DepositView from the
 * composition service as the content, and routes acceptance through the numpad instead of the
 * dialog's own accept command, which it reports as never available. The numpad's accept command
 * requires a payment method and either a current user or the multiple-users mode; it then stores
 * the parsed amount, the payment method id and, for a single user, the user id, before calling the
 * base OnAcceptCommand. Payment methods other than Deposit and Return are offered.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DepositViewModel : DialogViewModelBase<BaseDialog>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public DepositViewModel(BaseDialog dialog)
            : base(dialog)
        {
            // Height and width equal their minimums, so the dialog opens at its smallest allowed
            // size of 250 by 450.
            ViewCore.Height = 450;
            ViewCore.MinHeight = 450;
            ViewCore.Width = 250;
            ViewCore.MinWidth = 250;
        }

        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; protected set; }

        [Import]
        public NumpadViewModel NumpadViewModel { get; protected set; }

        [Import]
        public PaymentUserViewModel PaymentUserViewModel { get; protected set; }

        [Import]
        private Manager.Services.ICompositionService CompositionService { get; set; }

        public decimal ResultAmount { get; protected set; }

        public int ResultUserId { get; protected set; }

        public int ResultPaymentMethod { get; protected set; }


        private bool OnCanAcceptValueCommand(decimal param)
        {
            // MultipleUsers also passes, so accept can be enabled with no single current user.
            var validUser = PaymentUserViewModel.CurrentUserId != null || PaymentUserViewModel.MultipleUsers;

            var validPaymentMethod = PaymentMethodsViewModel.SelectedItem != null;

            return validUser && validPaymentMethod;
        }

        private void OnAcceptValueCommand(decimal param)
        {
            // Throws FormatException if the display text cannot be parsed with the current
            // culture.
            var amount = decimal.Parse(NumpadViewModel.DisplayAmount);
            
            var paymentMethod = PaymentMethodsViewModel.SelectedItem.Id;

            ResultAmount = amount;
            ResultPaymentMethod = paymentMethod;

            // With multiple users no single id is taken, so ResultUserId keeps its earlier value,
            // 0 on a fresh instance.
            if (!PaymentUserViewModel.MultipleUsers)
            {
                var userId = PaymentUserViewModel.SelectedItem.UserId;

                ResultUserId = userId;
            }

            // Hands off to the dialog base's accept handling once all results are stored.
            OnAcceptCommand(param);
        }

        private void OnPaymentUserViewModelSelectedChanged(object sender, SelectedChangeEventArgs<UserMemberViewModel> e)
        {
            // Keeps the accept command's state in step with the user selection.
            ResetCommands();
        }

        private void OnViewCorePreviewKeyDown(object sender, KeyEventArgs e)
        {
            var focusedElement = Keyboard.FocusedElement;

            // Keys typed into a focused TextBox are left alone so they do not reach the numpad.
            if (focusedElement != null)
            {
                if (focusedElement is TextBox)
                {
                    return;
                }
            }

            // Auto-repeated key events are ignored, so holding a key enters it once.
            if (e.IsRepeat)
            {
                return;
            }

            if (NumpadViewModel.NumericCommand.CanExecute(e.Key))
            {
                NumpadViewModel.NumericCommand.Execute(e.Key);

                // Escape is left unhandled so it can keep routing to the dialog's other handlers.
                if (e.Key != Key.Escape)
                {
                    e.Handled = true;
                }
            }
        }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            // Always false, so the dialog's own accept path stays disabled and acceptance comes
            // only through the numpad command.
            return false;
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            NumpadViewModel.ResetCommands();
            PaymentUserViewModel.ResetCommands();
            PaymentMethodsViewModel.ResetCommands();
        }

        public void OnImportsSatisfied()
        {
            PaymentUserViewModel.SelectedChanged += OnPaymentUserViewModelSelectedChanged;

            // The DepositView is created through the composition service and becomes the dialog's
            // content.
            ViewCore.Content = CompositionService.GetExportedValue<DepositView>();

            NumpadViewModel.AcceptCommand = new SimpleCommand<decimal, decimal>(OnCanAcceptValueCommand, OnAcceptValueCommand);

            // Deposit and Return are removed from the choices and hidden, then the first remaining
            // method is preselected.
            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Deposit);
            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Return);
            PaymentMethodsViewModel.HideDisallowedMethods = true;

            PaymentMethodsViewModel.SelectFirstOrDefault();

            ViewCore.PreviewKeyDown += OnViewCorePreviewKeyDown;
        }
    }
}
