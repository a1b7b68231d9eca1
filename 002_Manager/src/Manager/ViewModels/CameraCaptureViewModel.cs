using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using CamCap;
using Manager.Views;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    /// <summary>
    /// Dialog that takes a picture with a camera.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class CameraCaptureViewModel : DialogViewModelBase<BaseDialog>
    {
        private CaptureDevice selectedDevice;
        private BitmapSource frame;

        [ImportingConstructor]
        public CameraCaptureViewModel(BaseDialog dialog, CameraCaptureView view) : base(dialog)
        {
            dialog.Content = view;
            Devices = CaptureDevice.GetDevices();
            SelectedDevice = Devices.FirstOrDefault();
            CaptureCommand = new SimpleCommand<object, object>(x => SelectedDevice != null, x => Frame = SelectedDevice.CaptureFrame());
        }

        public IList<CaptureDevice> Devices { get; }

        public CaptureDevice SelectedDevice
        {
            get => selectedDevice;
            set => SetProperty(ref selectedDevice, value);
        }

        /// <summary>
        /// Gets the frame captured last.
        /// </summary>
        public BitmapSource Frame
        {
            get => frame;
            private set
            {
                SetProperty(ref frame, value);
                ResetCommands();
            }
        }

        public IExecutionChangedAwareCommand CaptureCommand { get; }

        protected override bool OnCanAcceptCommand(object parameter) => Frame != null;

        /// <summary>
        /// Shows the dialog; gives the accepted frame as PNG.
        /// </summary>
        /// <returns>True when a frame was accepted.</returns>
        public bool CaptureImage(out byte[] image)
        {
            image = null;
            if (ShowDialog() != true)
                return false;

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Frame));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                image = stream.ToArray();
            }

            return true;
        }
    }
}
