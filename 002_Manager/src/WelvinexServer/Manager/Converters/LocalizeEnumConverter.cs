/*
 * Binding converter that shows an enum value as localized text, using the resource key from its
 * Localized attribute. Enums without that attribute, and values that are not enums, pass through
 * unchanged.
 */
using CoreLib;
using Welvinex;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Manager.Converters
{
	public class LocalizeEnumConverter : LocalizingConverterBase, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Enum enumVal = value as Enum;
			if (enumVal != null)
			{
				var attribute = enumVal.GetAttributeOfType<Welvinex.LocalizedAttribute>();
				if (attribute != null)
				{
					// A converter parameter of "true" selects upper-case text. Parameter text
					// other than true or false makes bool.Parse throw.
					if (parameter != null && bool.Parse(parameter.ToString()))
					{
						return Service.LocUpper(attribute.ResourceKey);
					}
					return Service.Loc(attribute.ResourceKey);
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
