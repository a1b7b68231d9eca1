/*
 * MEF-exported main view whose code-behind passes selection-change events, with sender and
 * arguments unchanged, to an imported WaitingLineViewModel.
 */
using Manager.ViewModels;
using SharedLib;
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
	/// <summary>
	/// Interaction logic for WaitingLineMainView.xaml
	/// </summary>
	[Export]
	public partial class WaitingLineMainView : UserControl, IView
	{
		/// <summary>
		/// MEF sets this after construction, so it stays null until imports are satisfied;
		/// OnSelectionChanged needs it set.
		/// </summary>
		[Import]
		WaitingLineViewModel Model { get; set; }

		public WaitingLineMainView()
		{
			InitializeComponent();
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Model.OnSelectionChanged(sender, e);
		}
	}
}
