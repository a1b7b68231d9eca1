namespace SharedLib.Management
{
    /// <summary>
    /// External user mappings kept in the shared settings.
    /// </summary>
    public interface IMappingsConfiguration
    {
    }
}
