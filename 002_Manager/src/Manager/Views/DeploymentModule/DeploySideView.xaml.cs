using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    public partial class DeploySideView : UserControl, IView
    {
        public DeploySideView()
        {
            InitializeComponent();
        }
    }
}
