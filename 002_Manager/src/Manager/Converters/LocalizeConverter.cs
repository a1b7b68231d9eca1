/*
 * Looks up a non-blank string key in the inherited localization service, optionally in upper case,
 * for one-way bindings; ConvertBack always throws.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace Manager.Converters
{
    /// <summary>
    /// Converters for converting a string based on a key from the localization service
    /// </summary>
    public class LocalizeConverter :LocalizingConverterBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = value as string;
            bool isUpper = false;

            // The parameter text must parse as a boolean such as "True"; any other text makes
            // bool.Parse throw. A null, blank or non-string value is returned unchanged.
            if (parameter != null)
                isUpper = bool.Parse(parameter.ToString());

            if (string.IsNullOrWhiteSpace(text) == false)
            {
                return isUpper == false ? Service.Loc(text) : Service.LocUpper(text);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
