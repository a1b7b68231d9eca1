/*
 * Binding converter that maps a host id to the Number of the matching host entity in
 * Locator.Hosts. It returns a null or unmatched value unchanged.
 */
using SharedLib.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Manager.Converters
{
	public class HostNumberLookUpConverter : LookUpConverterBase, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null)
			{
				int hostId = 0;
				// If parsing fails, the id defaults to 0.
				int.TryParse(value.ToString(), out hostId);
				SelectDisplayViewModel<int, string, Welvinex.DAL.Entities.Host> o = Locator.Hosts.Where(x => x.Value == hostId).SingleOrDefault();
				if (o != null)
				{
					// Returns the entity's Number, not its display text.
					return o.Entity.Number;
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
