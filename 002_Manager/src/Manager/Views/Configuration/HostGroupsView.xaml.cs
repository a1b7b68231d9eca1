namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the host groups.
    /// </summary>
    [Export]
    public partial class HostGroupsView : UserControl, IView
    {
        public HostGroupsView()
        {
            InitializeComponent();
        }
    }
}
