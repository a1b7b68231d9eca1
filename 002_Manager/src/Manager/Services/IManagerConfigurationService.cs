using System;
using SharedLib.Configuration;

namespace Manager.Services
{
    /// <summary>
    /// Reads and saves the Manager's settings file.
    /// </summary>
    public interface IManagerConfigurationService
    {
        /// <summary>
        /// Occurs when the settings have been saved.
        /// </summary>
        event EventHandler<EventArgs> ConfigurationChanged;

        /// <summary>
        /// Gets the settings as the file holds them now.
        /// </summary>
        ManagerConfig Current { get; }

        /// <summary>
        /// Reads the settings, creating the file when there is none.
        /// </summary>
        ManagerConfig GetConfiguration();
    }
}
