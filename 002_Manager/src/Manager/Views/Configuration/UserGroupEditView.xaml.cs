namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the user group dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserGroupEditView : UserControl, IView
    {
        public UserGroupEditView()
        {
            InitializeComponent();
        }
    }
}
