using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MultiLoginReservedGuestsView : UserControl, IView
    {
        public MultiLoginReservedGuestsView()
        {
            InitializeComponent();
        }
    }
}
