namespace SharedLib.Commands
{
    /// <summary>
    /// Actions on a running application module.
    /// </summary>
    public enum ModuleManagement
    {
        Restart,
        ApplicationTerminate,
    }
}
