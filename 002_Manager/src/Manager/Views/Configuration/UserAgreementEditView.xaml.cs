namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the user agreement dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class UserAgreementEditView : UserControl, IView
    {
        public UserAgreementEditView()
        {
            InitializeComponent();
        }
    }
}
