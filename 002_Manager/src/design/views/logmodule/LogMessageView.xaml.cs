/*
 * Code-behind for a control whose layout and bindings live only in its markup.
 */
namespace Manager.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class LogMessageView : UserControl
    {
        public LogMessageView()
        {
            this.InitializeComponent();
        }
    }
}
