/*
 * Hosts a UserAgreementViewModel in a fixed-size BaseDialog and keeps the accept command in step
 * with the edited model's validity by re-evaluating commands on each property or error change.
 */
using Manager.Views;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class UserAgreementEditContext : DialogViewModelBase<BaseDialog>
	{
		[ImportingConstructor]
		public UserAgreementEditContext(BaseDialog view) : base(view)
		{
			view.Content = ImportComposer.Container.GetExportedValue<UserAgreementEditView>();

			// Manual sizing lets the explicit 400 by 450 size apply instead of the window fitting
			// its content.
			view.SizeToContent = System.Windows.SizeToContent.Manual;

			view.Width = 400;
			view.Height = 450;
		}

		UserAgreementViewModel editContext;

		public UserAgreementViewModel EditContext
		{
			get
			{
				return editContext;
			}
			set
			{
				// Detach from the previous model first, so that only the current one triggers
				// ResetCommands.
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

		private void EditContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ResetCommands();
		}

		private void OnEditContextErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			ResetCommands();
		}

		/// <summary>
		/// EditContext must be assigned before the command state is queried.
		/// </summary>
		protected override bool OnCanAcceptCommand(object parameter)
		{
			return EditContext.IsValid;
		}
	}
}
