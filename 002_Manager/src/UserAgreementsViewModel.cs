/*
 * Manages the ordered list of user agreements. Adding and editing go through
 * UserAgreementEditContext. A new item joins the list only when the dialog is accepted, and an
 * edit works on a copy that is written back only when it is accepted and changed. Modification
 * state counts both list changes and each item's own changes.
 */
using Manager.Views;
using Microsoft.Win32;
using Newtonsoft.Json;
using ServerService;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using Manager.Services;

namespace Manager.ViewModels
{
	[Export]
	public class UserAgreementsViewModel : ItemsListViewModelBaseOfType<UserAgreementViewModel, NullView>
	{
		[ImportingConstructor]
		public UserAgreementsViewModel()
		{
			IsUpdatingItemOrder = true;

			IsTrackingModifications = true;
			IsItemsPropertyChangeTracking = true;
		}

		[Import]
		CompositionService CompositionService { get; set; }

		protected override UserAgreementViewModel OnCreateNew()
		{
			return CompositionService.GetExportedValue<UserAgreementViewModel>();
		}

		protected override void OnInitializeNew(UserAgreementViewModel item)
		{
			item.IsEnabled = true;

			base.OnInitializeNew(item);
		}
	
		protected override async void OnAddCommand(object parameter)
		{
			var dialog = CompositionService.GetExportedValue<UserAgreementEditContext>();
	
			
			var editContext = OnCreateNew();
			OnInitializeNew(editContext);
			// Validating up front makes empty required fields show errors at once and keeps accept
			// disabled.
			editContext.Validate();

			dialog.EditContext = editContext;

			if (await dialog.ShowDialogAsync() == true)
			{
				Add(editContext);
			}
		}

		protected override async void OnEditCommand(object parameter)
		{
			var dialog = CompositionService.GetExportedValue<UserAgreementEditContext>();
			var editContext = CompositionService.GetExportedValue<UserAgreementViewModel>();

			editContext.FromSource(SelectedItem);
			// Clearing the copy's tracking makes HasModifications reflect only the changes made in
			// the dialog; cancelling leaves SelectedItem untouched.
			editContext.ResetModifications();

			dialog.EditContext = editContext;

			if (await dialog.ShowDialogAsync() == true && editContext.HasModifications)
			{
				SelectedItem.FromSource(editContext);
				SelectedItem.HasModifications = true;
			}
		}

		[IgnorePropertyModification]
		public override bool HasModifications
		{
			get
			{
				// Item edits are copied in through FromSource and flagged on the item itself, so
				// each item's own state is counted beyond the list-level sets.
				return ModifiedProperties.Count > 0 || ModifiedItems.Count > 0 || AddedItems.Count > 0 || RemovedItems.Count > 0 || Items.Any(a => a.HasModifications);
			}
		}

		protected override void OnResetModifications()
		{
			base.OnResetModifications();

			this.Items.ToList().ForEach(a => a.ResetModifications());
		}
	}
}
