namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the tasks and of the client tasks run on each activation.
    /// </summary>
    [Export]
    public partial class TasksView : UserControl, IView
    {
        public TasksView()
        {
            InitializeComponent();
        }
    }
}
