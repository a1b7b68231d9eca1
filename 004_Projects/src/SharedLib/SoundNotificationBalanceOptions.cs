namespace SharedLib
{
    /// <summary>
    /// Users whose logout sounds a notification: any, or only those with a negative balance.
    /// </summary>
    public enum SoundNotificationBalanceOptions
    {
        Any,
        Negative,
    }
}
