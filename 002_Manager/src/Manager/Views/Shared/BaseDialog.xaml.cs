/*
 * Exports a Metro-styled dialog window as non-shared, so every import gets a new window, since a
 * closed WPF window cannot be shown again.
 */
using System.ComponentModel.Composition;

using MahApps.Metro.Controls;

using SharedLib.Views;


namespace Manager.Views
{
    [Export(typeof(BaseDialog))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class BaseDialog : MetroWindow, IClosableView
    {
        public BaseDialog()
        {
            InitializeComponent();
        }
    }
}
