using SharedLib.Plugins;
using Manager.Services;

namespace Manager.Converters
{
    /// <summary>
    /// A base for converters that need to have an easy access to the localization
    /// </summary>
    public abstract class LocalizingConverterBase
    {
        /// <summary>
        /// Inits the base LocalizingConvertor and brings in the LocalizationService
        /// </summary>
        public LocalizingConverterBase()
        {
            // The service is resolved from the MEF container at construction, so the container
            // must be composed before XAML creates any converter; a missing or duplicate export
            // throws here.
            this.Service = ImportComposer.Container.GetExportedValue<ILocalizationService>();
        }

        /// <summary>
        /// The service class for all the localization
        /// </summary>
        public ILocalizationService Service
        {
            get;
            protected set;
        }

    }
}
