using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    /// <summary>
    /// Dialog content: a product, time offer or bundle with its prices, taxes, stock and availability.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProductView : UserControl
    {
        public ProductView()
        {
            InitializeComponent();
        }
    }
}
