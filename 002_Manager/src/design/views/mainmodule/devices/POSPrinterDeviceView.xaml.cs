/*
 * Markup-defined printer device view exported to MEF; the code-behind only loads its XAML and adds
 * no logic.
 */
namespace Manager.Views
{
    using Manager.ViewModels;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    public partial class POSPrinterDeviceView : UserControl, IView
    {
        public POSPrinterDeviceView()
        {
            this.InitializeComponent();
        }
    }
}
