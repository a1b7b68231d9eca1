// Stand-in for WPFLocalizeExtension.Engine.LocalizeDictionary (WPFLocalizeExtension): the application's localization
// entry point; it looks keys up through its default provider.
using System.Globalization;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private LocalizeDictionary()
        {
            DefaultProvider = ResxLocalizationProvider.Instance;
        }

        public static LocalizeDictionary Instance => instance;

        public ILocalizationProvider DefaultProvider { get; set; }

        /// <summary>
        /// Gets the object of a key of the form "Assembly:Dictionary:Key" in the culture, null when there is none.
        /// </summary>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            return DefaultProvider?.GetLocalizedObject(key, target, culture);
        }
    }
}
