/*
 * Binding converter that shows a number of seconds as hours and minutes, with a leading minus for
 * negative values.
 */
using Welvinex;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Manager.Converters
{
	public class UserTimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double seconds;
			if (value != null && double.TryParse(value.ToString(), out seconds))
			{
				try
				{
					TimeSpan ts = TimeSpan.FromSeconds(seconds);
					// The sign is written separately because the parts lose it. Example: -1800 s
					// has (int)TotalHours = 0, so only the prefix keeps "-0h 30m". Likewise, -5400
					// s gives "-1h 30m".
					if (ts.TotalSeconds < 0)
					{
						return String.Format("-{0}h {1}m", Math.Abs((int)ts.TotalHours), Math.Abs(ts.Minutes));
					}
					else
					{
						return String.Format("{0}h {1}m", Math.Abs((int)ts.TotalHours), Math.Abs(ts.Minutes));
					}
				}
				catch (OverflowException)
				{
					// Values too large for a TimeSpan show as a question mark.
					return "?";
				}
			}
			else
			{
				// Null or non-numeric input is shown as unlimited.
				return "∞";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
