namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the asset types.
    /// </summary>
    [Export]
    public partial class AssetsTypeEditView : UserControl, IView
    {
        public AssetsTypeEditView()
        {
            InitializeComponent();
        }
    }
}
