namespace SharedLib
{
    /// <summary>
    /// When a client task runs on the host.
    /// </summary>
    public enum ClientTaskActivationType
    {
        Startup,
        Shutdown,
        Login,
        Logout,
        Logoff = Logout,
    }
}
