using SharedLib.Views;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;

namespace Manager.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OpenOrdersView : UserControl, IView
    {
        public OpenOrdersView()
        {
            InitializeComponent();
        }

        private void OnItemPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A button of the item selects the item, whose order the order dialog's actions then take.
            ((ListBoxItem)sender).IsSelected = true;
        }
    }
}
