using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    /// <summary>
    /// Dialog content: a bill profile with its default rate and its rates by time of the week.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BillProfileView : UserControl
    {
        public BillProfileView()
        {
            InitializeComponent();
        }
    }
}
