/*
 * Markup-defined search view that only loads its XAML and is exported to MEF for composition.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    public partial class AdvancedUserSearchView : UserControl, IView
    {
        public AdvancedUserSearchView()
        {
            this.InitializeComponent();
        }
    }
}
