/*
 * Dialog wrapper that shows the provider options view and edits a PaymentProviderOptionsViewModel.
 * The accept command is allowed only while that model is valid. The dialog listens to its
 * ErrorsChanged event and to PropertyChanged for "IsValid", and either one makes it recompute the
 * command states. The caller must set EditContext before the dialog shows or checks its commands.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PaymentProviderOptionsEditContext : DialogViewModelBase<BaseDialog>
    {
        PaymentProviderOptionsViewModel editContext;

        [ImportingConstructor]
        public PaymentProviderOptionsEditContext(BaseDialog view, CompositionService compositionService, PaymentProviderOptionsView optionsView) : base(view)
        {
            // The injected options view becomes the dialog body; the base dialog view supplies the
            // frame and buttons.
            this.ViewCore.Content = optionsView;
        }

        public PaymentProviderOptionsViewModel EditContext
        {
            get
            {
                return editContext;
            }
            set
            {
                // Handlers are removed from the previous model before the swap, so a replaced
                // model no longer refreshes this dialog's commands.
                if (this.editContext != null)
                {
                    this.editContext.ErrorsChanged -= this.OnEditContextErrorsChanged;
                    this.editContext.PropertyChanged -= this.EditContext_PropertyChanged;
                }

                SetProperty(ref editContext, value);

                if (this.editContext != null)
                {
                    this.editContext.ErrorsChanged += this.OnEditContextErrorsChanged;
                    this.editContext.PropertyChanged += this.EditContext_PropertyChanged;
                }
            }
        }

        private void EditContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsValid")
                this.ResetCommands();
        }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            // Reads EditContext without a null check, so it must already be assigned when command
            // state is queried.
            return this.EditContext.IsValid;
        }

        private void OnEditContextErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            this.ResetCommands();
        }
    }
}
