namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    public partial class AppStatsModuleMainView : UserControl, IView
    {
        public AppStatsModuleMainView()
        {
            InitializeComponent();
        }
    }
}
