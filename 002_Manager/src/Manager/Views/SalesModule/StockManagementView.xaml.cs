/*
 * Exports the stock management view; MEF's default policy applies, sharing one instance unless an
 * import requires otherwise.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for StockManagementView.xaml
    /// </summary>
    [Export]
    public partial class StockManagementView : UserControl, IView
    {
        public StockManagementView()
        {
            InitializeComponent();
        }
    }
}
