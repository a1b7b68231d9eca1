namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the environment variables.
    /// </summary>
    [Export]
    public partial class EnvironmentView : UserControl, IView
    {
        public EnvironmentView()
        {
            InitializeComponent();
        }
    }
}
