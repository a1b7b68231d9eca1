using System.ComponentModel.Composition;
using MahApps.Metro.Controls;

namespace Manager.Views
{
    /// <summary>
    /// The shell window: the main view, the flyouts and the overlay content.
    /// </summary>
    [Export(typeof(ShellView))]
    [Export(typeof(IShellView))]
    public partial class ShellView : MetroWindow, IShellView
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
