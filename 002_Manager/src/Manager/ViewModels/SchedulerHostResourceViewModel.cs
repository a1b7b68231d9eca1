/*
 * Schedule resource for a host, adding an image and a background brush for display.
 */
using Syncfusion.UI.Xaml.Schedule;

namespace Manager.ViewModels
{
    public class SchedulerHostResourceViewModel : Resource
    {
        public System.Windows.Media.ImageSource ResourceImage { get; set; }
        public System.Windows.Media.Brush BackgroundBrush { get; set; }
    }
}
