/*
 * Exports the stock management filter view with no creation policy, leaving instance sharing to
 * whatever the importing side requires.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for StockManagementFilterView.xaml
    /// </summary>
    [Export]
    public partial class StockManagementFilterView : UserControl, IView
    {
        public StockManagementFilterView()
        {
            InitializeComponent();
        }
    }
}
