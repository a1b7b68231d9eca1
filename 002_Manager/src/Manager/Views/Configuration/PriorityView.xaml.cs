namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the order in which time products are used.
    /// </summary>
    [Export]
    public partial class PriorityView : UserControl, IView
    {
        public PriorityView()
        {
            InitializeComponent();
        }
    }
}
