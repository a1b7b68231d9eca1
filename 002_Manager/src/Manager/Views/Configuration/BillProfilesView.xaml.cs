using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the bill profiles section.
    /// </summary>
    [Export]
    public partial class BillProfilesView : UserControl, IView
    {
        public BillProfilesView()
        {
            InitializeComponent();
        }
    }
}
