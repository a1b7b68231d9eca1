namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the operator dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserOperatorEditView : UserControl, IView
    {
        public UserOperatorEditView()
        {
            InitializeComponent();
        }
    }
}
