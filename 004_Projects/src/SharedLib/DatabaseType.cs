namespace SharedLib
{
    /// <summary>
    /// The kind of database the server uses.
    /// </summary>
    public enum DatabaseType
    {
    }
}
