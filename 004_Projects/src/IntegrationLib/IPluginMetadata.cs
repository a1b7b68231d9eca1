namespace IntegrationLib
{
    /// <summary>
    /// Metadata view of plugin exports.
    /// </summary>
    public interface IPluginMetadata
    {
    }
}
