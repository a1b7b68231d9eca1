namespace Manager
{
    /// <summary>
    /// Keys of the menu items other parts add items under.
    /// </summary>
    public static class KnownMenuItem
    {
        public const string Main_Tools = "MAIN_TOOLS";
        public const string Main_Settings = "MAIN_SETTINGS";
        public const string Main_Configuration = "MAIN_CONFIGURATION";
        public const string Main_News = "MAIN_NEWS";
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
        public const string Main_LicenseReservations = "MAIN_LICENSE_RESERVATIONS";
        public const string Main_AssetCheckouts = "MAIN_ASSET_CHECKOUTS";
        public const string Main_Apps = "MAIN_APPS";
        public const string WAITING_LINE_ADD_USER = "WAITING_LINE_ADD_USER";
        public const string WAITING_LINE_LOGIN = "WAITING_LINE_LOGIN";
        public const string WAITING_LINE_MOVE_TOP = "WAITING_LINE_MOVE_TOP";
        public const string WAITING_LINE_MOVE_UP = "WAITING_LINE_MOVE_UP";
        public const string WAITING_LINE_MOVE_DOWN = "WAITING_LINE_MOVE_DOWN";
        public const string WAITING_LINE_MOVE_BOTTOM = "WAITING_LINE_MOVE_BOTTOM";
        public const string WAITING_LINE_REMOVE = "WAITING_LINE_REMOVE";
        public const string Hosts_Allow_Negative = "HOSTS_ALLOW_NEGATIVE";
    }
}
