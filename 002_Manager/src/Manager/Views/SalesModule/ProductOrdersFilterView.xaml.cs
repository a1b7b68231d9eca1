/*
 * Exports the product orders filter view to MEF as non-shared, so every import gets its own
 * instance, with its layout loaded from XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for ProductOrdersFilterView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ProductOrdersFilterView : UserControl, IView
    {
        public ProductOrdersFilterView()
        {
            InitializeComponent();
        }
    }
}
