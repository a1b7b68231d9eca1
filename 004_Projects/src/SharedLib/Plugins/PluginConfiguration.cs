using System;

namespace SharedLib.Plugins
{
    /// <summary>
    /// Configuration of a plugin library.
    /// </summary>
    [Serializable]
    public class PluginConfiguration : IPluginConfiguration
    {
        /// <inheritdoc />
        public string FileName { get; set; }
    }
}
