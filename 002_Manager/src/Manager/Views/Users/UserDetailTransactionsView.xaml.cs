using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserDetailTransactionsView : UserControl, IView
    {
        public UserDetailTransactionsView()
        {
            InitializeComponent();
        }
    }
}
