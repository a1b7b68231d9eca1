/*
 * Code-behind for a MEF-exported view that loads its XAML; each import creates a new instance.
 */
using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NumpadView : UserControl, IView
    {
        public NumpadView()
        {
            InitializeComponent();
        }
    }
}
