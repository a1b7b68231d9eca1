/*
 * Exports the product orders list view to MEF as non-shared, so each import builds a separate
 * control from its XAML markup.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for ProductOrdersView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ProductOrdersView : UserControl, IView
    {
        public ProductOrdersView()
        {
            InitializeComponent();
        }
    }
}
