using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the product groups section and of the order of the selected group's products.
    /// </summary>
    [Export]
    public partial class ProductGroupsView : UserControl, IView
    {
        public ProductGroupsView()
        {
            InitializeComponent();
        }
    }
}
