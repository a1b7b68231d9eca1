/*
 * Exports the stock transactions view; without a creation policy, imports share one instance
 * unless they require otherwise.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for StockTransactionsView.xaml
    /// </summary>
    [Export]
    public partial class StockTransactionsView : UserControl, IView
    {
        public StockTransactionsView()
        {
            InitializeComponent();
        }
    }
}
