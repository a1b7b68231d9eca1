namespace SharedLib
{
    /// <summary>
    /// The kind of application module.
    /// </summary>
    public enum ModuleEnum
    {
        Unknown,
        Client,
        Manager,
        Service,
    }
}
