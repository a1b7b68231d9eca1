namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the layout groups and the hosts each hides.
    /// </summary>
    [Export]
    public partial class HostLayoutGroupsView : UserControl, IView
    {
        public HostLayoutGroupsView()
        {
            InitializeComponent();
        }
    }
}
