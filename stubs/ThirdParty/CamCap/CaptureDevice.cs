// Stand-in for the CamCap webcam capture library. The camera is a device: this stand-in offers one capture device whose
// frames are blank images of its resolution, so that taking a user's picture runs without a camera.
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CamCap
{
    /// <summary>
    /// A video capture device.
    /// </summary>
    public class CaptureDevice
    {
        public CaptureDevice(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Gets the capture devices of this machine.
        /// </summary>
        public static IList<CaptureDevice> GetDevices()
        {
            return new[] { new CaptureDevice("Camera", 320, 240) };
        }

        /// <summary>
        /// Captures a frame of the device.
        /// </summary>
        public BitmapSource CaptureFrame()
        {
            return BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, new byte[Width * Height * 4], Width * 4);
        }
    }
}
