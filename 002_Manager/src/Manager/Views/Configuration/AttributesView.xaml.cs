namespace Manager.Views
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using SharedLib.Views;

    /// <summary>
    /// View of the product attributes.
    /// </summary>
    [Export]
    public partial class AttributesView : UserControl, IView
    {
        public AttributesView()
        {
            InitializeComponent();
        }
    }
}
