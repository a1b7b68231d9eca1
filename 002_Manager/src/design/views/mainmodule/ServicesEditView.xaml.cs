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
        public ServicesEditView()
        {
            this.InitializeComponent();
        }
    }
}
