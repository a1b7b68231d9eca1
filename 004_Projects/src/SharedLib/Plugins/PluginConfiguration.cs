using System;

namespace SharedLib.Plugins
{
    /// <summary>
    /// Configuration of a plugin library.
    /// </summary>
    [Serializable]
    public class PluginConfiguration : IPluginConfiguration
    {
        /// <summary>
        /// Gets or sets the file name of the plugin library.
        /// </summary>
        public string FileName { get; set; }
    }
}
