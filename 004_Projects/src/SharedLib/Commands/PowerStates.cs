namespace SharedLib.Commands
{
    /// <summary>
    /// Power states a host is asked to take.
    /// </summary>
    public enum PowerStates
    {
        Start,
        Off,
        Restart,
    }
}
