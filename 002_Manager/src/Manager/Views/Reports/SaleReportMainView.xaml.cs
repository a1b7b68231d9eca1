namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SaleReportMainView : UserControl, IView
    {
        public SaleReportMainView()
        {
            InitializeComponent();
        }
    }
}
