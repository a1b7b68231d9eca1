/*
 * Code-behind for a MEF-exported user control that only loads its XAML markup, with no added
 * logic.
 */
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Resources;
using System.Windows.Controls;


namespace Manager.Views
{
	/// <summary>
	/// Interaction logic for UsersSideView.xaml
	/// </summary>
	[Export]
	public partial class UsersSideView : UserControl, IView
	{
		public UsersSideView()
		{
			InitializeComponent();
		}
	}
}
