namespace Manager
{
    /// <summary>
    /// Keys of the menu items other parts add items under.
    /// </summary>
    public static class KnownMenuItem
    {
        public const string Main_Tools = "MAIN_TOOLS";
        public const string Main_Settings = "MAIN_SETTINGS";
        public const string Main_Logout = "MAIN_LOGOUT";
        public const string Main_Exit = "MAIN_EXIT";
        public const string Main_Help = "MAIN_HELP";
        public const string Main_About = "MAIN_ABOUT";
        public const string Shift_Root = "SHIFT";
        public const string Shift_Start = "SHIFT_START";
        public const string Shift_End = "SHIFT_END";
        public const string Shift_Manage = "SHIFT_MANAGE";
        public const string Shift_PayInOut = "SHIFT_PAY_IN_OUT";
        public const string Shift_PrintXReport = "SHIFT_PRINT_X_REPORT";
    }
}
