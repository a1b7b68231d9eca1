namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the report mailing schedule dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ReportScheduleView : UserControl, IView
    {
        public ReportScheduleView()
        {
            InitializeComponent();
        }
    }
}
