namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the configuration: its sections and the view of the section shown.
    /// </summary>
    [Export]
    public partial class ConfigurationView : UserControl, IView
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
