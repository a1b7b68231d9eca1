/*
 * Markup-defined devices view exported to MEF that opens a navigation link by handing its URI to
 * Process.Start.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Diagnostics;
    using SharedLib.Views;

    [Export]
    public partial class DevicesView : UserControl, IView
    {
        public DevicesView()
        {
            this.InitializeComponent();
        }

        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Passes the absolute form of the link's URI; any exception from the launch is
                // caught and dropped, so the view stays as it was.
                Process.Start(e.Uri.AbsoluteUri);
            }
            catch { }
        }
    }
}
