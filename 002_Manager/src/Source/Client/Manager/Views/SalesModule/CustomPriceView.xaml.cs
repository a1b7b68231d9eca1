/*
 * Code-behind for a MEF-exported view that only loads its XAML; each import creates a new
 * instance.
 */
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomPriceView : UserControl, IView
    {
        public CustomPriceView()
        {
            InitializeComponent();
        }
    }
}
