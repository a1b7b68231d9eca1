/*
 * Exports the sales main view with MEF's default policy, so imports normally share one instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// Interaction logic for SalesMainView.xaml
    /// </summary>
    [Export]
    public partial class SalesMainView : UserControl, IView
    {
        public SalesMainView()
        {
            InitializeComponent();
        }
    }
}
