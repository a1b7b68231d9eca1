using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CoreLib.Imaging
{
    /// <summary>
    /// Loads, scales and encodes images, and picks icons from icon and binary files.
    /// </summary>
    public static class Imaging
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int PickIconDlg(IntPtr hwnd, StringBuilder pszIconPath, int cchIconPath, ref int piIconIndex);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        /// <summary>
        /// Makes an image of the encoded data, scaled down to fit the size; stretched to the size when <paramref name="stretch"/> is true.
        /// </summary>
        public static ImageSource CreateImage(byte[] data, int width, int height, bool stretch)
        {
            BitmapSource source = BitmapImageFromByte(data);
            double scaleX = (double)width / source.PixelWidth, scaleY = (double)height / source.PixelHeight;
            if (!stretch)
                scaleX = scaleY = Math.Min(1, Math.Min(scaleX, scaleY));
            var image = new TransformedBitmap(source, new ScaleTransform(scaleX, scaleY));
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Encodes the image in the format that the extension names (.png, .bmp, .gif, .tif; else jpeg).
        /// </summary>
        public static byte[] GetEncodedImageData(ImageSource image, string preferredFormat)
        {
            BitmapEncoder encoder;
            switch (preferredFormat?.ToLowerInvariant())
            {
                case ".png": encoder = new PngBitmapEncoder(); break;
                case ".bmp": encoder = new BmpBitmapEncoder(); break;
                case ".gif": encoder = new GifBitmapEncoder(); break;
                case ".tif": case ".tiff": encoder = new TiffBitmapEncoder(); break;
                default: encoder = new JpegBitmapEncoder(); break;
            }

            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes the image data.
        /// </summary>
        public static BitmapImage BitmapImageFromByte(byte[] data)
        {
            var image = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }

            image.Freeze();
            return image;
        }

        /// <summary>
        /// Reads an image file as png data.
        /// </summary>
        public static byte[] LoadImageData(string fileName)
        {
            return GetEncodedImageData(BitmapImageFromByte(File.ReadAllBytes(fileName)), ".png");
        }

        /// <summary>
        /// Gets the number of icons in an icon or binary file.
        /// </summary>
        public static int GetIconsCount(string fileName)
        {
            return ExtractIconEx(fileName, -1, null, null, 0);
        }

        /// <summary>
        /// Shows the system's icon picker on the file; returns 0 when the operator cancels.
        /// </summary>
        public static int PickIcon(IntPtr hwnd, int size, string fileName, ref int index)
        {
            var path = new StringBuilder(fileName, Math.Max(size, 260));
            return PickIconDlg(hwnd, path, path.Capacity, ref index);
        }
    }
}
