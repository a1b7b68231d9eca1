/*
 * Exported WPF user control with no logic beyond loading its markup; each MEF import gets a new
 * instance.
 */
namespace Manager.Views {
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using SharedLib.Views;

	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class AdvancedUserLoginView : UserControl, IView {
		public AdvancedUserLoginView() {
			InitializeComponent();
		}
	}
}
