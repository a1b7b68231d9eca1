/*
 * Exported WPF user control whose constructor only loads its markup; no creation policy is set
 * here.
 */
namespace Manager.Views {
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using SharedLib.Views;
	using System.Windows;
	using SharedLib;

	[Export]
	public partial class ShiftStartView : UserControl, IView {
		public ShiftStartView() {
			this.InitializeComponent();
		}
	}
}
