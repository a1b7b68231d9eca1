namespace SharedLib
{
    /// <summary>
    /// What a client does after its user logs out.
    /// </summary>
    public enum LogoutAction
    {
        Nothing,
        AskForLog,
        ShellDown,
        ShutDown,
        Reboot,
        Hibernate,
        Standby,
    }
}
