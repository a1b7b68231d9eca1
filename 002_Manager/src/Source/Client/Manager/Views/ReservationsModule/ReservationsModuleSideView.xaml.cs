/*
 * Code-behind for a MEF-exported view that only loads its XAML; no creation policy is set.
 */
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    [Export]
    public partial class ReservationsModuleSideView : UserControl, IView
    {
        public ReservationsModuleSideView()
        {
            InitializeComponent();
        }
    }
}
