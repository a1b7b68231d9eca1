using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    /// <summary>
    /// Dialog content: the options of a payment provider.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PaymentProviderOptionsView : UserControl
    {
        public PaymentProviderOptionsView()
        {
            InitializeComponent();
        }
    }
}
