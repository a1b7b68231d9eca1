namespace SharedLib
{
    /// <summary>
    /// Kind of log message.
    /// </summary>
    public enum EventTypes
    {
        Information,
        Warning,
        Error,
    }
}
