namespace SharedLib
{
    /// <summary>
    /// What a host does about power saving.
    /// </summary>
    public enum PowerSaveMode
    {
        NoAction,
        NoSleep,
        Sleep,
        ShutDown,
    }
}
