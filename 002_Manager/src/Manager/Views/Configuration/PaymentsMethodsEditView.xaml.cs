using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the payment methods section with the payment providers.
    /// </summary>
    [Export]
    public partial class PaymentsMethodsEditView : UserControl, IView
    {
        public PaymentsMethodsEditView()
        {
            InitializeComponent();
        }
    }
}
