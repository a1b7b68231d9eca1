namespace Manager
{
    /// <summary>
    /// Keys of the menu areas.
    /// </summary>
    public static class KnownMenuArea
    {
        /// <summary>
        /// The main menu.
        /// </summary>
        public const string MainModule = "MainModule";

        /// <summary>
        /// The waiting line module's menu.
        /// </summary>
        public const string WaitingLine = "WaitingLine";

        /// <summary>
        /// The users module's menu.
        /// </summary>
        public const string UsersModule = "UsersModule";

        /// <summary>
        /// The hosts module's menu.
        /// </summary>
        public const string HostsModule = "HostsModule";
    }
}
