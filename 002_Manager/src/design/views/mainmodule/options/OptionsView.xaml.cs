/*
 * Markup-defined options view exported to MEF whose IView.DataContext passes straight through to
 * the element's own DataContext, so callers using the interface set its binding source.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using SharedLib.Views;

    [Export]
    public partial class OptionsView : UserControl, IView
    {
        public OptionsView()
        {
            this.InitializeComponent();
        }

        #region IView Implementation

        object IView.DataContext
        {
            get => base.DataContext;
            set => base.DataContext = value;
        }

        #endregion
    }
}
