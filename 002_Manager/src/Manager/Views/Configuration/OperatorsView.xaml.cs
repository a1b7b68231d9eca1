namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the operators.
    /// </summary>
    [Export]
    public partial class OperatorsView : UserControl, IView
    {
        public OperatorsView()
        {
            InitializeComponent();
        }
    }
}
