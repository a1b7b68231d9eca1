/*
 * WPF value converter that shows a FileAttributes value as four characters in the order read-only,
 * archive, hidden, system, with a dash for each flag that is not set; converting back is not
 * supported.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Globalization;

namespace Manager.Converters
{
    public class FileAttributesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fa = (FileAttributes)value;
            // Example: ReadOnly | Hidden gives "r-h-". A null value makes the cast above throw.
            return String.Format("{0}{1}{2}{3}", 
                fa.HasFlag(FileAttributes.ReadOnly) ? "r" : "-",
                fa.HasFlag(FileAttributes.Archive) ? "a" : "-",
                fa.HasFlag(FileAttributes.Hidden) ? "h" : "-",
                fa.HasFlag(FileAttributes.System) ? "s" : "-");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
