using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Manager.Modules
{
    /// <summary>
    /// Views or controls a host remotely: asks the host, through the server, for a session in the mode wanted and shows the
    /// host's screen in the session window until the window closes. The remote-desktop protocol itself is the host's.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RemoteDesktopModule : ModuleBase
    {
        private const int QUALITY = 75;

        public async Task StartAsync(int dispatcherId, bool isViewed)
        {
            var service = CurrentService;
            int sessionId = await service.RemoteDesktopStartAsync(dispatcherId, isViewed);

            var screen = new Image();
            var window = new Window
            {
                Title = Loc(isViewed ? "VIEW" : "CONTROL"),
                Content = screen,
                Width = 1024,
                Height = 640,
                Owner = Application.Current.MainWindow,
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            timer.Tick += async (sender, e) =>
            {
                try
                {
                    var data = await service.HostScreenCaptureAsync(dispatcherId, QUALITY);
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.StreamSource = new MemoryStream(data);
                    image.EndInit();
                    screen.Source = image;
                }
                catch (Exception x)
                {
                    timer.Stop();
                    TraceException(x);
                }
            };

            var closed = new TaskCompletionSource<bool>();
            window.Closed += (sender, e) => closed.TrySetResult(true);
            window.Show();
            timer.Start();
            await closed.Task;
            timer.Stop();

            await service.RemoteDesktopStopAsync(dispatcherId, sessionId);
        }
    }
}
