/*
 * Monitoring side panel, a MEF-exported control that only loads its XAML.
 */
namespace Manager.Views
{
	using System.ComponentModel.Composition;
	using System.Windows.Controls;

	[Export]
	public partial class HostsMonitoringSideView : UserControl
	{
		#region Constructors
		public HostsMonitoringSideView()
		{
			this.InitializeComponent();
		}
		#endregion
	}
}
