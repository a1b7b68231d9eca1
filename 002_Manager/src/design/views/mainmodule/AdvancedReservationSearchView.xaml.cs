/*
 * Markup-defined search view exported to MEF with the default creation policy.
 */
namespace Manager.Views
{
    using Manager.Controls;    
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using Welvinex.Web.Api.Models;
    using SharedLib.Views;
    using Manager.ViewModels;
    using WPFLocalizeExtension.Engine;

    [Export]
    public partial class AdvancedReservationSearchView : UserControl, IView
    {
        public AdvancedReservationSearchView()
        {
            // Builds the element tree from the compiled markup, so named elements exist only after
            // this call.
            this.InitializeComponent();
        }
    }
}
