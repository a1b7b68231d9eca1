namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the plugin libraries of the hosts.
    /// </summary>
    [Export]
    public partial class PluginsView : UserControl, IView
    {
        public PluginsView()
        {
            InitializeComponent();
        }
    }
}
