namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the hosts of the configuration.
    /// </summary>
    [Export]
    public partial class HostsEditView : UserControl, IView
    {
        public HostsEditView()
        {
            InitializeComponent();
        }
    }
}
