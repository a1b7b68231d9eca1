namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the user groups.
    /// </summary>
    [Export]
    public partial class UserGroupsView : UserControl, IView
    {
        public UserGroupsView()
        {
            InitializeComponent();
        }
    }
}
