using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ClientProductOrderView : UserControl, IView
    {
        public ClientProductOrderView()
        {
            InitializeComponent();
        }
    }
}
