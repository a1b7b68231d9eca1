using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the products section.
    /// </summary>
    [Export]
    public partial class ProductsView : UserControl, IView
    {
        public ProductsView()
        {
            InitializeComponent();
        }
    }
}
