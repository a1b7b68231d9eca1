namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the assistance request type dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AssistanceRequestTypeEditView : UserControl, IView
    {
        public AssistanceRequestTypeEditView()
        {
            InitializeComponent();
        }
    }
}
