using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the taxes section.
    /// </summary>
    [Export]
    public partial class TaxesView : UserControl, IView
    {
        public TaxesView()
        {
            InitializeComponent();
        }
    }
}
