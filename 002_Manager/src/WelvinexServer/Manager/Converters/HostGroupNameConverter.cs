/*
 * Binding converter that turns a host group id into its display name by searching
 * Locator.HostGroups. It returns the original value when the value is null or nothing matches.
 */
using Welvinex;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Manager.Converters
{
	public class HostGroupNameConverter : LookUpConverterBase, IValueConverter
	{
		public HostGroupNameConverter()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				int hostGroupId = 0;
				// If parsing fails, the id stays 0 and is looked up as 0.
				int.TryParse(value.ToString(), out hostGroupId);
				// Duplicate ids make SingleOrDefault throw.
				var o = Locator.HostGroups.Where(x => x.Value == hostGroupId).SingleOrDefault();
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
