/*
 * Binding converter that turns an HDMI device id into its display name by searching
 * Locator.HdmiDevices. It passes the bound value back unchanged when the value is null or no entry
 * matches.
 */
using Welvinex;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Manager.Converters
{
	public class HdmiDeviceNameConverter : LookUpConverterBase, IValueConverter
	{
		public HdmiDeviceNameConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				int hdmiDeviceId = 0;
				// Text that does not parse leaves the id at 0, so it is then matched against an
				// entry whose value is 0.
				int.TryParse(value.ToString(), out hdmiDeviceId);
				// SingleOrDefault throws if two entries share the id.
				var o = Locator.HdmiDevices.Where(x => x.Value == hdmiDeviceId).SingleOrDefault();
				if (o != null)
				{
					return o.DisplayValue;
				}
			}
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
