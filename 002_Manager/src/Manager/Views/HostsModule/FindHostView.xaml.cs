/*
 * Find-host view: an IView control exported through MEF and created anew for every import, because
 * its creation policy is NonShared.
 */
namespace Manager.Views
{
	using SharedLib.Views;
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	public partial class FindHostView : UserControl, IView
	{
		public FindHostView()
		{
			InitializeComponent();
		}
	}
}
