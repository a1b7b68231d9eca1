namespace SharedLib
{
    /// <summary>
    /// Unit a duration is given in.
    /// </summary>
    public enum DurationRange
    {
        Minutes,
        Hours,
        Days,
    }
}
