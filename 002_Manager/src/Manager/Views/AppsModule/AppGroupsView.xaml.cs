using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    public partial class AppGroupsView : UserControl, IView
    {
        public AppGroupsView()
        {
            InitializeComponent();
        }
    }
}
