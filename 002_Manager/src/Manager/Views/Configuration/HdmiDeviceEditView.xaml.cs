namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the HDMI device dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HdmiDeviceEditView : UserControl, IView
    {
        public HdmiDeviceEditView()
        {
            InitializeComponent();
        }
    }
}
