/*
 * License reservation main view, an IView exported through MEF and created anew for every import
 * because its creation policy is NonShared.
 */
namespace Manager.Views
{
	using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Controls;
	using SharedLib.Views;

	[Export]
	[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	public partial class LicenseReservationModuleMainView : UserControl, IView
	{
		public LicenseReservationModuleMainView()
		{
			this.InitializeComponent();
		}
    }
}
