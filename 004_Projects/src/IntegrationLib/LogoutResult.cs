namespace IntegrationLib
{
    /// <summary>
    /// Result of a user logout.
    /// </summary>
    public enum LogoutResult
    {
        Ok = 0,
    }
}
