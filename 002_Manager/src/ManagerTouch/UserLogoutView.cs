/*
 * Exported view that forwards selection changes to a UserLogoutsViewModel imported by MEF rather
 * than read from DataContext.
 */
namespace Manager.Views {
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel.Composition;
	using SharedLib.Views;
	using Manager.ViewModels;
	using SharedLib;

	[Export]
	public partial class UserLogoutView : UserControl, IView {
		public UserLogoutView() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Lazy delays creating the model until the first selection change reads Value.
		/// </summary>
		[Import]
		private Lazy<UserLogoutsViewModel> Model { get; set; }

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			Model.Value.OnSelectionChanged(sender, e);
		}

	}
}
