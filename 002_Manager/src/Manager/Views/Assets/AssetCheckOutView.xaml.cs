using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views.Users
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AssetCheckOutView : UserControl, IView
    {
        public AssetCheckOutView()
        {
            InitializeComponent();
        }
    }
}
