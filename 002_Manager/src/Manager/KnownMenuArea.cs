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
    }
}
