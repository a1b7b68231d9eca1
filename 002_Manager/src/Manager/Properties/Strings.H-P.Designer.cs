namespace Manager.Properties
{
    internal partial class Strings
    {
        internal static string HEADER_EMAIL_SMTP_ENABLE_TLS_SSL => ResourceManager.GetString("HEADER_EMAIL_SMTP_ENABLE_TLS_SSL", resourceCulture);

        internal static string HEADER_EMAIL_SMTP_HOST => ResourceManager.GetString("HEADER_EMAIL_SMTP_HOST", resourceCulture);

        internal static string HEADER_EMAIL_SMTP_PASSWORD => ResourceManager.GetString("HEADER_EMAIL_SMTP_PASSWORD", resourceCulture);

        internal static string HEADER_EMAIL_SMTP_PORT => ResourceManager.GetString("HEADER_EMAIL_SMTP_PORT", resourceCulture);

        internal static string HEADER_EMAIL_SMTP_SETTINGS => ResourceManager.GetString("HEADER_EMAIL_SMTP_SETTINGS", resourceCulture);

        internal static string HEADER_EMAIL_SMTP_USERNAME => ResourceManager.GetString("HEADER_EMAIL_SMTP_USERNAME", resourceCulture);

        internal static string HEADER_ENABLE_AGE_RATING => ResourceManager.GetString("HEADER_ENABLE_AGE_RATING", resourceCulture);

        internal static string HEADER_ENABLE_CLEINT_ORDERING => ResourceManager.GetString("HEADER_ENABLE_CLEINT_ORDERING", resourceCulture);

        internal static string HEADER_ENABLE_CLIENT_REGISTRATION => ResourceManager.GetString("HEADER_ENABLE_CLIENT_REGISTRATION", resourceCulture);

        internal static string HEADER_ENABLE_CONCURRENT_EXECUTION_LIMIT => ResourceManager.GetString("HEADER_ENABLE_CONCURRENT_EXECUTION_LIMIT", resourceCulture);

        internal static string HEADER_ENABLE_LOGOUT_GRACE_PERIOD => ResourceManager.GetString("HEADER_ENABLE_LOGOUT_GRACE_PERIOD", resourceCulture);

        internal static string HEADER_ENABLE_PERSONAL_STORAGE => ResourceManager.GetString("HEADER_ENABLE_PERSONAL_STORAGE", resourceCulture);

        internal static string HEADER_ENABLE_REFILL_GRACE_PERIOD => ResourceManager.GetString("HEADER_ENABLE_REFILL_GRACE_PERIOD", resourceCulture);

        internal static string HEADER_ENABLE_STICKY_SHELL => ResourceManager.GetString("HEADER_ENABLE_STICKY_SHELL", resourceCulture);

        internal static string HEADER_ENABLE_WEB_API => ResourceManager.GetString("HEADER_ENABLE_WEB_API", resourceCulture);

        internal static string HEADER_ENABLE_WEB_PORTAL => ResourceManager.GetString("HEADER_ENABLE_WEB_PORTAL", resourceCulture);

        internal static string HEADER_ENABLE_WEB_REGISTRATION => ResourceManager.GetString("HEADER_ENABLE_WEB_REGISTRATION", resourceCulture);

        internal static string HEADER_ENVIRONMENT_SETTINGS => ResourceManager.GetString("HEADER_ENVIRONMENT_SETTINGS", resourceCulture);

        internal static string HEADER_EVENT_CATEGORY => ResourceManager.GetString("HEADER_EVENT_CATEGORY", resourceCulture);

        internal static string HEADER_EVENT_TYPE => ResourceManager.GetString("HEADER_EVENT_TYPE", resourceCulture);

        internal static string HEADER_EXE_CD_IMAGE_OPTIONS => ResourceManager.GetString("HEADER_EXE_CD_IMAGE_OPTIONS", resourceCulture);

        internal static string HEADER_EXECUTABLE_OPTIONS => ResourceManager.GetString("HEADER_EXECUTABLE_OPTIONS", resourceCulture);

        internal static string HEADER_EXECUTABLE_PARAMETERS => ResourceManager.GetString("HEADER_EXECUTABLE_PARAMETERS", resourceCulture);

        internal static string HEADER_EXECUTE_BATCH_FILES_ON_COMPUTERS => ResourceManager.GetString("HEADER_EXECUTE_BATCH_FILES_ON_COMPUTERS", resourceCulture);

        internal static string HEADER_FILE_SYSTEM_MAPPINGS_SETTINGS => ResourceManager.GetString("HEADER_FILE_SYSTEM_MAPPINGS_SETTINGS", resourceCulture);

        internal static string HEADER_FILE_SYSTEM_SETTINGS => ResourceManager.GetString("HEADER_FILE_SYSTEM_SETTINGS", resourceCulture);

        internal static string HEADER_FILTERED_RESULTS => ResourceManager.GetString("HEADER_FILTERED_RESULTS", resourceCulture);

        internal static string HEADER_FORCE_USER_BALANCE_REPROCESS => ResourceManager.GetString("HEADER_FORCE_USER_BALANCE_REPROCESS", resourceCulture);

        internal static string HEADER_FRIENDLY_CONNECTION_NAME => ResourceManager.GetString("HEADER_FRIENDLY_CONNECTION_NAME", resourceCulture);

        internal static string HEADER_GENERAL_SETTINGS => ResourceManager.GetString("HEADER_GENERAL_SETTINGS", resourceCulture);

        internal static string HEADER_GLOBAL_WAITING_LINE_SETTINGS => ResourceManager.GetString("HEADER_GLOBAL_WAITING_LINE_SETTINGS", resourceCulture);

        internal static string HEADER_GUEST_USE_ALLOWED => ResourceManager.GetString("HEADER_GUEST_USE_ALLOWED", resourceCulture);

        internal static string HEADER_GUEST_USE_ONLY => ResourceManager.GetString("HEADER_GUEST_USE_ONLY", resourceCulture);

        internal static string HEADER_HDMI_DEVICE_SETTINGS => ResourceManager.GetString("HEADER_HDMI_DEVICE_SETTINGS", resourceCulture);

        internal static string HEADER_HIDE_HOST_NUMBER => ResourceManager.GetString("HEADER_HIDE_HOST_NUMBER", resourceCulture);

        internal static string HEADER_HIDE_INCATIVE => ResourceManager.GetString("HEADER_HIDE_INCATIVE", resourceCulture);

        internal static string HEADER_HIDE_LOGOUT_BUTTON => ResourceManager.GetString("HEADER_HIDE_LOGOUT_BUTTON", resourceCulture);

        internal static string HEADER_HIDE_UNMONITORED => ResourceManager.GetString("HEADER_HIDE_UNMONITORED", resourceCulture);

        internal static string HEADER_HOST_GROUP_SETTINGS => ResourceManager.GetString("HEADER_HOST_GROUP_SETTINGS", resourceCulture);

        internal static string HEADER_HOST_LAYOUT_GROUPS => ResourceManager.GetString("HEADER_HOST_LAYOUT_GROUPS", resourceCulture);

        internal static string HEADER_HOSTNAME_IP_PORT => ResourceManager.GetString("HEADER_HOSTNAME_IP_PORT", resourceCulture);

        internal static string HEADER_HOSTS_SETTINGS => ResourceManager.GetString("HEADER_HOSTS_SETTINGS", resourceCulture);

        internal static string HEADER_INTEGRATION_ENABLE => ResourceManager.GetString("HEADER_INTEGRATION_ENABLE", resourceCulture);

        internal static string HEADER_INTEGRATION_PROVIDER_SETTINGS => ResourceManager.GetString("HEADER_INTEGRATION_PROVIDER_SETTINGS", resourceCulture);

        internal static string HEADER_INTEGRATION_SETTINGS => ResourceManager.GetString("HEADER_INTEGRATION_SETTINGS", resourceCulture);

        internal static string HEADER_LAST_VERIFICATION_DATE => ResourceManager.GetString("HEADER_LAST_VERIFICATION_DATE", resourceCulture);

        internal static string HEADER_LICENSE_RESERVATIONS => ResourceManager.GetString("HEADER_LICENSE_RESERVATIONS", resourceCulture);

        internal static string HEADER_LOGIN => ResourceManager.GetString("HEADER_LOGIN", resourceCulture);

        internal static string HEADER_LOGOUT_DISCONNECTED_CLIENTS_ENABLE => ResourceManager.GetString("HEADER_LOGOUT_DISCONNECTED_CLIENTS_ENABLE", resourceCulture);

        internal static string HEADER_MANAGER_BIND_PORT => ResourceManager.GetString("HEADER_MANAGER_BIND_PORT", resourceCulture);

        internal static string HEADER_MANAGER_PASSWORD => ResourceManager.GetString("HEADER_MANAGER_PASSWORD", resourceCulture);

        internal static string HEADER_MANUAL_CONFIGURATION => ResourceManager.GetString("HEADER_MANUAL_CONFIGURATION", resourceCulture);

        internal static string HEADER_MESSAGE_FILTER => ResourceManager.GetString("HEADER_MESSAGE_FILTER", resourceCulture);

        internal static string HEADER_MISC_SETTINGS => ResourceManager.GetString("HEADER_MISC_SETTINGS", resourceCulture);

        internal static string HEADER_MONITORED_ON_TOP => ResourceManager.GetString("HEADER_MONITORED_ON_TOP", resourceCulture);

        internal static string HEADER_MOUNT_POINT => ResourceManager.GetString("HEADER_MOUNT_POINT", resourceCulture);

        internal static string HEADER_MULTICAST_IP_ADDRESS => ResourceManager.GetString("HEADER_MULTICAST_IP_ADDRESS", resourceCulture);

        internal static string HEADER_MULTICAST_PORT => ResourceManager.GetString("HEADER_MULTICAST_PORT", resourceCulture);

        internal static string HEADER_MULTICAST_TTL => ResourceManager.GetString("HEADER_MULTICAST_TTL", resourceCulture);

        internal static string HEADER_NETWORK_SETTINGS_INTERFACE => ResourceManager.GetString("HEADER_NETWORK_SETTINGS_INTERFACE", resourceCulture);

        internal static string HEADER_NETWORK_SETTINGS_MULTICAST => ResourceManager.GetString("HEADER_NETWORK_SETTINGS_MULTICAST", resourceCulture);

        internal static string HEADER_NO_ACTIVE_SHIFT => ResourceManager.GetString("HEADER_NO_ACTIVE_SHIFT", resourceCulture);

        internal static string HEADER_NO_ACTIVE_SHIFT_OPTIONAL_TIP => ResourceManager.GetString("HEADER_NO_ACTIVE_SHIFT_OPTIONAL_TIP", resourceCulture);

        internal static string HEADER_NO_ACTIVE_SHIFT_TIP => ResourceManager.GetString("HEADER_NO_ACTIVE_SHIFT_TIP", resourceCulture);

        internal static string HEADER_OPERATORS_SETTINGS => ResourceManager.GetString("HEADER_OPERATORS_SETTINGS", resourceCulture);

        internal static string HEADER_OTHER_SHIFT_EXIST => ResourceManager.GetString("HEADER_OTHER_SHIFT_EXIST", resourceCulture);

        internal static string HEADER_OTHER_SHIFT_EXIST_TIP => ResourceManager.GetString("HEADER_OTHER_SHIFT_EXIST_TIP", resourceCulture);

        internal static string HEADER_PLUGIN_LIBRARIES => ResourceManager.GetString("HEADER_PLUGIN_LIBRARIES", resourceCulture);

        internal static string HEADER_PLUGINS_SETTINGS => ResourceManager.GetString("HEADER_PLUGINS_SETTINGS", resourceCulture);

        internal static string HEADER_PORT_NUMBER => ResourceManager.GetString("HEADER_PORT_NUMBER", resourceCulture);

        internal static string HEADER_POWER_SAVING => ResourceManager.GetString("HEADER_POWER_SAVING", resourceCulture);

        internal static string HEADER_QUICK_FILTER => ResourceManager.GetString("HEADER_QUICK_FILTER", resourceCulture);

        internal static string HEADER_READ_ONLY => ResourceManager.GetString("HEADER_READ_ONLY", resourceCulture);

        internal static string HEADER_REDIRECT_USER_FOLDERS => ResourceManager.GetString("HEADER_REDIRECT_USER_FOLDERS", resourceCulture);

        internal static string HEADER_REFILL_GRACE_PERIOD => ResourceManager.GetString("HEADER_REFILL_GRACE_PERIOD", resourceCulture);

        internal static string HEADER_REFILL_GRACE_PERIOD_TIME => ResourceManager.GetString("HEADER_REFILL_GRACE_PERIOD_TIME", resourceCulture);

        internal static string HEADER_REGISTER_SETTINGS => ResourceManager.GetString("HEADER_REGISTER_SETTINGS", resourceCulture);

        internal static string HEADER_REGISTERED_ONLY => ResourceManager.GetString("HEADER_REGISTERED_ONLY", resourceCulture);

        internal static string HEADER_REMOVE_USER_FROM_ALL_WAITING_LINES => ResourceManager.GetString("HEADER_REMOVE_USER_FROM_ALL_WAITING_LINES", resourceCulture);

        internal static string HEADER_RESTORE_HOSTNAMES => ResourceManager.GetString("HEADER_RESTORE_HOSTNAMES", resourceCulture);

        internal static string HEADER_SECURITTY_PROFILES_SETTINGS => ResourceManager.GetString("HEADER_SECURITTY_PROFILES_SETTINGS", resourceCulture);

        internal static string HEADER_SELECT_DESTINATION_USER_GROUP => ResourceManager.GetString("HEADER_SELECT_DESTINATION_USER_GROUP", resourceCulture);

        internal static string HEADER_SETTINGS_DEFAULT_USER_OPTIONS => ResourceManager.GetString("HEADER_SETTINGS_DEFAULT_USER_OPTIONS", resourceCulture);

        internal static string HEADER_SETTINGS_FINANCIAL => ResourceManager.GetString("HEADER_SETTINGS_FINANCIAL", resourceCulture);

        internal static string HEADER_SETTINGS_LOCALIZATION => ResourceManager.GetString("HEADER_SETTINGS_LOCALIZATION", resourceCulture);

        internal static string HEADER_SETTINGS_NOTIFICATIONS => ResourceManager.GetString("HEADER_SETTINGS_NOTIFICATIONS", resourceCulture);

        internal static string HEADER_SETTINGS_USER_SEARCH_FIELDS => ResourceManager.GetString("HEADER_SETTINGS_USER_SEARCH_FIELDS", resourceCulture);

        internal static string HEADER_SHEL_SKIN_NAME => ResourceManager.GetString("HEADER_SHEL_SKIN_NAME", resourceCulture);

        internal static string HEADER_SHELL_SECURITY_SETTINGS => ResourceManager.GetString("HEADER_SHELL_SECURITY_SETTINGS", resourceCulture);

        internal static string HEADER_SHELL_SETTINGS => ResourceManager.GetString("HEADER_SHELL_SETTINGS", resourceCulture);

        internal static string HEADER_SHIFT_CLOSE => ResourceManager.GetString("HEADER_SHIFT_CLOSE", resourceCulture);

        internal static string HEADER_SHIFT_COUNT => ResourceManager.GetString("HEADER_SHIFT_COUNT", resourceCulture);

        internal static string HEADER_SHIFT_COUNT_TIP => ResourceManager.GetString("HEADER_SHIFT_COUNT_TIP", resourceCulture);

        internal static string HEADER_SHIFT_START_CASH => ResourceManager.GetString("HEADER_SHIFT_START_CASH", resourceCulture);

        internal static string HEADER_SHIFT_START_CASH_TIP => ResourceManager.GetString("HEADER_SHIFT_START_CASH_TIP", resourceCulture);

        internal static string HEADER_SHOW_INACTIVE => ResourceManager.GetString("HEADER_SHOW_INACTIVE", resourceCulture);

        internal static string HEADER_SMS_GATEWAY_SETTINGS => ResourceManager.GetString("HEADER_SMS_GATEWAY_SETTINGS", resourceCulture);

        internal static string HEADER_SORTBY_ATIVE => ResourceManager.GetString("HEADER_SORTBY_ATIVE", resourceCulture);

        internal static string HEADER_SOURCE_PATH => ResourceManager.GetString("HEADER_SOURCE_PATH", resourceCulture);

        internal static string HEADER_STORAGE_SIZE_MEGABYTES => ResourceManager.GetString("HEADER_STORAGE_SIZE_MEGABYTES", resourceCulture);

        internal static string HEADER_SUBSCRIPTION_EXPIRES => ResourceManager.GetString("HEADER_SUBSCRIPTION_EXPIRES", resourceCulture);

        internal static string HEADER_SUBSCRIPTION_SETTINGS => ResourceManager.GetString("HEADER_SUBSCRIPTION_SETTINGS", resourceCulture);

        internal static string HEADER_TASK_NAME => ResourceManager.GetString("HEADER_TASK_NAME", resourceCulture);

        internal static string HEADER_TASK_TYPE => ResourceManager.GetString("HEADER_TASK_TYPE", resourceCulture);

        internal static string HEADER_TERMINATE_PENDING_SESSIONS_ENABLE => ResourceManager.GetString("HEADER_TERMINATE_PENDING_SESSIONS_ENABLE", resourceCulture);

        internal static string HEADER_TIME_LEFT_WARNING => ResourceManager.GetString("HEADER_TIME_LEFT_WARNING", resourceCulture);

        internal static string HEADER_TIME_NOTIFICATION_MESSAGE => ResourceManager.GetString("HEADER_TIME_NOTIFICATION_MESSAGE", resourceCulture);

        internal static string HEADER_TIME_NOTIFICATIONS => ResourceManager.GetString("HEADER_TIME_NOTIFICATIONS", resourceCulture);

        internal static string HEADER_TIMEOUT_SECONDS => ResourceManager.GetString("HEADER_TIMEOUT_SECONDS", resourceCulture);

        internal static string HEADER_TOP_APPLICATION => ResourceManager.GetString("HEADER_TOP_APPLICATION", resourceCulture);

        internal static string HEADER_TOP_EXECUTABLE => ResourceManager.GetString("HEADER_TOP_EXECUTABLE", resourceCulture);

        internal static string HEADER_TOTAL_BANNED_USERS => ResourceManager.GetString("HEADER_TOTAL_BANNED_USERS", resourceCulture);

        internal static string HEADER_TOTAL_LICENSES => ResourceManager.GetString("HEADER_TOTAL_LICENSES", resourceCulture);

        internal static string HEADER_TOTAL_USERS => ResourceManager.GetString("HEADER_TOTAL_USERS", resourceCulture);

        internal static string HEADER_TOTL_DELETED_USERS => ResourceManager.GetString("HEADER_TOTL_DELETED_USERS", resourceCulture);

        internal static string HEADER_TRIAL_EXPIRES => ResourceManager.GetString("HEADER_TRIAL_EXPIRES", resourceCulture);

        internal static string HEADER_USE_COMPRESSION => ResourceManager.GetString("HEADER_USE_COMPRESSION", resourceCulture);

        internal static string HEADER_USED_BY_APPLICATIONS => ResourceManager.GetString("HEADER_USED_BY_APPLICATIONS", resourceCulture);

        internal static string HEADER_USER_DEFAULTS_PATH => ResourceManager.GetString("HEADER_USER_DEFAULTS_PATH", resourceCulture);

        internal static string HEADER_USER_GROUP_USED_FOR => ResourceManager.GetString("HEADER_USER_GROUP_USED_FOR", resourceCulture);

        internal static string HEADER_USER_GROUPS_SETTINGS => ResourceManager.GetString("HEADER_USER_GROUPS_SETTINGS", resourceCulture);

        internal static string HEADER_USER_INFO => ResourceManager.GetString("HEADER_USER_INFO", resourceCulture);

        internal static string HEADER_USER_INFO_REQUIRED => ResourceManager.GetString("HEADER_USER_INFO_REQUIRED", resourceCulture);

        internal static string HEADER_USER_PERMISSIONS => ResourceManager.GetString("HEADER_USER_PERMISSIONS", resourceCulture);

        internal static string HEADER_USER_PLURAL_STATUS => ResourceManager.GetString("HEADER_USER_PLURAL_STATUS", resourceCulture);

        internal static string HEADER_USER_STORAGE_PATH => ResourceManager.GetString("HEADER_USER_STORAGE_PATH", resourceCulture);

        internal static string HEADER_USER_STORAGE_SETTINGS => ResourceManager.GetString("HEADER_USER_STORAGE_SETTINGS", resourceCulture);

        internal static string HEADER_VIRTUAL_MOUNTER_OPTIONS => ResourceManager.GetString("HEADER_VIRTUAL_MOUNTER_OPTIONS", resourceCulture);

        internal static string HEADER_VIRTUAL_MOUNTER_PATH => ResourceManager.GetString("HEADER_VIRTUAL_MOUNTER_PATH", resourceCulture);

        internal static string HEADER_VIRTUAL_MOUNTER_SETTINGS => ResourceManager.GetString("HEADER_VIRTUAL_MOUNTER_SETTINGS", resourceCulture);

        internal static string HEADER_VIRTUAL_MOUNTER_TYPE => ResourceManager.GetString("HEADER_VIRTUAL_MOUNTER_TYPE", resourceCulture);

        internal static string HEADER_VISUAL_OPTIONS => ResourceManager.GetString("HEADER_VISUAL_OPTIONS", resourceCulture);

        internal static string HEADER_WAITING_LINE_ADD => ResourceManager.GetString("HEADER_WAITING_LINE_ADD", resourceCulture);

        internal static string HEADER_WAITING_LINE_NEXT_IN_LINE_TIME => ResourceManager.GetString("HEADER_WAITING_LINE_NEXT_IN_LINE_TIME", resourceCulture);

        internal static string HEADER_WAITING_LINE_NEXT_IN_LINE_TIME_ENABLE => ResourceManager.GetString("HEADER_WAITING_LINE_NEXT_IN_LINE_TIME_ENABLE", resourceCulture);

        internal static string HEADER_WAITING_LINE_REMOVE_TIME_ENABLE => ResourceManager.GetString("HEADER_WAITING_LINE_REMOVE_TIME_ENABLE", resourceCulture);

        internal static string HEADER_WAITING_LINES => ResourceManager.GetString("HEADER_WAITING_LINES", resourceCulture);

        internal static string HEADER_WAITING_REMOVE_TIME => ResourceManager.GetString("HEADER_WAITING_REMOVE_TIME", resourceCulture);

        internal static string HEADER_WEB_API_SETTINGS => ResourceManager.GetString("HEADER_WEB_API_SETTINGS", resourceCulture);

        internal static string HEADER_WEB_ENABLE_SSL => ResourceManager.GetString("HEADER_WEB_ENABLE_SSL", resourceCulture);

        internal static string HEADER_WEB_EXTERNAL_HOST => ResourceManager.GetString("HEADER_WEB_EXTERNAL_HOST", resourceCulture);

        internal static string HEADER_WEB_PFX_PASSWORD => ResourceManager.GetString("HEADER_WEB_PFX_PASSWORD", resourceCulture);

        internal static string HEADER_WEB_PFX_PATH => ResourceManager.GetString("HEADER_WEB_PFX_PATH", resourceCulture);

        internal static string HEADER_WEB_SETTINGS => ResourceManager.GetString("HEADER_WEB_SETTINGS", resourceCulture);

        internal static string HEADER_WEB_SSL_PORT => ResourceManager.GetString("HEADER_WEB_SSL_PORT", resourceCulture);

        internal static string HEADER_WITHHOLD_UNPAID_SESSION_DEPOSITS_ENABLE => ResourceManager.GetString("HEADER_WITHHOLD_UNPAID_SESSION_DEPOSITS_ENABLE", resourceCulture);

        internal static string HEIGHT => ResourceManager.GetString("HEIGHT", resourceCulture);

        internal static string HELP => ResourceManager.GetString("HELP", resourceCulture);

        internal static string HELPDESK => ResourceManager.GetString("HELPDESK", resourceCulture);

        internal static string HIDDEN => ResourceManager.GetString("HIDDEN", resourceCulture);

        internal static string HIDE => ResourceManager.GetString("HIDE", resourceCulture);

        internal static string HOLD => ResourceManager.GetString("HOLD", resourceCulture);

        internal static string HOST => ResourceManager.GetString("HOST", resourceCulture);

        internal static string HOST_WELVINEX_NAME => ResourceManager.GetString("HOST_WELVINEX_NAME", resourceCulture);

        internal static string HOST_GROUP => ResourceManager.GetString("HOST_GROUP", resourceCulture);

        internal static string HOST_LAYOUT_GROUP => ResourceManager.GetString("HOST_LAYOUT_GROUP", resourceCulture);

        internal static string HOST_NUMBER => ResourceManager.GetString("HOST_NUMBER", resourceCulture);

        internal static string HOST_TYPE_COMPUTER => ResourceManager.GetString("HOST_TYPE_COMPUTER", resourceCulture);

        internal static string HOST_TYPE_ENDPOINT => ResourceManager.GetString("HOST_TYPE_ENDPOINT", resourceCulture);

        internal static string HOST_USAGE_GRAPH => ResourceManager.GetString("HOST_USAGE_GRAPH", resourceCulture);

        internal static string HOST_WINDOWS_NAME => ResourceManager.GetString("HOST_WINDOWS_NAME", resourceCulture);

        internal static string HOSTNAME => ResourceManager.GetString("HOSTNAME", resourceCulture);

        internal static string HOUR => ResourceManager.GetString("HOUR", resourceCulture);

        internal static string HOUR_PLURAL => ResourceManager.GetString("HOUR_PLURAL", resourceCulture);

        internal static string ICON => ResourceManager.GetString("ICON", resourceCulture);

        internal static string ID => ResourceManager.GetString("ID", resourceCulture);

        internal static string IDENTIFIER_ALREADY_USED => ResourceManager.GetString("IDENTIFIER_ALREADY_USED", resourceCulture);

        internal static string IDENTITY => ResourceManager.GetString("IDENTITY", resourceCulture);

        internal static string IDLE_TIMEOUT => ResourceManager.GetString("IDLE_TIMEOUT", resourceCulture);

        internal static string IMPORT => ResourceManager.GetString("IMPORT", resourceCulture);

        internal static string IN => ResourceManager.GetString("IN", resourceCulture);

        internal static string IN_ORDER => ResourceManager.GetString("IN_ORDER", resourceCulture);

        internal static string IN_REGISTER => ResourceManager.GetString("IN_REGISTER", resourceCulture);

        internal static string IN_USE => ResourceManager.GetString("IN_USE", resourceCulture);

        internal static string INACTIVE => ResourceManager.GetString("INACTIVE", resourceCulture);

        internal static string ITEM_NEW_APP => ResourceManager.GetString("ITEM_NEW_APP", resourceCulture);

        internal static string ITEM_NEW_APP_EXE => ResourceManager.GetString("ITEM_NEW_APP_EXE", resourceCulture);

        internal static string ITEM_NEW_CATEGORY => ResourceManager.GetString("ITEM_NEW_CATEGORY", resourceCulture);

        internal static string ITEM_NEW_DEPLOYMENT => ResourceManager.GetString("ITEM_NEW_DEPLOYMENT", resourceCulture);

        internal static string ITEM_NEW_LICENSE => ResourceManager.GetString("ITEM_NEW_LICENSE", resourceCulture);

        internal static string ITEM_NEW_PERSONAL_FILE => ResourceManager.GetString("ITEM_NEW_PERSONAL_FILE", resourceCulture);

        internal static string LEVEL_HIGH => ResourceManager.GetString("LEVEL_HIGH", resourceCulture);

        internal static string LEVEL_LOW => ResourceManager.GetString("LEVEL_LOW", resourceCulture);

        internal static string LEVEL_MEDIUM => ResourceManager.GetString("LEVEL_MEDIUM", resourceCulture);

        internal static string LEVEL_ULTRA => ResourceManager.GetString("LEVEL_ULTRA", resourceCulture);

        internal static string LIMITED_CREDIT => ResourceManager.GetString("LIMITED_CREDIT", resourceCulture);

        internal static string LOCALHOST => ResourceManager.GetString("LOCALHOST", resourceCulture);

        internal static string LOCK => ResourceManager.GetString("LOCK", resourceCulture);

        internal static string LOGIN => ResourceManager.GetString("LOGIN", resourceCulture);

        internal static string LOGIN_RESULT_HOST_IN_USE => ResourceManager.GetString("LOGIN_RESULT_HOST_IN_USE", resourceCulture);

        internal static string LOGIN_RESULT_RESERVED_GUEST => ResourceManager.GetString("LOGIN_RESULT_RESERVED_GUEST", resourceCulture);

        internal static string LOGOUT => ResourceManager.GetString("LOGOUT", resourceCulture);

        internal static string MAINTENANCE => ResourceManager.GetString("MAINTENANCE", resourceCulture);

        internal static string MANDATORY => ResourceManager.GetString("MANDATORY", resourceCulture);

        internal static string MENU_HEADER_WAITING_LINES => ResourceManager.GetString("MENU_HEADER_WAITING_LINES", resourceCulture);

        internal static string MESSAGE_CLIENT_TERMINATE_ALERT => ResourceManager.GetString("MESSAGE_CLIENT_TERMINATE_ALERT", resourceCulture);

        internal static string MESSAGE_CONFIRM_MULTIPLE_USERS_LOGOUT => ResourceManager.GetString("MESSAGE_CONFIRM_MULTIPLE_USERS_LOGOUT", resourceCulture);

        internal static string MESSAGE_CONFIRM_USER_LOGOUT => ResourceManager.GetString("MESSAGE_CONFIRM_USER_LOGOUT", resourceCulture);

        internal static string MESSAGE_CONFIRM_WAITING_LINE_REMOVE => ResourceManager.GetString("MESSAGE_CONFIRM_WAITING_LINE_REMOVE", resourceCulture);

        internal static string MESSAGE_GETTING_CONFIGURATION => ResourceManager.GetString("MESSAGE_GETTING_CONFIGURATION", resourceCulture);

        internal static string MESSAGE_GUEST_RSERVATION_FAILED_WITH_RESULT => ResourceManager.GetString("MESSAGE_GUEST_RSERVATION_FAILED_WITH_RESULT", resourceCulture);

        internal static string MESSAGE_MODIFICATIONS_DETECTED => ResourceManager.GetString("MESSAGE_MODIFICATIONS_DETECTED", resourceCulture);

        internal static string MESSAGE_PLEASE_WAIT => ResourceManager.GetString("MESSAGE_PLEASE_WAIT", resourceCulture);

        internal static string MESSAGE_SAVE_MODIFICATIONS => ResourceManager.GetString("MESSAGE_SAVE_MODIFICATIONS", resourceCulture);

        internal static string MESSAGE_SETTING_CONFIGURATION => ResourceManager.GetString("MESSAGE_SETTING_CONFIGURATION", resourceCulture);

        internal static string MESSAGE_USERS_LOGGED_IN => ResourceManager.GetString("MESSAGE_USERS_LOGGED_IN", resourceCulture);

        internal static string MESSAGE_USER_CHECKED_OUT_ASSETS_IN_WARNING => ResourceManager.GetString("MESSAGE_USER_CHECKED_OUT_ASSETS_IN_WARNING", resourceCulture);

        internal static string MESSAGE_USER_LOGGED_IN => ResourceManager.GetString("MESSAGE_USER_LOGGED_IN", resourceCulture);

        internal static string MESSAGE_USER_LOGGED_IN_WARNING => ResourceManager.GetString("MESSAGE_USER_LOGGED_IN_WARNING", resourceCulture);

        internal static string MESSAGE_USER_LOGIN_FAILED_WITH_RESULT => ResourceManager.GetString("MESSAGE_USER_LOGIN_FAILED_WITH_RESULT", resourceCulture);

        internal static string MESSAGE_USER_LOGOUT_FAILED_WITH_RESULT => ResourceManager.GetString("MESSAGE_USER_LOGOUT_FAILED_WITH_RESULT", resourceCulture);

        internal static string MESSAGE_WORKING => ResourceManager.GetString("MESSAGE_WORKING", resourceCulture);

        internal static string MH_LOCK_LAYOUT => ResourceManager.GetString("MH_LOCK_LAYOUT", resourceCulture);

        internal static string MH_RESET_BCKGROUND => ResourceManager.GetString("MH_RESET_BCKGROUND", resourceCulture);

        internal static string MH_RESET_LAYOUT => ResourceManager.GetString("MH_RESET_LAYOUT", resourceCulture);

        internal static string MH_SET_BACKGROUND => ResourceManager.GetString("MH_SET_BACKGROUND", resourceCulture);

        internal static string MH_SNAP_TO_GRID => ResourceManager.GetString("MH_SNAP_TO_GRID", resourceCulture);

        internal static string MINUTE_PLURAL => ResourceManager.GetString("MINUTE_PLURAL", resourceCulture);

        internal static string MODULE => ResourceManager.GetString("MODULE", resourceCulture);

        internal static string MODULE_CLIENT => ResourceManager.GetString("MODULE_CLIENT", resourceCulture);

        internal static string MODULE_GLOBAL => ResourceManager.GetString("MODULE_GLOBAL", resourceCulture);

        internal static string MODULE_MANAGER => ResourceManager.GetString("MODULE_MANAGER", resourceCulture);

        internal static string MODULE_NEWS_HEADER => ResourceManager.GetString("MODULE_NEWS_HEADER", resourceCulture);

        internal static string MODULE_REPORTS_SALES_LABEL_DELETED_TIME => ResourceManager.GetString("MODULE_REPORTS_SALES_LABEL_DELETED_TIME", resourceCulture);

        internal static string MODULE_REPORTS_SALES_LABEL_FIXED_TIME => ResourceManager.GetString("MODULE_REPORTS_SALES_LABEL_FIXED_TIME", resourceCulture);

        internal static string MODULE_REPORTS_SALES_LABEL_PRODUCTS => ResourceManager.GetString("MODULE_REPORTS_SALES_LABEL_PRODUCTS", resourceCulture);

        internal static string MODULE_REPORTS_SALES_LABEL_SESSION_TIME => ResourceManager.GetString("MODULE_REPORTS_SALES_LABEL_SESSION_TIME", resourceCulture);

        internal static string MODULE_SERVER => ResourceManager.GetString("MODULE_SERVER", resourceCulture);

        internal static string MOVE => ResourceManager.GetString("MOVE", resourceCulture);

        internal static string MOVE_DOWN => ResourceManager.GetString("MOVE_DOWN", resourceCulture);

        internal static string MOVE_UP => ResourceManager.GetString("MOVE_UP", resourceCulture);

        internal static string NEW => ResourceManager.GetString("NEW", resourceCulture);

        internal static string NONE => ResourceManager.GetString("NONE", resourceCulture);

        internal static string NOTES => ResourceManager.GetString("NOTES", resourceCulture);

        internal static string NO_CREDIT => ResourceManager.GetString("NO_CREDIT", resourceCulture);

        internal static string NUMERIC => ResourceManager.GetString("NUMERIC", resourceCulture);

        internal static string NUMPAD_CLEAR => ResourceManager.GetString("NUMPAD_CLEAR", resourceCulture);

        internal static string NUMPAD_ENTER => ResourceManager.GetString("NUMPAD_ENTER", resourceCulture);

        internal static string OPTIONAL => ResourceManager.GetString("OPTIONAL", resourceCulture);

        internal static string OUT_OF_ORDER => ResourceManager.GetString("OUT_OF_ORDER", resourceCulture);

        internal static string PASSWORD_RECOVERY_METHOD_EMAIL => ResourceManager.GetString("PASSWORD_RECOVERY_METHOD_EMAIL", resourceCulture);

        internal static string PASSWORD_RECOVERY_METHOD_MOBILE_PHONE => ResourceManager.GetString("PASSWORD_RECOVERY_METHOD_MOBILE_PHONE", resourceCulture);

        internal static string PASSWORD_RECOVERY_METHOD_NONE => ResourceManager.GetString("PASSWORD_RECOVERY_METHOD_NONE", resourceCulture);

        internal static string PAY => ResourceManager.GetString("PAY", resourceCulture);

        internal static string PAY_IN_OUT => ResourceManager.GetString("PAY_IN_OUT", resourceCulture);
    }
}
