namespace Manager.Properties {
    internal partial class Strings {
        
        internal static string EXECUTABLE_MODE_FREE_TO_PLAY {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_FREE_TO_PLAY", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_FREE_TRIAL {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_FREE_TRIAL", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_GAME {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_GAME", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_MULTIPLAYER {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_MULTIPLAYER", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_ONE_TIME_PURCHASE {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_ONE_TIME_PURCHASE", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_ONLINE {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_ONLINE", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_REQUIRES_SUBSCRIPTION {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_REQUIRES_SUBSCRIPTION", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_SETTINGS {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_SETTINGS", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_SINGLE_PLAYER {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_SINGLE_PLAYER", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_SPLIT_SCREEN_MULTIPLAYER {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_SPLIT_SCREEN_MULTIPLAYER", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_UTILITY {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_UTILITY", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODES {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODES", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_AUTOLAUNCH {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_AUTOLAUNCH", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_IGNORE_CONCURRENT_EXECUTION_LIMIT {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_IGNORE_CONCURRENT_EXECUTION_LIMIT", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_KILL_CHILDREN {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_KILL_CHILDREN", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_MONITOR_CHILDREN {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_MONITOR_CHILDREN", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_MULTIRUN {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_MULTIRUN", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_QUICK_LAUNCH {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_QUICK_LAUNCH", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_OPTION_SHELL_EXECUTE {
            get {
                return ResourceManager.GetString("EXECUTABLE_OPTION_SHELL_EXECUTE", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_PATH {
            get {
                return ResourceManager.GetString("EXECUTABLE_PATH", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_POST_TERMINATION {
            get {
                return ResourceManager.GetString("EXECUTABLE_POST_TERMINATION", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_PRE_DEPLOY {
            get {
                return ResourceManager.GetString("EXECUTABLE_PRE_DEPLOY", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_PRE_LAUNCH {
            get {
                return ResourceManager.GetString("EXECUTABLE_PRE_LAUNCH", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_PRE_LICENSE_MANAGMENT {
            get {
                return ResourceManager.GetString("EXECUTABLE_PRE_LICENSE_MANAGMENT", resourceCulture);
            }
        }
        
        internal static string EXECUTABLES {
            get {
                return ResourceManager.GetString("EXECUTABLES", resourceCulture);
            }
        }
        
        internal static string EXECUTE {
            get {
                return ResourceManager.GetString("EXECUTE", resourceCulture);
            }
        }
        
        internal static string EXIT {
            get {
                return ResourceManager.GetString("EXIT", resourceCulture);
            }
        }
        
        internal static string EXPECTED {
            get {
                return ResourceManager.GetString("EXPECTED", resourceCulture);
            }
        }
        
        internal static string EXPIRATION_DATE_TIME {
            get {
                return ResourceManager.GetString("EXPIRATION_DATE_TIME", resourceCulture);
            }
        }
        
        internal static string EXPIRE_AFTER {
            get {
                return ResourceManager.GetString("EXPIRE_AFTER", resourceCulture);
            }
        }
        
        internal static string EXPIRE_AFTER_DAYS {
            get {
                return ResourceManager.GetString("EXPIRE_AFTER_DAYS", resourceCulture);
            }
        }
        
        internal static string EXPIRE_AT_DATE {
            get {
                return ResourceManager.GetString("EXPIRE_AT_DATE", resourceCulture);
            }
        }
        
        internal static string EXPIRE_AT_DAY_TIME {
            get {
                return ResourceManager.GetString("EXPIRE_AT_DAY_TIME", resourceCulture);
            }
        }
        
        internal static string EXPIRE_AT_LOGOUT {
            get {
                return ResourceManager.GetString("EXPIRE_AT_LOGOUT", resourceCulture);
            }
        }
        
        internal static string EXPIRE_FROM_PURCHASE {
            get {
                return ResourceManager.GetString("EXPIRE_FROM_PURCHASE", resourceCulture);
            }
        }
        
        internal static string EXPIRE_FROM_USE {
            get {
                return ResourceManager.GetString("EXPIRE_FROM_USE", resourceCulture);
            }
        }
        
        internal static string EXPIRED {
            get {
                return ResourceManager.GetString("EXPIRED", resourceCulture);
            }
        }
        
        internal static string EXPIRES {
            get {
                return ResourceManager.GetString("EXPIRES", resourceCulture);
            }
        }
        
        internal static string EXPIRES_AT_LOGOUT {
            get {
                return ResourceManager.GetString("EXPIRES_AT_LOGOUT", resourceCulture);
            }
        }
        
        internal static string EXPORT {
            get {
                return ResourceManager.GetString("EXPORT", resourceCulture);
            }
        }
        
        internal static string EXTENSION {
            get {
                return ResourceManager.GetString("EXTENSION", resourceCulture);
            }
        }
        
        internal static string EXTRAS {
            get {
                return ResourceManager.GetString("EXTRAS", resourceCulture);
            }
        }
        
        internal static string FAILED {
            get {
                return ResourceManager.GetString("FAILED", resourceCulture);
            }
        }
        
        internal static string FEED {
            get {
                return ResourceManager.GetString("FEED", resourceCulture);
            }
        }
        
        internal static string FEEDS {
            get {
                return ResourceManager.GetString("FEEDS", resourceCulture);
            }
        }
        
        internal static string FEMALE {
            get {
                return ResourceManager.GetString("FEMALE", resourceCulture);
            }
        }
        
        internal static string FILE_NAME {
            get {
                return ResourceManager.GetString("FILE_NAME", resourceCulture);
            }
        }
        
        internal static string FILE_PATH {
            get {
                return ResourceManager.GetString("FILE_PATH", resourceCulture);
            }
        }
        
        internal static string FILE_SYSTEM {
            get {
                return ResourceManager.GetString("FILE_SYSTEM", resourceCulture);
            }
        }
        
        internal static string FILES {
            get {
                return ResourceManager.GetString("FILES", resourceCulture);
            }
        }
        
        internal static string FILTER {
            get {
                return ResourceManager.GetString("FILTER", resourceCulture);
            }
        }
        
        internal static string FILTER_BOTTOM {
            get {
                return ResourceManager.GetString("FILTER_BOTTOM", resourceCulture);
            }
        }
        
        internal static string FILTER_DIRECTION {
            get {
                return ResourceManager.GetString("FILTER_DIRECTION", resourceCulture);
            }
        }
        
        internal static string FILTER_TOP {
            get {
                return ResourceManager.GetString("FILTER_TOP", resourceCulture);
            }
        }
        
        internal static string FINISH {
            get {
                return ResourceManager.GetString("FINISH", resourceCulture);
            }
        }
        
        internal static string FIRST_NAME {
            get {
                return ResourceManager.GetString("FIRST_NAME", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_CANNOT_CLOSE_PREVIOUS_DOCUMENT {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_CANNOT_CLOSE_PREVIOUS_DOCUMENT", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_CANNOT_CLOSE_SHIFT {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_CANNOT_CLOSE_SHIFT", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_CANNOT_OPEN_NEW_SHIFT {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_CANNOT_OPEN_NEW_SHIFT", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_CANNOT_PRINT_RECEIPT {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_CANNOT_PRINT_RECEIPT", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_DEPOSIT_MIXED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_DEPOSIT_MIXED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_DEPOSIT_NOT_MATCH_SERVICES {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_DEPOSIT_NOT_MATCH_SERVICES", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_DRIVER_ERROR {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_DRIVER_ERROR", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_MULTIPLE_PAYMENT_METHODS_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_MULTIPLE_PAYMENT_METHODS_NOT_ALLOWED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_MULTIPLE_TAX_SYSTEMS {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_MULTIPLE_TAX_SYSTEMS", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_NO_RECEIPT_ERROR {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_NO_RECEIPT_ERROR", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_NOT_CONNECTED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_PARTIAL_PAYMENT_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_PARTIAL_PAYMENT_NOT_ALLOWED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_PRINTER_ERROR {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_PRINTER_ERROR", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_RECEIPT_GENERATE_ERROR {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_RECEIPT_GENERATE_ERROR", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_SHIFT_CLOSED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_SHIFT_CLOSED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_ERROR_SHIFT_EXPIRED {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_ERROR_SHIFT_EXPIRED", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_NO_PAPER {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_NO_PAPER", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_NON_CLOSED_Z_MESSAGE {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_NON_CLOSED_Z_MESSAGE", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_PRINT_RECEIPT_VERIFICATION {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_PRINT_RECEIPT_VERIFICATION", resourceCulture);
            }
        }
        
        internal static string FISCAL_PRINTER_PRINT_Z_VERIFICATION {
            get {
                return ResourceManager.GetString("FISCAL_PRINTER_PRINT_Z_VERIFICATION", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PAYMENT_TYPE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PAYMENT_TYPE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PRINT_STATUS_FAILED {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PRINT_STATUS_FAILED", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PRINT_STATUS_NONE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PRINT_STATUS_NONE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PRINT_STATUS_OVERRIDE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PRINT_STATUS_OVERRIDE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PRINT_STATUS_PENDING {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PRINT_STATUS_PENDING", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_PRINT_STATUS_PRINTED {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_PRINT_STATUS_PRINTED", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_DEPOSIT {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_DEPOSIT", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_PAY_IN {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_PAY_IN", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_PAY_OUT {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_PAY_OUT", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_SALE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_SALE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_SHIFT_CLOSE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_SHIFT_CLOSE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_SHIFT_OPEN {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_SHIFT_OPEN", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_VOID_DEPOSIT {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_VOID_DEPOSIT", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_VOID_SALE {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_VOID_SALE", resourceCulture);
            }
        }
        
        internal static string FISCAL_RECEIPT_TYPE_WITHDRAW_DEPOIST {
            get {
                return ResourceManager.GetString("FISCAL_RECEIPT_TYPE_WITHDRAW_DEPOIST", resourceCulture);
            }
        }
        
        internal static string FOR_EVERY {
            get {
                return ResourceManager.GetString("FOR_EVERY", resourceCulture);
            }
        }
        
        internal static string FROM {
            get {
                return ResourceManager.GetString("FROM", resourceCulture);
            }
        }
        
        internal static string FROM_DATE {
            get {
                return ResourceManager.GetString("FROM_DATE", resourceCulture);
            }
        }
        
        internal static string FUTURE_PAYMENT_WARNING_MESSAGE {
            get {
                return ResourceManager.GetString("FUTURE_PAYMENT_WARNING_MESSAGE", resourceCulture);
            }
        }
        
        internal static string GENERAL {
            get {
                return ResourceManager.GetString("GENERAL", resourceCulture);
            }
        }
        
        internal static string GLOBAL_TAX_SYSTEM {
            get {
                return ResourceManager.GetString("GLOBAL_TAX_SYSTEM", resourceCulture);
            }
        }
        
        internal static string GLOBAL_TAX_SYSTEM_RUSSIA {
            get {
                return ResourceManager.GetString("GLOBAL_TAX_SYSTEM_RUSSIA", resourceCulture);
            }
        }
        
        internal static string GLOBAL_TAX_SYSTEM_ΝΟΝΕ {
            get {
                return ResourceManager.GetString("GLOBAL_TAX_SYSTEM_ΝΟΝΕ", resourceCulture);
            }
        }
        
        internal static string GO {
            get {
                return ResourceManager.GetString("GO", resourceCulture);
            }
        }
        
        internal static string GRANTED {
            get {
                return ResourceManager.GetString("GRANTED", resourceCulture);
            }
        }
        
        internal static string GRAPHICAL {
            get {
                return ResourceManager.GetString("GRAPHICAL", resourceCulture);
            }
        }
        
        internal static string GROUP {
            get {
                return ResourceManager.GetString("GROUP", resourceCulture);
            }
        }
        
        internal static string GUEST {
            get {
                return ResourceManager.GetString("GUEST", resourceCulture);
            }
        }
        
        internal static string GUEST_CLOSE_AND_LOGIN {
            get {
                return ResourceManager.GetString("GUEST_CLOSE_AND_LOGIN", resourceCulture);
            }
        }
        
        internal static string GUEST_CONFIRM_LOGIN {
            get {
                return ResourceManager.GetString("GUEST_CONFIRM_LOGIN", resourceCulture);
            }
        }
        
        internal static string GUEST_CONTINUE_PREVIOUS {
            get {
                return ResourceManager.GetString("GUEST_CONTINUE_PREVIOUS", resourceCulture);
            }
        }
        
        internal static string GUEST_GROUP {
            get {
                return ResourceManager.GetString("GUEST_GROUP", resourceCulture);
            }
        }
        
        internal static string GUEST_NEW {
            get {
                return ResourceManager.GetString("GUEST_NEW", resourceCulture);
            }
        }
        
        internal static string GUEST_PREVIOUS {
            get {
                return ResourceManager.GetString("GUEST_PREVIOUS", resourceCulture);
            }
        }
        
        internal static string GUEST_SALE {
            get {
                return ResourceManager.GetString("GUEST_SALE", resourceCulture);
            }
        }
        
        internal static string GUESTS_MULTIPLE {
            get {
                return ResourceManager.GetString("GUESTS_MULTIPLE", resourceCulture);
            }
        }
        
        internal static string GUESTS_MULTIPLE_RESERVED_HOSTS {
            get {
                return ResourceManager.GetString("GUESTS_MULTIPLE_RESERVED_HOSTS", resourceCulture);
            }
        }
        
        internal static string GUID {
            get {
                return ResourceManager.GetString("GUID", resourceCulture);
            }
        }
        
        internal static string HDMI_DEVICE {
            get {
                return ResourceManager.GetString("HDMI_DEVICE", resourceCulture);
            }
        }
        
        internal static string HDMI_DEVICE_SERIAL {
            get {
                return ResourceManager.GetString("HDMI_DEVICE_SERIAL", resourceCulture);
            }
        }
        
        internal static string HEADER_ACTIVATION_TYPE {
            get {
                return ResourceManager.GetString("HEADER_ACTIVATION_TYPE", resourceCulture);
            }
        }
        
        internal static string HEADER_APP_GROUP_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_APP_GROUP_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_APPLICATION_FILTER {
            get {
                return ResourceManager.GetString("HEADER_APPLICATION_FILTER", resourceCulture);
            }
        }
        
        internal static string HEADER_ASSET_CHECKOUTS {
            get {
                return ResourceManager.GetString("HEADER_ASSET_CHECKOUTS", resourceCulture);
            }
        }
        
        internal static string HEADER_ASSET_TYPES {
            get {
                return ResourceManager.GetString("HEADER_ASSET_TYPES", resourceCulture);
            }
        }
        
        internal static string HEADER_ASSISTANCE_REQUEST_TYPES {
            get {
                return ResourceManager.GetString("HEADER_ASSISTANCE_REQUEST_TYPES", resourceCulture);
            }
        }
        
        internal static string HEADER_ATTENTION_REQUIRED {
            get {
                return ResourceManager.GetString("HEADER_ATTENTION_REQUIRED", resourceCulture);
            }
        }
        
        internal static string HEADER_ATTRIBUTES_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_ATTRIBUTES_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTHORIZED_HARDWARE_ID {
            get {
                return ResourceManager.GetString("HEADER_AUTHORIZED_HARDWARE_ID", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTO_DISCOVER_CLIENT_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_AUTO_DISCOVER_CLIENT_ENABLE", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTO_DOWNGRADE_CLIENT_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_AUTO_DOWNGRADE_CLIENT_ENABLE", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTO_INVOICE_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_AUTO_INVOICE_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTO_LOGIN_GUESTS_AFTER_DEPOSIT_OR_TIME_SALE {
            get {
                return ResourceManager.GetString("HEADER_AUTO_LOGIN_GUESTS_AFTER_DEPOSIT_OR_TIME_SALE", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTO_UPDATE_CLIENT_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_AUTO_UPDATE_CLIENT_ENABLE", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTOMATIC_RELOGIN_GUESTS {
            get {
                return ResourceManager.GetString("HEADER_AUTOMATIC_RELOGIN_GUESTS", resourceCulture);
            }
        }
        
        internal static string HEADER_AUTOMATIC_RELOGIN_MEMBERS {
            get {
                return ResourceManager.GetString("HEADER_AUTOMATIC_RELOGIN_MEMBERS", resourceCulture);
            }
        }
        
        internal static string HEADER_BIND_IP_ADDRESS {
            get {
                return ResourceManager.GetString("HEADER_BIND_IP_ADDRESS", resourceCulture);
            }
        }
        
        internal static string HEADER_BIND_PORT {
            get {
                return ResourceManager.GetString("HEADER_BIND_PORT", resourceCulture);
            }
        }
        
        internal static string HEADER_BUSINESS_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_BUSINESS_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_CHANGE_YOUR_PASSWORD {
            get {
                return ResourceManager.GetString("HEADER_CHANGE_YOUR_PASSWORD", resourceCulture);
            }
        }
        
        internal static string HEADER_CLIENT_LANGUAGE {
            get {
                return ResourceManager.GetString("HEADER_CLIENT_LANGUAGE", resourceCulture);
            }
        }
        
        internal static string HEADER_CLIENT_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_CLIENT_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_CLIENT_SETTINGS_GENERAL {
            get {
                return ResourceManager.GetString("HEADER_CLIENT_SETTINGS_GENERAL", resourceCulture);
            }
        }
        
        internal static string HEADER_CLIENT_TASKS_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_CLIENT_TASKS_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_CONNECTION_NAME {
            get {
                return ResourceManager.GetString("HEADER_CONNECTION_NAME", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_AUTHENTICATION {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_AUTHENTICATION", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_CONNECTION_STRING {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_CONNECTION_STRING", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_HOSTNAME {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_HOSTNAME", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_NAME {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_NAME", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_PASSWORD {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_PASSWORD", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_PORT {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_PORT", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_TYPE {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_TYPE", resourceCulture);
            }
        }
        
        internal static string HEADER_DATABASE_USERNAME {
            get {
                return ResourceManager.GetString("HEADER_DATABASE_USERNAME", resourceCulture);
            }
        }
        
        internal static string HEADER_DESKTOP_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_DESKTOP_ENABLE", resourceCulture);
            }
        }
        
        internal static string HEADER_DESKTOP_ITEMS_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_DESKTOP_ITEMS_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_DIRECT_ACCESS {
            get {
                return ResourceManager.GetString("HEADER_DIRECT_ACCESS", resourceCulture);
            }
        }
        
        internal static string HEADER_DISABLE_START_MENU {
            get {
                return ResourceManager.GetString("HEADER_DISABLE_START_MENU", resourceCulture);
            }
        }
        
        internal static string HEADER_DISABLE_USER {
            get {
                return ResourceManager.GetString("HEADER_DISABLE_USER", resourceCulture);
            }
        }
        
        internal static string HEADER_DISALLOW_LOGIN_FROM_MANAGER {
            get {
                return ResourceManager.GetString("HEADER_DISALLOW_LOGIN_FROM_MANAGER", resourceCulture);
            }
        }
        
        internal static string HEADER_DISALLOW_MANUAL_LOGIN {
            get {
                return ResourceManager.GetString("HEADER_DISALLOW_MANUAL_LOGIN", resourceCulture);
            }
        }
        
        internal static string HEADER_DISALLOWED_HOST_GROUPS {
            get {
                return ResourceManager.GetString("HEADER_DISALLOWED_HOST_GROUPS", resourceCulture);
            }
        }
        
        internal static string HEADER_DISK_SPACE_ALLOCATE {
            get {
                return ResourceManager.GetString("HEADER_DISK_SPACE_ALLOCATE", resourceCulture);
            }
        }
        
        internal static string HEADER_DISK_SPACE_ALLOCATE_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_DISK_SPACE_ALLOCATE_ENABLE", resourceCulture);
            }
        }
        
        internal static string HEADER_DISK_SPACE_ALLOCATE_SETTINGS {
            get {
                return ResourceManager.GetString("HEADER_DISK_SPACE_ALLOCATE_SETTINGS", resourceCulture);
            }
        }
        
        internal static string HEADER_DISPLAY_LOGOUT_BUTTON {
            get {
                return ResourceManager.GetString("HEADER_DISPLAY_LOGOUT_BUTTON", resourceCulture);
            }
        }
        
        internal static string HEADER_DRIVE_LETTER {
            get {
                return ResourceManager.GetString("HEADER_DRIVE_LETTER", resourceCulture);
            }
        }
        
        internal static string HEADER_DRIVE_TYPE {
            get {
                return ResourceManager.GetString("HEADER_DRIVE_TYPE", resourceCulture);
            }
        }
        
        internal static string HEADER_DSIABLE_DESKTOP_SWITCHING {
            get {
                return ResourceManager.GetString("HEADER_DSIABLE_DESKTOP_SWITCHING", resourceCulture);
            }
        }
        
        internal static string HEADER_EMAIL_REPLY_TO_ADDRESS {
            get {
                return ResourceManager.GetString("HEADER_EMAIL_REPLY_TO_ADDRESS", resourceCulture);
            }
        }
        
        internal static string HEADER_EMAIL_REPORTING {
            get {
                return ResourceManager.GetString("HEADER_EMAIL_REPORTING", resourceCulture);
            }
        }
        
        internal static string HEADER_EMAIL_SMTP_AUTHENTICATION {
            get {
                return ResourceManager.GetString("HEADER_EMAIL_SMTP_AUTHENTICATION", resourceCulture);
            }
        }
        
        internal static string HEADER_EMAIL_SMTP_ENABLE {
            get {
                return ResourceManager.GetString("HEADER_EMAIL_SMTP_ENABLE", resourceCulture);
            }
        }
    }
}
