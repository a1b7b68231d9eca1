/*
 * Exported WPF view, created per import, that passes its selection changes to the
 * MessageLogViewModel held in its DataContext.
 */
namespace Manager.Views {
	using Manager.ViewModels;
	using SharedLib;
	using SharedLib.Views;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel.Composition;

	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class MessageLogView : UserControl, IView {
		public MessageLogView() {
			this.InitializeComponent();
		}

		/// <summary>
		/// DataContext must be a MessageLogViewModel whenever selection changes, or this is null.
		/// </summary>
		private MessageLogViewModel Model { get { return DataContext as MessageLogViewModel; } }

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
			Model.OnSelectionChanged(sender, e);
		}
	}
}
