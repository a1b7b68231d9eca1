namespace CoreLib
{
    /// <summary>
    /// System error codes.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The system cannot find the file specified.
        /// </summary>
        public const int ERROR_FILE_NOT_FOUND = 2;
    }
}
