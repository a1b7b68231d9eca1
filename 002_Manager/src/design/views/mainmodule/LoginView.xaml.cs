/*
 * Markup-defined login view exported to MEF; code that holds it only as an IView can still set its
 * binding source.
 */
namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using Manager.ViewModels;
    using SharedLib.Views;

    [Export]
    public partial class LoginView : UserControl, IView
    {
        public LoginView()
        {
            this.InitializeComponent();
        }

        #region IView Implementation

        /// <summary>
        /// Forwards to the inherited DataContext, so a value set through the interface becomes the
        /// element's binding source.
        /// </summary>
        object IView.DataContext
        {
            get => base.DataContext;
            set => base.DataContext = value;
        }

        #endregion
    }
}
