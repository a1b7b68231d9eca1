/*
 * Code-behind for a markup-defined control, exported to MEF under its own type so a composition
 * container can supply it.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using Microsoft.Win32;

    [Export(typeof(Manager.Views.LogSideView))]
    public partial class LogSideView : UserControl
    {
        public LogSideView()
        {
            this.InitializeComponent();
        }
    }
}
