/*
 * Hosts side panel control, exported through MEF, with no logic beyond loading its XAML.
 */
namespace Manager.Views
{
	using System.ComponentModel.Composition;
	using System.Windows.Controls;

	[Export]
	public partial class HostsSideView : UserControl
	{
		#region Constructors
		public HostsSideView()
		{
			this.InitializeComponent();
		}
		#endregion
	}
}
