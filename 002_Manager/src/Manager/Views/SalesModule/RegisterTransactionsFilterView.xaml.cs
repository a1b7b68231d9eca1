/*
 * Exports the register transactions filter view with no creation policy, so the importing side
 * decides whether MEF shares one instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for RegisterTransactionsFilterView.xaml
    /// </summary>
    [Export]
    public partial class RegisterTransactionsFilterView : UserControl, IView
    {
        public RegisterTransactionsFilterView()
        {
            InitializeComponent();
        }
    }
}
