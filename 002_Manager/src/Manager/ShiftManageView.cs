/*
 * Exported WPF user control whose constructor only loads its markup; MEF creates a new instance
 * per import.
 */
namespace Manager.Views {
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using SharedLib.Views;

	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class ShiftManageView : UserControl, IView {
		public ShiftManageView() {
			InitializeComponent();
		}
	}
}
