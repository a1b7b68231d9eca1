// Stand-in for MahApps.Metro.Controls.MetroWindow (MahApps.Metro): a plain WPF window whose overlay blocks input to its
// content while it is shown.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public Task ShowOverlayAsync()
        {
            IsEnabled = false;
            return Task.CompletedTask;
        }

        public Task HideOverlayAsync()
        {
            IsEnabled = true;
            return Task.CompletedTask;
        }
    }
}
