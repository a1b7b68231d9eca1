namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using SharedLib.Views;
    using Manager.Properties;

    [Export(typeof(ServicesEditView))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ServicesEditView : Window, IClosableView
    {
        /// <summary>
        /// NonShared gives each opening a fresh window, because a closed WPF Window cannot be shown
        /// again.
        /// </summary>
        public ServicesEditView()
        {
            this.InitializeComponent();
            // The options and devices views are shared parts: the next window shows them again.
            Closed += (sender, e) =>
            {
                _options.Content = null;
                _devices.Content = null;
            };
        }
    }
}
