/*
 * Hosts main view holding a data grid and the graphical list box and keeping their selections
 * equal. Whichever control matches the model's CurrentViewType acts as the source: its
 * SelectionChanged mirrors its selection into the other control and then forwards the event to the
 * model. Mirroring raises SelectionChanged on the other control, but that handler ignores it
 * because the view type does not match, so the copy does not echo back.
 */
namespace Manager.Views
{
	using System;
	using System.Collections;
	using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using Manager.ViewModels;
	using SharedLib.Views;
	using SkinInterfaces;
	using Welvinex.DAL.Entities;

    [Export(typeof(IHostModuleMainView))]
	[Export]
	public partial class HostsMainView : UserControl, IHostModuleMainView
	{
		#region Properties, Indexers

		[Import(typeof(HostsViewModel))]
		private HostsViewModel Model { get; set; }
		public ObservableCollection<DataGridColumn> Columns => this._hosts_data_grid.Columns;

		#endregion

		#region Constructor
		public HostsMainView()
		{
			this.InitializeComponent();

            this.graphical_view._hosts_listbox.SelectionChanged += this.GraphicalSelectionChanged;
		}
		#endregion

		#region Event Handlers
		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if( this.Model.CurrentViewType == HostsViewType.Overview)
			{
				var source = this._hosts_data_grid.SelectedItems;
				this.SyncSelection(this.graphical_view._hosts_listbox.SelectedItems, source);
				this.Model.OnSelectionChanged(sender, e);
			}
		}

		private void GraphicalSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.Model.CurrentViewType == HostsViewType.Graphical)
			{
				var source = this.graphical_view._hosts_listbox.SelectedItems;	
				this.SyncSelection(this._hosts_data_grid.SelectedItems, source);
				this.Model.OnSelectionChanged(sender, e);
			}
		}

		/// <summary>
		/// The menu is suppressed when nothing is selected, and a right-click outside any row also
		/// clears the grid selection and suppresses it.
		/// </summary>
		private void OnOverviewContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (this.Model.SelectedItems.Count == 0)
			{
				e.Handled = true;
			}

			var source = e.OriginalSource as FrameworkElement;
			if (source.VisualUpwardSearch<DataGridColumn>() != null)
			{
				return;
			}

			if (source.VisualUpwardSearch<DataGridRow>() == null)
			{
				this._hosts_data_grid.SelectedItems.Clear();
				e.Handled = true;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Removes target items that are missing from source, then adds source items that are
		/// missing from target; ToList takes a snapshot of each query before the list changes. For
		/// example, target {A,B} with source {B,C} becomes {B,C}.
		/// </summary>
		private void SyncSelection(IList target, IList source)
		{
			target.Cast<HostViewModelBase>()
				.Where(x => !source.Contains(x))
				.ToList()
				.ForEach(x => target.Remove(x));

			source.Cast<HostViewModelBase>()
				.Where(x => !target.Contains(x))
				.ToList()
				.ForEach(x => target.Add(x));
		}
		#endregion
	}
}
