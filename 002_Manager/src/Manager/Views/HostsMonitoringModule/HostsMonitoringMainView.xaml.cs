/*
 * Monitoring main view that passes its size to the view model and works out how many 200-unit-wide
 * items fit.
 */
namespace Manager.Views
{
	using System;
    using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Controls;
	using Manager.ViewModels;

	[Export]
	public partial class HostsMonitoringMainView : UserControl
	{
		#region Properties, Indexers
		[Import]
		private HostsMonitoringViewModel Model { get; set; }

		#endregion

		#region Constructors
		public HostsMonitoringMainView()
		{
			this.InitializeComponent();
		}
		#endregion

		#region Event Handlers
		private void OnViewSizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.Model.ViewWidth = e.NewSize.Width;
			this.Model.ViewHeight = e.NewSize.Height;

			// Calculate max number of items allowed based on main view size
			int max_items = (int)Math.Max(e.NewSize.Width, 200) / 200;
			this.Model.MaximumItems = max_items;
			this.Model.ResetItemSize();
		}
		#endregion
	}
}
