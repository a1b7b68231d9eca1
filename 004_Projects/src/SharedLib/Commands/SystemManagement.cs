namespace SharedLib.Commands
{
    /// <summary>
    /// System operations run on a host.
    /// </summary>
    public enum SystemManagement
    {
        RegistryImport,
    }
}
