/*
 * Binding converter that shows a TimeSpan as whole hours and minutes. On the way back, it reads
 * text as a count of seconds.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Manager.Converters
{
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is TimeSpan)
                {
                    TimeSpan ts = (TimeSpan)value;
                    // Hours are total hours, not the hour component. Example: 1 day 2 h 30 m has
                    // TotalHours 26.5, which gives "26h 30m".
                    return string.Format("{0}h {1}m", (int)ts.TotalHours, ts.Minutes);
                }
                else
                    return value;
            }
            catch
            {
                return new TimeSpan();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Example: "90" becomes 00:01:30. Text that is null or does not parse gives a zero
                // TimeSpan.
                return TimeSpan.FromSeconds(double.Parse(value as string));
            }
            catch
            {
                return new TimeSpan();
            }
        }
    }
}
