namespace SharedLib.Plugins
{
    /// <summary>
    /// Configuration of a plugin library.
    /// </summary>
    public interface IPluginConfiguration
    {
        /// <summary>
        /// Gets the file name of the plugin library.
        /// </summary>
        string FileName { get; }
    }
}
