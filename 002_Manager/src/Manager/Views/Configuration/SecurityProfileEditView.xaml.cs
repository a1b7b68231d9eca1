namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the security profile dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SecurityProfileEditView : UserControl, IView
    {
        public SecurityProfileEditView()
        {
            InitializeComponent();
        }
    }
}
