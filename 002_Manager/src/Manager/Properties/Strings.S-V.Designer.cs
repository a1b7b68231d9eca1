namespace Manager.Properties {
    internal partial class Strings {
        
        internal static string SHIFT_ERROR_NOT_ENDING {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_NOT_ENDING", resourceCulture);
            }
        }
        
        internal static string SHIFT_MANAGE {
            get {
                return ResourceManager.GetString("SHIFT_MANAGE", resourceCulture);
            }
        }
        
        internal static string SHIFT_OPTION_DISABLED {
            get {
                return ResourceManager.GetString("SHIFT_OPTION_DISABLED", resourceCulture);
            }
        }
        
        internal static string SHIFT_OPTION_MANDATORY {
            get {
                return ResourceManager.GetString("SHIFT_OPTION_MANDATORY", resourceCulture);
            }
        }
        
        internal static string SHIFT_OPTION_OPTIONAL {
            get {
                return ResourceManager.GetString("SHIFT_OPTION_OPTIONAL", resourceCulture);
            }
        }
        
        internal static string SHIFT_PLURAL {
            get {
                return ResourceManager.GetString("SHIFT_PLURAL", resourceCulture);
            }
        }
        
        internal static string SHIFT_START {
            get {
                return ResourceManager.GetString("SHIFT_START", resourceCulture);
            }
        }
        
        internal static string SHOW {
            get {
                return ResourceManager.GetString("SHOW", resourceCulture);
            }
        }
        
        internal static string SHOW_ACTIVE {
            get {
                return ResourceManager.GetString("SHOW_ACTIVE", resourceCulture);
            }
        }
        
        internal static string SHOW_BANNED_ONLY {
            get {
                return ResourceManager.GetString("SHOW_BANNED_ONLY", resourceCulture);
            }
        }
        
        internal static string SHOW_CHECKED_IN {
            get {
                return ResourceManager.GetString("SHOW_CHECKED_IN", resourceCulture);
            }
        }
        
        internal static string SHOW_CHECKED_OUT {
            get {
                return ResourceManager.GetString("SHOW_CHECKED_OUT", resourceCulture);
            }
        }
        
        internal static string SHOW_DELETED {
            get {
                return ResourceManager.GetString("SHOW_DELETED", resourceCulture);
            }
        }
        
        internal static string SHOW_DEPLETED {
            get {
                return ResourceManager.GetString("SHOW_DEPLETED", resourceCulture);
            }
        }
        
        internal static string SHOW_EXPIRED {
            get {
                return ResourceManager.GetString("SHOW_EXPIRED", resourceCulture);
            }
        }
        
        internal static string SHOW_GUESTS {
            get {
                return ResourceManager.GetString("SHOW_GUESTS", resourceCulture);
            }
        }
        
        internal static string SHOW_GUESTS_ONLY {
            get {
                return ResourceManager.GetString("SHOW_GUESTS_ONLY", resourceCulture);
            }
        }
        
        internal static string SHOW_ONLY {
            get {
                return ResourceManager.GetString("SHOW_ONLY", resourceCulture);
            }
        }
        
        internal static string SHOW_ONLY_LOGGED_IN {
            get {
                return ResourceManager.GetString("SHOW_ONLY_LOGGED_IN", resourceCulture);
            }
        }
        
        internal static string SHOW_VOIDED {
            get {
                return ResourceManager.GetString("SHOW_VOIDED", resourceCulture);
            }
        }
        
        internal static string SIMPLE {
            get {
                return ResourceManager.GetString("SIMPLE", resourceCulture);
            }
        }
        
        internal static string SIZE {
            get {
                return ResourceManager.GetString("SIZE", resourceCulture);
            }
        }
        
        internal static string SLOT {
            get {
                return ResourceManager.GetString("SLOT", resourceCulture);
            }
        }
        
        internal static string SMS_GATEWAY_ENABLE {
            get {
                return ResourceManager.GetString("SMS_GATEWAY_ENABLE", resourceCulture);
            }
        }
        
        internal static string SMS_GATEWAY_PROVIDER {
            get {
                return ResourceManager.GetString("SMS_GATEWAY_PROVIDER", resourceCulture);
            }
        }
        
        internal static string SMS_GATEWAY_URL {
            get {
                return ResourceManager.GetString("SMS_GATEWAY_URL", resourceCulture);
            }
        }
        
        internal static string SMTP_SECURITY {
            get {
                return ResourceManager.GetString("SMTP_SECURITY", resourceCulture);
            }
        }
        
        internal static string SMTP_SECURITY_NONE {
            get {
                return ResourceManager.GetString("SMTP_SECURITY_NONE", resourceCulture);
            }
        }
        
        internal static string SMTP_SECURITY_SSL {
            get {
                return ResourceManager.GetString("SMTP_SECURITY_SSL", resourceCulture);
            }
        }
        
        internal static string SMTP_SECURITY_STARTTLS {
            get {
                return ResourceManager.GetString("SMTP_SECURITY_STARTTLS", resourceCulture);
            }
        }
        
        internal static string SORT_TYPE {
            get {
                return ResourceManager.GetString("SORT_TYPE", resourceCulture);
            }
        }
        
        internal static string SOURCE {
            get {
                return ResourceManager.GetString("SOURCE", resourceCulture);
            }
        }
        
        internal static string SOURCE_PATH {
            get {
                return ResourceManager.GetString("SOURCE_PATH", resourceCulture);
            }
        }
        
        internal static string SPACE_TO_VIEW_ALL_AVAILABLE_HOSTS_HINT {
            get {
                return ResourceManager.GetString("SPACE_TO_VIEW_ALL_AVAILABLE_HOSTS_HINT", resourceCulture);
            }
        }
        
        internal static string START {
            get {
                return ResourceManager.GetString("START", resourceCulture);
            }
        }
        
        internal static string START_CASH {
            get {
                return ResourceManager.GetString("START_CASH", resourceCulture);
            }
        }
        
        internal static string START_DATE {
            get {
                return ResourceManager.GetString("START_DATE", resourceCulture);
            }
        }
        
        internal static string START_NEW_SHIFT {
            get {
                return ResourceManager.GetString("START_NEW_SHIFT", resourceCulture);
            }
        }
        
        internal static string START_TIME {
            get {
                return ResourceManager.GetString("START_TIME", resourceCulture);
            }
        }
        
        internal static string STARTED_BY {
            get {
                return ResourceManager.GetString("STARTED_BY", resourceCulture);
            }
        }
        
        internal static string STATE {
            get {
                return ResourceManager.GetString("STATE", resourceCulture);
            }
        }
        
        internal static string STATS {
            get {
                return ResourceManager.GetString("STATS", resourceCulture);
            }
        }
        
        internal static string STATUS {
            get {
                return ResourceManager.GetString("STATUS", resourceCulture);
            }
        }
        
        internal static string STEP_ACTION_CHARGE {
            get {
                return ResourceManager.GetString("STEP_ACTION_CHARGE", resourceCulture);
            }
        }
        
        internal static string STEP_ACTION_LOOP_TO {
            get {
                return ResourceManager.GetString("STEP_ACTION_LOOP_TO", resourceCulture);
            }
        }
        
        internal static string STOCK {
            get {
                return ResourceManager.GetString("STOCK", resourceCulture);
            }
        }
        
        internal static string STOCK_ALERT_AMMOUNT {
            get {
                return ResourceManager.GetString("STOCK_ALERT_AMMOUNT", resourceCulture);
            }
        }
        
        internal static string STOCK_ALERT_LEVEL {
            get {
                return ResourceManager.GetString("STOCK_ALERT_LEVEL", resourceCulture);
            }
        }
        
        internal static string STOCK_MANAGEMENT {
            get {
                return ResourceManager.GetString("STOCK_MANAGEMENT", resourceCulture);
            }
        }
        
        internal static string STOCK_ON_HAND {
            get {
                return ResourceManager.GetString("STOCK_ON_HAND", resourceCulture);
            }
        }
        
        internal static string STOCK_OPTIONS {
            get {
                return ResourceManager.GetString("STOCK_OPTIONS", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_ADD {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_ADD", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_PLURAL {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_PLURAL", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_REMOVE {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_REMOVE", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_RETURN {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_RETURN", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_SALE {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_SALE", resourceCulture);
            }
        }
        
        internal static string STOCK_TRANSACTION_SET {
            get {
                return ResourceManager.GetString("STOCK_TRANSACTION_SET", resourceCulture);
            }
        }
        
        internal static string STOP {
            get {
                return ResourceManager.GetString("STOP", resourceCulture);
            }
        }
        
        internal static string SUB_TOTAL {
            get {
                return ResourceManager.GetString("SUB_TOTAL", resourceCulture);
            }
        }
        
        internal static string SUCCESS {
            get {
                return ResourceManager.GetString("SUCCESS", resourceCulture);
            }
        }
        
        internal static string SUCCESSFUL {
            get {
                return ResourceManager.GetString("SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string SYSTEM {
            get {
                return ResourceManager.GetString("SYSTEM", resourceCulture);
            }
        }
        
        internal static string TAG {
            get {
                return ResourceManager.GetString("TAG", resourceCulture);
            }
        }
        
        internal static string TARGET {
            get {
                return ResourceManager.GetString("TARGET", resourceCulture);
            }
        }
        
        internal static string TASK {
            get {
                return ResourceManager.GetString("TASK", resourceCulture);
            }
        }
        
        internal static string TASK_JUNCTION {
            get {
                return ResourceManager.GetString("TASK_JUNCTION", resourceCulture);
            }
        }
        
        internal static string TASK_NOTIFICATION {
            get {
                return ResourceManager.GetString("TASK_NOTIFICATION", resourceCulture);
            }
        }
        
        internal static string TASK_PROCESS {
            get {
                return ResourceManager.GetString("TASK_PROCESS", resourceCulture);
            }
        }
        
        internal static string TASK_PROCESS_OPTION_NO_WINDOW {
            get {
                return ResourceManager.GetString("TASK_PROCESS_OPTION_NO_WINDOW", resourceCulture);
            }
        }
        
        internal static string TASK_PROCESS_OPTION_WAIT {
            get {
                return ResourceManager.GetString("TASK_PROCESS_OPTION_WAIT", resourceCulture);
            }
        }
        
        internal static string TASK_SCRIPT {
            get {
                return ResourceManager.GetString("TASK_SCRIPT", resourceCulture);
            }
        }
        
        internal static string TASKS {
            get {
                return ResourceManager.GetString("TASKS", resourceCulture);
            }
        }
        
        internal static string TAX {
            get {
                return ResourceManager.GetString("TAX", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_DEFAULT {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_DEFAULT", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_MAIN {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_MAIN", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_PATENT_SYSTEM {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_PATENT_SYSTEM", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_MINUS_EXPENSES {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_MINUS_EXPENSES", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_TAXATION {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_SIMPLIFIED_SYSTEM_INCOME_TAXATION", resourceCulture);
            }
        }
        
        internal static string TAX_SYSTEM_TYPE_SINGLE_AGRICULTURAL_TAX {
            get {
                return ResourceManager.GetString("TAX_SYSTEM_TYPE_SINGLE_AGRICULTURAL_TAX", resourceCulture);
            }
        }
        
        internal static string TAXES {
            get {
                return ResourceManager.GetString("TAXES", resourceCulture);
            }
        }
        
        internal static string TECHINCAL_SUPPORT {
            get {
                return ResourceManager.GetString("TECHINCAL_SUPPORT", resourceCulture);
            }
        }
        
        internal static string TERMINATE {
            get {
                return ResourceManager.GetString("TERMINATE", resourceCulture);
            }
        }
        
        internal static string TEXT {
            get {
                return ResourceManager.GetString("TEXT", resourceCulture);
            }
        }
        
        internal static string TEXT_OR_HTML {
            get {
                return ResourceManager.GetString("TEXT_OR_HTML", resourceCulture);
            }
        }
        
        internal static string TIME {
            get {
                return ResourceManager.GetString("TIME", resourceCulture);
            }
        }
        
        internal static string TIME_CREDIT_ACTIVE_BY_DEFAULT {
            get {
                return ResourceManager.GetString("TIME_CREDIT_ACTIVE_BY_DEFAULT", resourceCulture);
            }
        }
        
        internal static string TIME_CREDIT_LIMIT {
            get {
                return ResourceManager.GetString("TIME_CREDIT_LIMIT", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT {
            get {
                return ResourceManager.GetString("TIME_LEFT", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT_WARNING_TYPE_AUDIBLE {
            get {
                return ResourceManager.GetString("TIME_LEFT_WARNING_TYPE_AUDIBLE", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT_WARNING_TYPE_MINIMIZE_WINDOWS {
            get {
                return ResourceManager.GetString("TIME_LEFT_WARNING_TYPE_MINIMIZE_WINDOWS", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT_WARNING_TYPE_NONE {
            get {
                return ResourceManager.GetString("TIME_LEFT_WARNING_TYPE_NONE", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT_WARNING_TYPE_VISUAL {
            get {
                return ResourceManager.GetString("TIME_LEFT_WARNING_TYPE_VISUAL", resourceCulture);
            }
        }
        
        internal static string TIME_LEFT_WARNING_TYPE_VISUAL_AND_AUDIBLE {
            get {
                return ResourceManager.GetString("TIME_LEFT_WARNING_TYPE_VISUAL_AND_AUDIBLE", resourceCulture);
            }
        }
        
        internal static string TIME_NOTIFICATION {
            get {
                return ResourceManager.GetString("TIME_NOTIFICATION", resourceCulture);
            }
        }
        
        internal static string TIME_PRODUCTS {
            get {
                return ResourceManager.GetString("TIME_PRODUCTS", resourceCulture);
            }
        }
        
        internal static string TIME_SALE_TAXES {
            get {
                return ResourceManager.GetString("TIME_SALE_TAXES", resourceCulture);
            }
        }
        
        internal static string TIME_SOURCE_CURRENT {
            get {
                return ResourceManager.GetString("TIME_SOURCE_CURRENT", resourceCulture);
            }
        }
        
        internal static string TIME_SOURCE_DEPOSITS {
            get {
                return ResourceManager.GetString("TIME_SOURCE_DEPOSITS", resourceCulture);
            }
        }
        
        internal static string TIME_SOURCE_FIXED_TIME {
            get {
                return ResourceManager.GetString("TIME_SOURCE_FIXED_TIME", resourceCulture);
            }
        }
        
        internal static string TIME_SOURCE_TIME_OFFER {
            get {
                return ResourceManager.GetString("TIME_SOURCE_TIME_OFFER", resourceCulture);
            }
        }
        
        internal static string TITLE {
            get {
                return ResourceManager.GetString("TITLE", resourceCulture);
            }
        }
        
        internal static string TITLE_WIZARD_SERVICE_CONFIGURATION {
            get {
                return ResourceManager.GetString("TITLE_WIZARD_SERVICE_CONFIGURATION", resourceCulture);
            }
        }
        
        internal static string TO {
            get {
                return ResourceManager.GetString("TO", resourceCulture);
            }
        }
        
        internal static string TO_DATE {
            get {
                return ResourceManager.GetString("TO_DATE", resourceCulture);
            }
        }
        
        internal static string TODAY {
            get {
                return ResourceManager.GetString("TODAY", resourceCulture);
            }
        }
        
        internal static string TOOLS {
            get {
                return ResourceManager.GetString("TOOLS", resourceCulture);
            }
        }
        
        internal static string TOTAL {
            get {
                return ResourceManager.GetString("TOTAL", resourceCulture);
            }
        }
        
        internal static string TOTAL_EXECUTIONS {
            get {
                return ResourceManager.GetString("TOTAL_EXECUTIONS", resourceCulture);
            }
        }
        
        internal static string TOTAL_LEFT {
            get {
                return ResourceManager.GetString("TOTAL_LEFT", resourceCulture);
            }
        }
        
        internal static string TOTAL_ON_CURRENT_INVOICES {
            get {
                return ResourceManager.GetString("TOTAL_ON_CURRENT_INVOICES", resourceCulture);
            }
        }
        
        internal static string TOTAL_ON_PREVIOUS_INVOICES {
            get {
                return ResourceManager.GetString("TOTAL_ON_PREVIOUS_INVOICES", resourceCulture);
            }
        }
        
        internal static string TOTAL_PAID {
            get {
                return ResourceManager.GetString("TOTAL_PAID", resourceCulture);
            }
        }
        
        internal static string TOTAL_PRICE {
            get {
                return ResourceManager.GetString("TOTAL_PRICE", resourceCulture);
            }
        }
        
        internal static string TOTAL_TIME {
            get {
                return ResourceManager.GetString("TOTAL_TIME", resourceCulture);
            }
        }
        
        internal static string TOTAL_TRANSACTIONS {
            get {
                return ResourceManager.GetString("TOTAL_TRANSACTIONS", resourceCulture);
            }
        }
        
        internal static string TRANSACTION {
            get {
                return ResourceManager.GetString("TRANSACTION", resourceCulture);
            }
        }
        
        internal static string TRANSACTION_PLURAL {
            get {
                return ResourceManager.GetString("TRANSACTION_PLURAL", resourceCulture);
            }
        }
        
        internal static string TREAT_DEPOSITS_AS_SERVICE {
            get {
                return ResourceManager.GetString("TREAT_DEPOSITS_AS_SERVICE", resourceCulture);
            }
        }
        
        internal static string TURN_OFF {
            get {
                return ResourceManager.GetString("TURN_OFF", resourceCulture);
            }
        }
        
        internal static string TURN_OFF_IDLE_COMPUTERS {
            get {
                return ResourceManager.GetString("TURN_OFF_IDLE_COMPUTERS", resourceCulture);
            }
        }
        
        internal static string TURN_ON {
            get {
                return ResourceManager.GetString("TURN_ON", resourceCulture);
            }
        }
        
        internal static string TYPE {
            get {
                return ResourceManager.GetString("TYPE", resourceCulture);
            }
        }
        
        internal static string UNASSIGN_RFID_CARD {
            get {
                return ResourceManager.GetString("UNASSIGN_RFID_CARD", resourceCulture);
            }
        }
        
        internal static string UNASSIGNED {
            get {
                return ResourceManager.GetString("UNASSIGNED", resourceCulture);
            }
        }
        
        internal static string UNAUTHORIZED_MESSAGE {
            get {
                return ResourceManager.GetString("UNAUTHORIZED_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UNCHECK_ALL {
            get {
                return ResourceManager.GetString("UNCHECK_ALL", resourceCulture);
            }
        }
        
        internal static string UNCHECK_SELECTED {
            get {
                return ResourceManager.GetString("UNCHECK_SELECTED", resourceCulture);
            }
        }
        
        internal static string UNDELETE {
            get {
                return ResourceManager.GetString("UNDELETE", resourceCulture);
            }
        }
        
        internal static string UNINVOICED {
            get {
                return ResourceManager.GetString("UNINVOICED", resourceCulture);
            }
        }
        
        internal static string UNIQUE_IDENTIFIER {
            get {
                return ResourceManager.GetString("UNIQUE_IDENTIFIER", resourceCulture);
            }
        }
        
        internal static string UNIT_OF_MEASURE {
            get {
                return ResourceManager.GetString("UNIT_OF_MEASURE", resourceCulture);
            }
        }
        
        internal static string UNIT_OF_MEASURE_GROUP {
            get {
                return ResourceManager.GetString("UNIT_OF_MEASURE_GROUP", resourceCulture);
            }
        }
        
        internal static string UNIT_POINTS_PRICE {
            get {
                return ResourceManager.GetString("UNIT_POINTS_PRICE", resourceCulture);
            }
        }
        
        internal static string UNIT_PRICE {
            get {
                return ResourceManager.GetString("UNIT_PRICE", resourceCulture);
            }
        }
        
        internal static string UNKNOWN {
            get {
                return ResourceManager.GetString("UNKNOWN", resourceCulture);
            }
        }
        
        internal static string UNLIMITED {
            get {
                return ResourceManager.GetString("UNLIMITED", resourceCulture);
            }
        }
        
        internal static string UNLIMITED_CREDIT {
            get {
                return ResourceManager.GetString("UNLIMITED_CREDIT", resourceCulture);
            }
        }
        
        internal static string UNLOCK {
            get {
                return ResourceManager.GetString("UNLOCK", resourceCulture);
            }
        }
        
        internal static string UNSET {
            get {
                return ResourceManager.GetString("UNSET", resourceCulture);
            }
        }
        
        internal static string UNSPECIFIED {
            get {
                return ResourceManager.GetString("UNSPECIFIED", resourceCulture);
            }
        }
        
        internal static string UPDATE {
            get {
                return ResourceManager.GetString("UPDATE", resourceCulture);
            }
        }
        
        internal static string UPPER_CASE_CHARACTERS {
            get {
                return ResourceManager.GetString("UPPER_CASE_CHARACTERS", resourceCulture);
            }
        }
        
        internal static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        internal static string USAGE {
            get {
                return ResourceManager.GetString("USAGE", resourceCulture);
            }
        }
        
        internal static string USAGE_SESSION {
            get {
                return ResourceManager.GetString("USAGE_SESSION", resourceCulture);
            }
        }
        
        internal static string USE_CREDENTIALS {
            get {
                return ResourceManager.GetString("USE_CREDENTIALS", resourceCulture);
            }
        }
        
        internal static string USER {
            get {
                return ResourceManager.GetString("USER", resourceCulture);
            }
        }
        
        internal static string USER_AGREEMENT_IGNORE_STATE {
            get {
                return ResourceManager.GetString("USER_AGREEMENT_IGNORE_STATE", resourceCulture);
            }
        }
        
        internal static string USER_AGREEMENT_IS_REJECTABLE {
            get {
                return ResourceManager.GetString("USER_AGREEMENT_IS_REJECTABLE", resourceCulture);
            }
        }
        
        internal static string USER_AGREEMENT_TEXT {
            get {
                return ResourceManager.GetString("USER_AGREEMENT_TEXT", resourceCulture);
            }
        }
        
        internal static string USER_AGREEMENTS {
            get {
                return ResourceManager.GetString("USER_AGREEMENTS", resourceCulture);
            }
        }
        
        internal static string USER_ALREADY_LOGGED_IN_ON {
            get {
                return ResourceManager.GetString("USER_ALREADY_LOGGED_IN_ON", resourceCulture);
            }
        }
        
        internal static string USER_DISABLE_EFFECTIVE_UNTILL {
            get {
                return ResourceManager.GetString("USER_DISABLE_EFFECTIVE_UNTILL", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_DESKTOP {
            get {
                return ResourceManager.GetString("USER_FOLDER_DESKTOP", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_DOCUMENTS {
            get {
                return ResourceManager.GetString("USER_FOLDER_DOCUMENTS", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_DOWNLOADS {
            get {
                return ResourceManager.GetString("USER_FOLDER_DOWNLOADS", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_MUSIC {
            get {
                return ResourceManager.GetString("USER_FOLDER_MUSIC", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_PICTURES {
            get {
                return ResourceManager.GetString("USER_FOLDER_PICTURES", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_SAVES {
            get {
                return ResourceManager.GetString("USER_FOLDER_SAVES", resourceCulture);
            }
        }
        
        internal static string USER_FOLDER_VIDEO {
            get {
                return ResourceManager.GetString("USER_FOLDER_VIDEO", resourceCulture);
            }
        }
        
        internal static string USER_GROUP {
            get {
                return ResourceManager.GetString("USER_GROUP", resourceCulture);
            }
        }
        
        internal static string USER_GROUP_USE_TYPE_GUEST_ONLY {
            get {
                return ResourceManager.GetString("USER_GROUP_USE_TYPE_GUEST_ONLY", resourceCulture);
            }
        }
        
        internal static string USER_GROUP_USE_TYPE_MEMBERS_AND_GUEST {
            get {
                return ResourceManager.GetString("USER_GROUP_USE_TYPE_MEMBERS_AND_GUEST", resourceCulture);
            }
        }
        
        internal static string USER_GROUP_USE_TYPE_MEMBERS_ONLY {
            get {
                return ResourceManager.GetString("USER_GROUP_USE_TYPE_MEMBERS_ONLY", resourceCulture);
            }
        }
        
        internal static string USER_GROUPS {
            get {
                return ResourceManager.GetString("USER_GROUPS", resourceCulture);
            }
        }
        
        internal static string USER_ID {
            get {
                return ResourceManager.GetString("USER_ID", resourceCulture);
            }
        }
        
        internal static string USER_PLURAL {
            get {
                return ResourceManager.GetString("USER_PLURAL", resourceCulture);
            }
        }
        
        internal static string USER_PRICE {
            get {
                return ResourceManager.GetString("USER_PRICE", resourceCulture);
            }
        }
        
        internal static string USER_ROLE {
            get {
                return ResourceManager.GetString("USER_ROLE", resourceCulture);
            }
        }
        
        internal static string USER_STATS_MEMBER_FOR {
            get {
                return ResourceManager.GetString("USER_STATS_MEMBER_FOR", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_DEPOSITS {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_DEPOSITS", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_FIXED_TIME_SPENDING {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_FIXED_TIME_SPENDING", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_POINTS_EARNED {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_POINTS_EARNED", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_POINTS_REDEEMED {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_POINTS_REDEEMED", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_PRODUCT_SPENDING {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_PRODUCT_SPENDING", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_SESSION_SPENDING {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_SESSION_SPENDING", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_SESSION_TIME {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_SESSION_TIME", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_SESSIONS {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_SESSIONS", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_SPENT {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_SPENT", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_TIME_PRODUCT_SPENDING {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_TIME_PRODUCT_SPENDING", resourceCulture);
            }
        }
        
        internal static string USER_STATS_TOTAL_WITHDRAWALS {
            get {
                return ResourceManager.GetString("USER_STATS_TOTAL_WITHDRAWALS", resourceCulture);
            }
        }
        
        internal static string USER_TYPE {
            get {
                return ResourceManager.GetString("USER_TYPE", resourceCulture);
            }
        }
        
        internal static string USER_TYPE_GUEST {
            get {
                return ResourceManager.GetString("USER_TYPE_GUEST", resourceCulture);
            }
        }
        
        internal static string USER_TYPE_GUEST_PLURAL {
            get {
                return ResourceManager.GetString("USER_TYPE_GUEST_PLURAL", resourceCulture);
            }
        }
        
        internal static string USER_TYPE_MEMBER {
            get {
                return ResourceManager.GetString("USER_TYPE_MEMBER", resourceCulture);
            }
        }
        
        internal static string USER_TYPE_MEMBER_PLURAL {
            get {
                return ResourceManager.GetString("USER_TYPE_MEMBER_PLURAL", resourceCulture);
            }
        }
        
        internal static string USERNAME {
            get {
                return ResourceManager.GetString("USERNAME", resourceCulture);
            }
        }
        
        internal static string VALUE {
            get {
                return ResourceManager.GetString("VALUE", resourceCulture);
            }
        }
        
        internal static string VARIABLES {
            get {
                return ResourceManager.GetString("VARIABLES", resourceCulture);
            }
        }
        
        internal static string VAT_RATES_RU_NONE {
            get {
                return ResourceManager.GetString("VAT_RATES_RU_NONE", resourceCulture);
            }
        }
        
        internal static string VAT_RATES_RU_VAT0 {
            get {
                return ResourceManager.GetString("VAT_RATES_RU_VAT0", resourceCulture);
            }
        }
        
        internal static string VAT_RATES_RU_VAT10 {
            get {
                return ResourceManager.GetString("VAT_RATES_RU_VAT10", resourceCulture);
            }
        }
        
        internal static string VAT_RATES_RU_VAT20 {
            get {
                return ResourceManager.GetString("VAT_RATES_RU_VAT20", resourceCulture);
            }
        }
        
        internal static string VE_BARCODE_IS_REQUIRED {
            get {
                return ResourceManager.GetString("VE_BARCODE_IS_REQUIRED", resourceCulture);
            }
        }
        
        internal static string VE_EMAIL_USED {
            get {
                return ResourceManager.GetString("VE_EMAIL_USED", resourceCulture);
            }
        }
        
        internal static string VE_EMAIL_USED_BY {
            get {
                return ResourceManager.GetString("VE_EMAIL_USED_BY", resourceCulture);
            }
        }
        
        internal static string VE_IDENTIFICATION_USED {
            get {
                return ResourceManager.GetString("VE_IDENTIFICATION_USED", resourceCulture);
            }
        }
        
        internal static string VE_IDENTIFICATION_USED_BY {
            get {
                return ResourceManager.GetString("VE_IDENTIFICATION_USED_BY", resourceCulture);
            }
        }
        
        internal static string VE_INVALID_DATE {
            get {
                return ResourceManager.GetString("VE_INVALID_DATE", resourceCulture);
            }
        }
        
        internal static string VE_INVALID_FILE_PATH {
            get {
                return ResourceManager.GetString("VE_INVALID_FILE_PATH", resourceCulture);
            }
        }
    }
}
