namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// Content of the asset type dialog.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class AssetTypeEditView : UserControl, IView
    {
        public AssetTypeEditView()
        {
            InitializeComponent();
        }
    }
}
