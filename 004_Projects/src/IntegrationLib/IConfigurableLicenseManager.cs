using System.Windows.Controls;

namespace IntegrationLib
{
    /// <summary>
    /// License manager plugin that has settings of its own.
    /// </summary>
    public interface IConfigurableLicenseManager
    {
        /// <summary>
        /// Creates the default settings.
        /// </summary>
        IPluginSettings GetSettingsInstance();

        /// <summary>
        /// Initializes the plugin with its settings.
        /// </summary>
        void Initialize(IPluginSettings settings);

        /// <summary>
        /// Gets the user interface that edits the settings.
        /// </summary>
        UserControl GetConfigurationUI();
    }
}
