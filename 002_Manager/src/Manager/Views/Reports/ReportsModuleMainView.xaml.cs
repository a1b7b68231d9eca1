namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [Export]
    public partial class ReportsModuleMainView : UserControl
    {
        public ReportsModuleMainView()
        {
            InitializeComponent();
        }
    }
}
