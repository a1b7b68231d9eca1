using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the time sale presets section: time and money presets and the payment provider presets.
    /// </summary>
    [Export]
    public partial class PresetsView : UserControl, IView
    {
        public PresetsView()
        {
            InitializeComponent();
        }
    }
}
