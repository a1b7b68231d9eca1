namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the HDMI devices.
    /// </summary>
    [Export]
    public partial class HdmiDevicesView : UserControl, IView
    {
        public HdmiDevicesView()
        {
            InitializeComponent();
        }
    }
}
