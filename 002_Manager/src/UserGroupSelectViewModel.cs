/*
 * Shows a list of user groups in a metro dialog and returns the chosen one. One
 * TaskCompletionSource carries the outcome. Accept, allowed only with a single selection,
 * completes it with true, while cancel and the dialog's close button complete it with false.
 */
using Manager.Controls;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class UserGroupSelectViewModel : ItemsListViewModelBaseOfType<UserGroupEditViewModelProxy, UserGroupSelectView>, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Created once per instance; TrySetResult keeps the first outcome and ignores any later
		/// ones.
		/// </summary>
		TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

		[ImportingConstructor]
		public UserGroupSelectViewModel(UserGroupSelectView view) : base(view)
		{

		}

		[Import]
		ManagerDialog Dialog { get; set; }
		[Import]
		ManagerMessageService MessageService { get; set; }

		protected override bool OnCanAcceptCommand(object parameter)
		{
			return IsSingleSelected;
		}

		protected override void OnAcceptCommand(object parameter)
		{
			tcs.TrySetResult(true);
		}

		public async Task<UserGroupEditViewModelProxy> SelectAsync()
		{
			await MessageService.ShowMetroDialogAsync(Dialog);

			var result = await Dialog.WaitForCloseAsync(tcs);

			await MessageService.HideMetroDialogAsync(Dialog);

			// Only an accepted dialog yields SelectedItem; a close or cancel yields null.
			if (result == true)
			{
				return SelectedItem;
			}
			else
			{
				return null;
			}
		}

		public void OnImportsSatisfied()
		{
			// Runs after imports, so Dialog is available; one command serves both CancelCommand
			// and the dialog's close button.
			var closeCommand = new SimpleCommand<object, object>(x => true, y => tcs.TrySetResult(false));

			Dialog.DialogSettings.AnimateHide = false;
			Dialog.DialogSettings.AnimateShow = false;
			CancelCommand = closeCommand;
			Dialog.CloseCommand = closeCommand;
			Dialog.Content = View;
		}
	}
}
