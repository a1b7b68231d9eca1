namespace SharedLib.Commands
{
    /// <summary>
    /// Operations a host runs on its system, sent with <see cref="CommandType.SystemOperation"/>.
    /// </summary>
    public enum SystemOperations
    {
        ProcessStart,
        ProcessGetList,
        ScreenCapture,
        RemoteDesktopStart,
        RemoteDesktopStop,
    }
}
