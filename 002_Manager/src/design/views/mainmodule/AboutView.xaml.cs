/*
 * Markup-only view exported to MEF as a NonShared part, so each import or request gets a new
 * instance.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AboutView : UserControl, IView
    {
        public AboutView()
        {
            this.InitializeComponent();
        }
    }
}
