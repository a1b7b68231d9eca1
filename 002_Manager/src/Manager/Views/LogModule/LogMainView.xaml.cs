/*
 * Log main view, exported to MEF under its own type; it only loads its XAML.
 */
namespace Manager.Views
{
	using System.ComponentModel.Composition;
	using System.Windows.Controls;

	[Export(typeof(LogMainView))]
	public partial class LogMainView : UserControl
	{
		public LogMainView()
		{
			this.InitializeComponent();
		}
	}
}
