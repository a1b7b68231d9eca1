namespace Manager.ViewModels
{
    /// <summary>
    /// State of the connection to the server chosen at log in.
    /// </summary>
    public enum ServerConnectionStates
    {
        Disconnected,
        Connecting,
        Authenticating,
        Connected
    }
}
