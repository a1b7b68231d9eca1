/*
 * Exported WPF user control, new per MEF import, whose constructor only loads its markup.
 */
namespace Manager.Views {
	using Manager.ViewModels;
	using SharedLib.Views;
	using System.ComponentModel.Composition;
	using System.Windows.Controls;
	using SharedLib;
	using Welvinex;
	using SkinInterfaces;

	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class PayInOutView : UserControl, IView {
		public PayInOutView() {
			InitializeComponent();
		}
	}
}
