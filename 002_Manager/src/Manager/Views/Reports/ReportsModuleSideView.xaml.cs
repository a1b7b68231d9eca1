namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [Export]
    public partial class ReportsModuleSideView : UserControl
    {
        public ReportsModuleSideView()
        {
            InitializeComponent();
        }
    }
}
