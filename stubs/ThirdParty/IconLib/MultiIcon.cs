// Stands for System.Drawing.IconLib (IconLib, a library that reads the icons of .ico, .exe and .dll files); only the
// members the Manager calls. An .ico file gives one icon with each of its images; a binary gives its associated icon.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace System.Drawing.IconLib
{
    /// <summary>
    /// The icons of a file.
    /// </summary>
    public class MultiIcon : List<SingleIcon>
    {
        public void Load(string fileName)
        {
            Clear();
            var icon = new SingleIcon();
            if (string.Equals(Path.GetExtension(fileName), ".ico", StringComparison.OrdinalIgnoreCase))
            {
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
            }
            else
            {
                icon.Add(new IconImage(Icon.ExtractAssociatedIcon(fileName)));
            }

            Add(icon);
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
