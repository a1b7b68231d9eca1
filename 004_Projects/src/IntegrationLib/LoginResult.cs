namespace IntegrationLib
{
    /// <summary>
    /// Result of a user login.
    /// </summary>
    public enum LoginResult
    {
        Success = 0,
        Ok = Success,
        HostInUse,
        HostInactiveOutOfOrder,
        ReservedGuest,
    }
}
