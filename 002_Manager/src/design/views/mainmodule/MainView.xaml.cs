/*
 * Markup-defined main view exported to MEF that stops arrow-key handling on its module items and
 * exposes its binding source through IView.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Input;
    using Welvinex.Shared;
    using Manager.ViewModels;
    using SharedLib.Views;

    [Export]
    public partial class MainView : UserControl, IView
    {
        public MainView()
        {
            this.InitializeComponent();
        }

        private void OnModuleItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs in the tunnelling preview stage, so Key.Down or Key.Up becomes handled before
            // the element acts on it, while Key.Tab gives false and passes on.
            e.Handled = e.Key == Key.Down || e.Key == Key.Up;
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
