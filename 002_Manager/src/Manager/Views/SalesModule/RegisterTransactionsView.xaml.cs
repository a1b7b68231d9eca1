/*
 * Exports the register transactions view; with no creation policy set, MEF shares a single
 * instance unless an import requires otherwise.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for RegisterTransactionsView.xaml
    /// </summary>
    [Export]
    public partial class RegisterTransactionsView : UserControl, IView
    {
        public RegisterTransactionsView()
        {
            InitializeComponent();
        }
    }
}
