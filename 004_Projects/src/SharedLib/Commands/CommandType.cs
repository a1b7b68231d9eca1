namespace SharedLib.Commands
{
    /// <summary>
    /// The group an operation sent through a message dispatcher belongs to.
    /// </summary>
    public enum CommandType
    {
        Retrieve,
        FileOperation,
        FilesystemOperation,
        DeviceOperation,
        SystemOperation,
        HostBase,
        Sales,
        ManagerToService,
        ServiceToManOperation,
    }
}
