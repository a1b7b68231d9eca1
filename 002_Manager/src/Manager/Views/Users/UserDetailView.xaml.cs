using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserDetailView : UserControl, IView
    {
        public UserDetailView()
        {
            InitializeComponent();

            // The sections' views are shared: the next user's window shows them again.
            Unloaded += (sender, e) => _section_presenter.Content = null;
        }
    }
}
