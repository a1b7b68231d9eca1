/*
 * Code-behind for a MEF-exported user control whose constructor only loads the XAML markup.
 */
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
	/// <summary>
	/// Interaction logic for WaitingLineSideView.xaml
	/// </summary>
	[Export]
	public partial class WaitingLineSideView : UserControl, IView
	{
		public WaitingLineSideView()
		{
			InitializeComponent();
		}
	}
}
