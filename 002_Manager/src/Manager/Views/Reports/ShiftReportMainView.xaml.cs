namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    public partial class ShiftReportMainView : UserControl, IView
    {
        public ShiftReportMainView()
        {
            InitializeComponent();
        }
    }
}
