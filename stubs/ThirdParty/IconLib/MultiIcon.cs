// Stands for System.Drawing.IconLib (IconLib, a library that reads the icons of .ico, .exe and .dll files); only the
// members the Manager calls. An .ico file gives one icon with each of its images; a binary gives each of its icons with
// its large and small images.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Drawing.IconLib
{
    /// <summary>
    /// The icons of a file.
    /// </summary>
    public class MultiIcon : List<SingleIcon>
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, int nIcons);

        public void Load(string fileName)
        {
            Clear();
            if (string.Equals(Path.GetExtension(fileName), ".ico", StringComparison.OrdinalIgnoreCase))
            {
                var icon = new SingleIcon();
                using (var reader = new BinaryReader(File.OpenRead(fileName)))
                {
                    reader.ReadBytes(4);
                    int count = reader.ReadUInt16();
                    for (int i = 0; i < count; i++)
                    {
                        int width = reader.ReadByte(), height = reader.ReadByte();
                        reader.ReadBytes(14);
                        icon.Add(new IconImage(new Icon(fileName, width == 0 ? 256 : width, height == 0 ? 256 : height)));
                    }
                }

                Add(icon);
                return;
            }

            for (int i = 0, count = ExtractIconEx(fileName, -1, null, null, 0); i < count; i++)
            {
                IntPtr[] large = new IntPtr[1], small = new IntPtr[1];
                ExtractIconEx(fileName, i, large, small, 1);
                var icon = new SingleIcon();
                icon.AddRange(large.Concat(small).Where(x => x != IntPtr.Zero).Select(x => new IconImage(Icon.FromHandle(x))));
                Add(icon);
            }
        }
    }

    /// <summary>
    /// One icon with its images.
    /// </summary>
    public class SingleIcon : List<IconImage>
    {
    }

    /// <summary>
    /// One image of an icon.
    /// </summary>
    public class IconImage
    {
        public IconImage(Icon icon)
        {
            Icon = icon;
            using (var bitmap = icon.ToBitmap())
                PixelFormat = bitmap.PixelFormat;
        }

        public Icon Icon { get; }

        public Size Size => Icon.Size;

        public PixelFormat PixelFormat { get; }
    }
}
