namespace Welvinex.DAL
{
    /// <summary>
    /// Kind of change an entity event reports.
    /// </summary>
    public enum EntityEventType
    {
        Added,
        Updated,
        Removed,
        Replaced,
    }
}
