/*
 * Edits the list of user groups, shown sorted by name, through UserGroupEditViewModel dialogs. New
 * groups get the first available security, app and billing profile, and a guest-only group saved
 * from the dialog loses its default flag. Removing a group that still has users asks for a target
 * group and records the pair in MoveMap, keyed by the removed group's id. OnReset discards these
 * pending moves.
 */
using Manager.Services;
using Manager.Views;
using MahApps.Metro.Controls.Dialogs;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
	[Export]
	public class UserGroupsViewModel : ItemsListViewModelBaseOfType<UserGroupEditViewModelProxy, IView>, IPartImportsSatisfiedNotification
	{
		[ImportingConstructor]
		public UserGroupsViewModel(UserGroupsView view) : base(view)
		{
			IsTrackingModifications = true;
		}

		[Import]
		public IEntityDependencyLocator EntityLocator { get; protected set; }
		[Import]
		CompositionService CompositionService { get; set; }
		[Import]
		public ConfigurationViewModel Parent { get; set; }
		[Import]
		IManagerMessageService MessageService { get; set; }
		[Import]
		IUserViewModelLocator UserLocator { get; set; }
		[Import]
		ILocalizationService LocalizationService { get; set; }

		/// <summary>
		/// Maps a removed group's id to the group its users should move to.
		/// </summary>
		Dictionary<int, UserGroupEditViewModelProxy> moveMap = new Dictionary<int, UserGroupEditViewModelProxy>();
		public Dictionary<int, UserGroupEditViewModelProxy> MoveMap
		{
			get
			{
				return moveMap;
			}
		}

		protected override void OnAddCommand(object parameter)
		{

			var dialog = CompositionService.GetExportedValue<UserGroupEditViewModel>();

			// FirstOrDefault gives 0 for an empty list, so 0 means no profile exists and the
			// dialog keeps its own value.
			var defaultSecurityProfileId = EntityLocator.SecurityProfiles.Select(x => x.Value).FirstOrDefault();
			var defaultAppGroupId = EntityLocator.AppGroups.Select(x => x.Value).FirstOrDefault();
			var defaultBillProfileId = EntityLocator.BillingProfiles.Select(x => x.Value).FirstOrDefault();

			if (defaultSecurityProfileId != 0)
				dialog.SecurityProfileId = defaultSecurityProfileId;

			if (defaultAppGroupId != 0)
				dialog.AppGroupId = defaultAppGroupId;

			if (defaultBillProfileId != 0)
				dialog.BillProfileId = defaultBillProfileId;

			dialog.Validate();

			if (dialog.ShowDialog() == true)
			{
				// A guest-only group cannot be the default group.
				if (dialog.UserGroupUseType == UserGroupUseType.GuestOnly)
					dialog.IsDefault = false;

				var item = new UserGroupEditViewModelProxy(dialog.ToSource());
				Add(item);
			}
		}

		protected override void OnEditCommand(object parameter)
		{
			var original = SelectedItem;
			var dialog = CompositionService.GetExportedValue<UserGroupEditViewModel>();

			dialog.FromSource(original.Entity);
			dialog.Validate();

			if (dialog.ShowDialog() == true)
			{
				if (dialog.UserGroupUseType == UserGroupUseType.GuestOnly)
					dialog.IsDefault = false;

				var edited = dialog.ToSource();
				original.FromSource(edited);
			}
		}

		protected override void OnSetDefaultCommand(object param)
		{
			// Both the proxy and its entity are cleared, then the selected one is set, so exactly
			// one item in Items is default on both levels.
			Items.ToList().ForEach(x =>
			{
				x.IsDefault = false;
				x.Entity.IsDefault = false;
			});

			SelectedItem.IsDefault = true;
			SelectedItem.Entity.IsDefault = true;
		}

		protected override bool OnCanRemoveCommand(object parameter)
		{
			// Removal is limited to one selected group and is never allowed when every group is
			// selected.
			if (IsAllSelected)
				return false;

			if (!IsSingleSelected)
				return false;

			return base.OnCanRemoveCommand(parameter);
		}

		protected override async void OnRemoveCommand(object parameter)
		{
			var deletedGroupId = SelectedItem.Id;

			// A group already chosen as a move target can't be removed, or a recorded move would
			// point at a removed group.
			if (MoveMap.ContainsValue(this.SelectedItem))
			{
				var warning = LocalizationService.Loc("WARNING_USERS_MOVED_TO_GROUP");
				await MessageService.ShowWarningMessageAsync(warning);
				return;
			}
			else if (UserLocator.EnumerableSource.Where(user => user.GroupId == deletedGroupId).Count() > 0)
			{
				var dialog = CompositionService.GetExportedValue<UserGroupSelectViewModel>();
				// The removed group is left out of the choices; cancelling aborts the whole
				// removal.
				dialog.InitFrom(Items.Where(x => x.Id != deletedGroupId));
				var selected = await dialog.SelectAsync();
				if (selected == null)
					return;

				// If the id already has a target, the first recorded target is kept.
				if (selected != null && !MoveMap.ContainsKey(deletedGroupId))
				{
					MoveMap.Add(deletedGroupId, selected);
				}
			}
			base.OnRemoveCommand(parameter);
		}

		protected override void OnReset()
		{
			base.OnReset();

			MoveMap.Clear();
		}

		public void OnImportsSatisfied()
		{
			ItemsView.SortDescriptions.Add(new SortDescription(nameof(UserGroupEditViewModelProxy.Name), ListSortDirection.Ascending));
		}
	}
}
