/*
 * Exports the stock transactions filter view with no creation policy, so the importer's
 * requirement decides whether instances are shared.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for StockTransactionsFilterView.xaml
    /// </summary>
    [Export]
    public partial class StockTransactionsFilterView : UserControl, IView
    {
        public StockTransactionsFilterView()
        {
            InitializeComponent();
        }
    }
}
