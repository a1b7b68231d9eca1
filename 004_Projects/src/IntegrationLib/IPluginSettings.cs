namespace IntegrationLib
{
    /// <summary>
    /// Settings of a plugin.
    /// </summary>
    public interface IPluginSettings
    {
    }
}
