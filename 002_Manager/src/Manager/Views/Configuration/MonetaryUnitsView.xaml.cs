using System.ComponentModel.Composition;
using System.Windows.Controls;
using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// View of the currencies section.
    /// </summary>
    [Export]
    public partial class MonetaryUnitsView : UserControl, IView
    {
        public MonetaryUnitsView()
        {
            InitializeComponent();
        }
    }
}
