/*
 * Hosts an assistance request type in a dialog. The constructor fills the BaseDialog with the edit
 * view from the container and fixes the dialog at 400 by 150. Assigning EditContext subscribes to
 * that object's property and error notifications, and each one calls ResetCommands so the accept
 * command re-checks OnCanAcceptCommand, which reads IsValid. OnCanAcceptCommand uses EditContext
 * without a null check, so EditContext needs to be set before the accept command is evaluated.
 */
using System.ComponentModel.Composition;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Views;
using SharedLib.Plugins;
using System.ComponentModel;
using System.Windows;

namespace Manager.ViewModels
{
    /// <summary>
    /// A view model representation for editing an assistance request type suitable for data binding
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssistanceRequestTypeEditContext : DialogViewModelBase<BaseDialog>
    {
        private AssistanceRequestTypeViewModel editContext;

        [ImportingConstructor]
        public AssistanceRequestTypeEditContext(BaseDialog view) : base(view)
        {
            view.Content = ImportComposer.Container.GetExportedValue<AssistanceRequestTypeEditView>();
            // Manual is needed for the explicit Width and Height below to take effect; otherwise
            // the window would size itself to the view.
            view.SizeToContent = SizeToContent.Manual;
            view.Width = 400;
            view.Height = 150;
        }

        public AssistanceRequestTypeViewModel EditContext
        {
            get { return editContext; }
            set
            {
                // The handlers are detached from the replaced object so it stops calling
                // ResetCommands on this dialog once a new context is assigned.
                if (editContext != null)
                {
                    editContext.ErrorsChanged -= OnEditContextErrorsChanged;
                    editContext.PropertyChanged -= EditContext_PropertyChanged;
                }

                SetProperty(ref editContext, value);

                if (editContext != null)
                {
                    editContext.ErrorsChanged += OnEditContextErrorsChanged;
                    editContext.PropertyChanged += EditContext_PropertyChanged;
                }
            }
        }

        private void EditContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ResetCommands();
        }

        private void OnEditContextErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            ResetCommands();
        }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            return EditContext.IsValid;
        }
    }
}
