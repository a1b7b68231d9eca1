/*
 * Dialog for entering a custom price with the numpad. Physical key presses are forwarded to the
 * numpad's numeric command, and accepting parses the numpad's display into ResultAmount before the
 * base accept handling runs. The numpad's accept button is bound to the dialog's own accept
 * command, so both paths finish the same way.
 */
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CustomPriceViewModel : DialogViewModelBase<BaseDialog>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public CustomPriceViewModel(BaseDialog dialog) : base(dialog)
        {
            // Fixes the dialog to a 250 by 430 size, with the minimums set equal so it cannot
            // shrink below that.
            ViewCore.Height = 430;
            ViewCore.MinHeight = 430;
            ViewCore.Width = 250;
            ViewCore.MinWidth = 250;
        }

        [Import]
        public NumpadViewModel NumpadViewModel { get; protected set; }

        [Import]
        private Manager.Services.ICompositionService CompositionService { get; set; }

        public decimal ResultAmount { get; set; }

        public string ProductName { get; set; }        

        /// <summary>
        /// Keys typed into a text box are left to that box, and auto-repeats are ignored, so
        /// holding a digit enters it once. Escape is passed to the numpad but not marked handled,
        /// so other handlers still receive it.
        /// </summary>
        void OnViewCorePreviewKeyDown(object sender, KeyEventArgs e)
        {
            var focusedElement = Keyboard.FocusedElement;
            if (!(focusedElement is null))
                if (focusedElement is System.Windows.Controls.TextBox)
                    return;

            if (e.IsRepeat)
                return;

            if (NumpadViewModel.NumericCommand.CanExecute(e.Key))
            {
                NumpadViewModel.NumericCommand.Execute(e.Key);

                if (e.Key != Key.Escape)
                    e.Handled = true;
            }
        }

        protected override bool OnCanAcceptCommand(object parameter) => true;

        /// <summary>
        /// The result is whatever the numpad currently displays, parsed as a decimal; zero is
        /// accepted because AllowZeroAmount is set.
        /// </summary>
        protected override void OnAcceptCommand(object parameter)
        {
            decimal total = decimal.Parse(NumpadViewModel.DisplayAmount);
            ResultAmount = total;
            base.OnAcceptCommand(parameter);
        }

        public void OnImportsSatisfied()
        {
            ViewCore.Content = CompositionService.GetExportedValue<CustomPriceView>();

            NumpadViewModel.AllowZeroAmount = true;
            NumpadViewModel.AcceptCommand = (SimpleCommand<object, object>)AcceptCommand;

            ViewCore.PreviewKeyDown += OnViewCorePreviewKeyDown;
        }
    }
}
