/*
 * Edits the order of products inside one selected product group. Setting SelectedProductGroupId
 * takes a snapshot of that group's non-deleted products, renumbers them 1..n and refreshes the
 * view, which shows only those products sorted by DisplayOrder. The move commands swap
 * DisplayOrder between the selected product and its neighbour in that snapshot, then refresh and
 * re-raise the commands' CanExecute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class GroupProductsViewModel : ItemsListViewModelBase<ProductEditProxyViewModel, NullView>, IPartImportsSatisfiedNotification
	{
		[IgnorePropertyModification]
		public int? SelectedProductGroupId
		{
			get => selectedProductGroupId;
			set => SetProperty(ref selectedProductGroupId, value);
		}

		private int? selectedProductGroupId = null;
		/// <summary>
		/// Snapshot of the selected group's products in DisplayOrder order, or null while no group
		/// is selected; the move commands find neighbours here.
		/// </summary>
		private List<ProductEditProxyViewModel> currentGroupItems = null;

		[ImportingConstructor]
		public GroupProductsViewModel()
		{
			IsTrackingModifications = true;
			IsUpdatingItemOrder = true;
		}

		public void OnImportsSatisfied()
		{
			this.ItemsView.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(ProductEditProxyViewModel.DisplayOrder), ListSortDirection.Ascending));
		}

		protected override bool OnFilter(object obj)
		{
			// With no group selected, no product passes the filter.
			if (SelectedProductGroupId.HasValue)
			{
				var prod = (ProductEditProxyViewModel)obj;
				if (prod.ProductGroupId == SelectedProductGroupId.Value && !prod.IsDeleted)
					return true;
			}
			return false;
		}

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
		{
			base.OnPropertyChanged(sender, args);
			if (args.PropertyName == nameof(SelectedProductGroupId))
			{
				if (this.SelectedProductGroupId.HasValue)
				{
					// OrderBy is stable, so tied orders keep their Items order before renumbering;
					// orders 3, 7, 7 become 1, 2, 3.
					currentGroupItems = Items.Where(a => a.ProductGroupId == this.SelectedProductGroupId.Value && !a.IsDeleted).OrderBy(a => a.DisplayOrder).ToList();
					FixDisplayOrder(currentGroupItems);
				}
				else
				{
					currentGroupItems = null;
				}
				Refresh();
			}
		}

		/// <summary>
		/// Sets each item to its list position plus one, so the highest order equals Count, which
		/// OnCanMoveDownCommand checks against.
		/// </summary>
		private void FixDisplayOrder(List<ProductEditProxyViewModel> items)
		{
			foreach (var i in items)
				i.DisplayOrder = items.IndexOf(i) + 1;
		}

		protected override bool OnCanMoveDownCommand(object parameter) => (SelectedItem is object && SelectedItem.DisplayOrder < currentGroupItems.Count);
		protected override bool OnCanMoveUpCommand(object parameter) => (SelectedItem is object && SelectedItem.DisplayOrder > 1);

		protected override void OnMoveDownCommand(object parameter)
		{
			// Swaps with the product one step down: selected 2 and neighbour 3 become 3 and 2. If
			// no product has that order, nothing changes.
			var targetOrder = SelectedItem.DisplayOrder + 1;
			var other = currentGroupItems.Where(a => a.DisplayOrder == targetOrder).FirstOrDefault();
			if (other is object)
			{
				other.DisplayOrder = SelectedItem.DisplayOrder;
				SelectedItem.DisplayOrder = targetOrder;
				Refresh();
				ResetCommands();
			}
		}
		protected override void OnMoveUpCommand(object parameter)
		{
			var targetOrder = SelectedItem.DisplayOrder - 1;
			var other = currentGroupItems.Where(a => a.DisplayOrder == targetOrder).FirstOrDefault();
			if (other is object)
			{
				other.DisplayOrder = SelectedItem.DisplayOrder;
				SelectedItem.DisplayOrder = targetOrder;
				Refresh();
				ResetCommands();
			}
		}

		/// <summary>
		/// Move enablement depends on DisplayOrder, which each swap changes, so both move commands
		/// re-raise CanExecuteChanged.
		/// </summary>
		protected override void OnResetCommands()
		{
			base.OnResetCommands();
			MoveDownCommand.RaiseCanExecuteChanged();
			MoveUpCommand.RaiseCanExecuteChanged();
		}
	}
}
