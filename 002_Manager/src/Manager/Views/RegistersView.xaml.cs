namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the register list.
    /// </summary>
    [Export]
    public partial class RegistersView : UserControl, IView
    {
        public RegistersView()
        {
            InitializeComponent();
        }
    }
}
