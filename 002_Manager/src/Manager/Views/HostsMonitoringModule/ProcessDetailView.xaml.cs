namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProcessDetailView : UserControl
    {
        public ProcessDetailView()
        {
            InitializeComponent();
        }
    }
}
