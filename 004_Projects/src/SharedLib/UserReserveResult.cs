namespace SharedLib
{
    /// <summary>
    /// Result of reserving a host for a user.
    /// </summary>
    public enum UserReserveResult
    {
        Success,

        /// <summary>
        /// Older name of <see cref="Success"/>.
        /// </summary>
        Ok = Success,
    }
}
