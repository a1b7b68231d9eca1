namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the assistance request types.
    /// </summary>
    [Export]
    public partial class AssistanceRequestTypesView : UserControl, IView
    {
        public AssistanceRequestTypesView()
        {
            InitializeComponent();
        }
    }
}
