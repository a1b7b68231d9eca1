namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the host group dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class HostGroupEditView : UserControl, IView
    {
        public HostGroupEditView()
        {
            InitializeComponent();
        }
    }
}
