namespace SharedLib.Plugins
{
    /// <summary>
    /// Configuration of a plugin library.
    /// </summary>
    public interface IPluginConfiguration
    {
    }
}
