using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    /// <summary>
    /// Dialog content: a bill rate, the times of the week it applies to and its steps.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BillRateView : UserControl
    {
        public BillRateView()
        {
            InitializeComponent();
        }
    }
}
