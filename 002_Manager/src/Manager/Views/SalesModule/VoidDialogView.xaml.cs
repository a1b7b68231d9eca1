/*
 * Exports the void dialog view as non-shared, so each import creates a new control with its layout
 * from XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using SharedLib.Views;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class VoidDialogView : UserControl, IView
    {
        public VoidDialogView()
        {
            InitializeComponent();
        }
    }
}
