namespace Manager.Properties {
    internal partial class Strings {

        internal static string QUESTION_PRINT_Z_REPORT {
            get {
                return ResourceManager.GetString("QUESTION_PRINT_Z_REPORT", resourceCulture);
            }
        }

        internal static string QUESTION_STOCK_ADD_REMOVE {
            get {
                return ResourceManager.GetString("QUESTION_STOCK_ADD_REMOVE", resourceCulture);
            }
        }

        internal static string QUESTION_STOCK_SET {
            get {
                return ResourceManager.GetString("QUESTION_STOCK_SET", resourceCulture);
            }
        }

        internal static string QUESTION_UPGRADE_MANAGER {
            get {
                return ResourceManager.GetString("QUESTION_UPGRADE_MANAGER", resourceCulture);
            }
        }

        internal static string QUESTION_USER_INFO_RESET {
            get {
                return ResourceManager.GetString("QUESTION_USER_INFO_RESET", resourceCulture);
            }
        }

        internal static string QUESTION_USER_PASSWORD_RESET {
            get {
                return ResourceManager.GetString("QUESTION_USER_PASSWORD_RESET", resourceCulture);
            }
        }

        internal static string QUEUE {
            get {
                return ResourceManager.GetString("QUEUE", resourceCulture);
            }
        }

        internal static string QUEUE_STOP_AND_REMOVE {
            get {
                return ResourceManager.GetString("QUEUE_STOP_AND_REMOVE", resourceCulture);
            }
        }

        internal static string QUEUE_STOP_AND_REMOVE_SELECTED {
            get {
                return ResourceManager.GetString("QUEUE_STOP_AND_REMOVE_SELECTED", resourceCulture);
            }
        }

        internal static string QUIT_APPLICATION {
            get {
                return ResourceManager.GetString("QUIT_APPLICATION", resourceCulture);
            }
        }

        internal static string QUIT_APPLICATION_CONFIRM {
            get {
                return ResourceManager.GetString("QUIT_APPLICATION_CONFIRM", resourceCulture);
            }
        }

        internal static string QUOTA {
            get {
                return ResourceManager.GetString("QUOTA", resourceCulture);
            }
        }

        internal static string RANGE_CUSTOM {
            get {
                return ResourceManager.GetString("RANGE_CUSTOM", resourceCulture);
            }
        }

        internal static string RANGE_DAILY {
            get {
                return ResourceManager.GetString("RANGE_DAILY", resourceCulture);
            }
        }

        internal static string RANGE_MONTHLY {
            get {
                return ResourceManager.GetString("RANGE_MONTHLY", resourceCulture);
            }
        }

        internal static string RANGE_PURCHASE {
            get {
                return ResourceManager.GetString("RANGE_PURCHASE", resourceCulture);
            }
        }

        internal static string RANGE_USE {
            get {
                return ResourceManager.GetString("RANGE_USE", resourceCulture);
            }
        }

        internal static string RANGE_WEEKLY {
            get {
                return ResourceManager.GetString("RANGE_WEEKLY", resourceCulture);
            }
        }

        internal static string RANGE_YEARLY {
            get {
                return ResourceManager.GetString("RANGE_YEARLY", resourceCulture);
            }
        }

        internal static string RATE_STEP_ACTION {
            get {
                return ResourceManager.GetString("RATE_STEP_ACTION", resourceCulture);
            }
        }

        internal static string RATE_STEP_CHARGE {
            get {
                return ResourceManager.GetString("RATE_STEP_CHARGE", resourceCulture);
            }
        }

        internal static string RATE_STEP_MINUTE {
            get {
                return ResourceManager.GetString("RATE_STEP_MINUTE", resourceCulture);
            }
        }

        internal static string RATE_STEP_RATE {
            get {
                return ResourceManager.GetString("RATE_STEP_RATE", resourceCulture);
            }
        }

        internal static string RATE_STEP_TARGET {
            get {
                return ResourceManager.GetString("RATE_STEP_TARGET", resourceCulture);
            }
        }

        internal static string READ_ONLY {
            get {
                return ResourceManager.GetString("READ_ONLY", resourceCulture);
            }
        }

        internal static string READ_PER_SECOND {
            get {
                return ResourceManager.GetString("READ_PER_SECOND", resourceCulture);
            }
        }

        internal static string REASON {
            get {
                return ResourceManager.GetString("REASON", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_CUSTOMER {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_CUSTOMER", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_DATE {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_DATE", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_DEPOSIT_AMOUNT {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_DEPOSIT_AMOUNT", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_DEPOSIT_CURRENT_BALANCE {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_DEPOSIT_CURRENT_BALANCE", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_DEPOSIT_PREVIOUS_BALANCE {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_DEPOSIT_PREVIOUS_BALANCE", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_INVOICE {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_INVOICE", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_LINE_PRODUCT_NAME {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_LINE_PRODUCT_NAME", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_LINE_QUANTITY {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_LINE_QUANTITY", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_LINE_TOTAL {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_LINE_TOTAL", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_LINE_UNIT_PRICE {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_LINE_UNIT_PRICE", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_LINE_VAT {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_LINE_VAT", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_OPERATOR {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_OPERATOR", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_PAYMENTS {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_PAYMENTS", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_REGISTER {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_REGISTER", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_REWARD {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_REWARD", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_SUB_TOTAL {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_SUB_TOTAL", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_TAX {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_TAX", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_TIME {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_TIME", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_TOTAL {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_TOTAL", resourceCulture);
            }
        }

        internal static string RECEIPT_HEADER_WITHDRAW_AMOUNT {
            get {
                return ResourceManager.GetString("RECEIPT_HEADER_WITHDRAW_AMOUNT", resourceCulture);
            }
        }

        internal static string RECURRENCE {
            get {
                return ResourceManager.GetString("RECURRENCE", resourceCulture);
            }
        }

        internal static string REFILL_GRACE_PERIOD {
            get {
                return ResourceManager.GetString("REFILL_GRACE_PERIOD", resourceCulture);
            }
        }

        internal static string REFRESH {
            get {
                return ResourceManager.GetString("REFRESH", resourceCulture);
            }
        }

        internal static string REFRESH_ALL {
            get {
                return ResourceManager.GetString("REFRESH_ALL", resourceCulture);
            }
        }

        internal static string REFRESH_RATE {
            get {
                return ResourceManager.GetString("REFRESH_RATE", resourceCulture);
            }
        }

        internal static string REFUND {
            get {
                return ResourceManager.GetString("REFUND", resourceCulture);
            }
        }

        internal static string REFUND_METHOD {
            get {
                return ResourceManager.GetString("REFUND_METHOD", resourceCulture);
            }
        }

        internal static string REFUND_PLURAL {
            get {
                return ResourceManager.GetString("REFUND_PLURAL", resourceCulture);
            }
        }

        internal static string REFUND_TYPE_CASH {
            get {
                return ResourceManager.GetString("REFUND_TYPE_CASH", resourceCulture);
            }
        }

        internal static string REFUND_TYPE_CREDIT {
            get {
                return ResourceManager.GetString("REFUND_TYPE_CREDIT", resourceCulture);
            }
        }

        internal static string REFUND_TYPE_NONE {
            get {
                return ResourceManager.GetString("REFUND_TYPE_NONE", resourceCulture);
            }
        }

        internal static string REFUND_TYPE_POINTS {
            get {
                return ResourceManager.GetString("REFUND_TYPE_POINTS", resourceCulture);
            }
        }

        internal static string REGISTER {
            get {
                return ResourceManager.GetString("REGISTER", resourceCulture);
            }
        }

        internal static string REGISTER_TRANSACTION_NOTE {
            get {
                return ResourceManager.GetString("REGISTER_TRANSACTION_NOTE", resourceCulture);
            }
        }

        internal static string REGISTER_VERIFICATION_METHOD {
            get {
                return ResourceManager.GetString("REGISTER_VERIFICATION_METHOD", resourceCulture);
            }
        }

        internal static string REGISTER_VERIFICATION_METHOD_EMAIL_ADDRESS {
            get {
                return ResourceManager.GetString("REGISTER_VERIFICATION_METHOD_EMAIL_ADDRESS", resourceCulture);
            }
        }

        internal static string REGISTER_VERIFICATION_METHOD_MOBILE_PHONE {
            get {
                return ResourceManager.GetString("REGISTER_VERIFICATION_METHOD_MOBILE_PHONE", resourceCulture);
            }
        }

        internal static string REGISTER_VERIFICATION_METHOD_NONE {
            get {
                return ResourceManager.GetString("REGISTER_VERIFICATION_METHOD_NONE", resourceCulture);
            }
        }

        internal static string REGISTRY {
            get {
                return ResourceManager.GetString("REGISTRY", resourceCulture);
            }
        }

        internal static string RELEASE_DATE {
            get {
                return ResourceManager.GetString("RELEASE_DATE", resourceCulture);
            }
        }

        internal static string REMOVE {
            get {
                return ResourceManager.GetString("REMOVE", resourceCulture);
            }
        }

        internal static string RENAME {
            get {
                return ResourceManager.GetString("RENAME", resourceCulture);
            }
        }

        internal static string REPEAT {
            get {
                return ResourceManager.GetString("REPEAT", resourceCulture);
            }
        }

        internal static string REPEAT_PASSWORD {
            get {
                return ResourceManager.GetString("REPEAT_PASSWORD", resourceCulture);
            }
        }

        internal static string REPORT_SUBTYPE {
            get {
                return ResourceManager.GetString("REPORT_SUBTYPE", resourceCulture);
            }
        }

        internal static string REPORT_TYPE {
            get {
                return ResourceManager.GetString("REPORT_TYPE", resourceCulture);
            }
        }

        internal static string REPORTS {
            get {
                return ResourceManager.GetString("REPORTS", resourceCulture);
            }
        }

        internal static string REPORTS_APPLICATION_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_APPLICATION_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_APPLICATIONS_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_APPLICATIONS_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_ASSETS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_ASSETS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_FINANCIAL_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_FINANCIAL_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_HOST_USAGE_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_HOST_USAGE_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_INVOICE_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_INVOICE_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_INVOICES_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_INVOICES_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_LICENSE_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_LICENSE_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_LICENSES_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_LICENSES_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_ORDER_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_ORDER_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_ORDERS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_ORDERS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_ORDERS_STATISTICS_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_ORDERS_STATISTICS_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_OVERVIEW_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_OVERVIEW_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_PRODUCT_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_PRODUCT_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_PRODUCTS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_PRODUCTS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_PRODUCTS_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_PRODUCTS_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_REPORT_TYPE_DETAILED {
            get {
                return ResourceManager.GetString("REPORTS_REPORT_TYPE_DETAILED", resourceCulture);
            }
        }

        internal static string REPORTS_REPORT_TYPE_GROUP_BY_USER_GROUP {
            get {
                return ResourceManager.GetString("REPORTS_REPORT_TYPE_GROUP_BY_USER_GROUP", resourceCulture);
            }
        }

        internal static string REPORTS_REPORT_TYPE_SIMPLE {
            get {
                return ResourceManager.GetString("REPORTS_REPORT_TYPE_SIMPLE", resourceCulture);
            }
        }

        internal static string REPORTS_SESSIONS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_SESSIONS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_SHIFTS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_SHIFTS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_STOCK_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_STOCK_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_TOP_USERS_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_TOP_USERS_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_TRANSACTIONS_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_TRANSACTIONS_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_USER_EXPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_USER_EXPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_USER_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_USER_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_USERS_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_USERS_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_Z_LOG_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_Z_LOG_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REPORTS_Z_REPORT_TITLE {
            get {
                return ResourceManager.GetString("REPORTS_Z_REPORT_TITLE", resourceCulture);
            }
        }

        internal static string REQUEST_USER_INFO_INPUT {
            get {
                return ResourceManager.GetString("REQUEST_USER_INFO_INPUT", resourceCulture);
            }
        }

        internal static string REQUEST_USER_INFO_INPUT_BY_DEFAULT {
            get {
                return ResourceManager.GetString("REQUEST_USER_INFO_INPUT_BY_DEFAULT", resourceCulture);
            }
        }

        internal static string RESERVATION_ADDITIONAL_USERS {
            get {
                return ResourceManager.GetString("RESERVATION_ADDITIONAL_USERS", resourceCulture);
            }
        }

        internal static string RESERVATION_DETAILS {
            get {
                return ResourceManager.GetString("RESERVATION_DETAILS", resourceCulture);
            }
        }

        internal static string RESERVATION_DURATION {
            get {
                return ResourceManager.GetString("RESERVATION_DURATION", resourceCulture);
            }
        }

        internal static string RESERVATION_END_DATE {
            get {
                return ResourceManager.GetString("RESERVATION_END_DATE", resourceCulture);
            }
        }

        internal static string RESERVATION_HOST {
            get {
                return ResourceManager.GetString("RESERVATION_HOST", resourceCulture);
            }
        }

        internal static string RESERVATION_ID {
            get {
                return ResourceManager.GetString("RESERVATION_ID", resourceCulture);
            }
        }

        internal static string RESERVATION_NOTES {
            get {
                return ResourceManager.GetString("RESERVATION_NOTES", resourceCulture);
            }
        }

        internal static string RESERVATION_PIN {
            get {
                return ResourceManager.GetString("RESERVATION_PIN", resourceCulture);
            }
        }

        internal static string RESERVATION_RESERVED_HOSTS {
            get {
                return ResourceManager.GetString("RESERVATION_RESERVED_HOSTS", resourceCulture);
            }
        }

        internal static string RESERVATION_START_DATE {
            get {
                return ResourceManager.GetString("RESERVATION_START_DATE", resourceCulture);
            }
        }

        internal static string RESERVATION_USER {
            get {
                return ResourceManager.GetString("RESERVATION_USER", resourceCulture);
            }
        }

        internal static string RESERVATION_USER_EMAIL {
            get {
                return ResourceManager.GetString("RESERVATION_USER_EMAIL", resourceCulture);
            }
        }

        internal static string RESERVATION_USER_PHONE {
            get {
                return ResourceManager.GetString("RESERVATION_USER_PHONE", resourceCulture);
            }
        }

        internal static string RESERVATIONS_BLOCK_USER_LOGIN_BEFORE {
            get {
                return ResourceManager.GetString("RESERVATIONS_BLOCK_USER_LOGIN_BEFORE", resourceCulture);
            }
        }

        internal static string RESERVATIONS_BLOCK_USER_LOGIN_BEFORE_MINUTES {
            get {
                return ResourceManager.GetString("RESERVATIONS_BLOCK_USER_LOGIN_BEFORE_MINUTES", resourceCulture);
            }
        }

        internal static string RESERVATIONS_UNBLOCK_USER_LOGIN_AFTER {
            get {
                return ResourceManager.GetString("RESERVATIONS_UNBLOCK_USER_LOGIN_AFTER", resourceCulture);
            }
        }

        internal static string RESERVATIONS_UNBLOCK_USER_LOGIN_AFTER_MINUTES {
            get {
                return ResourceManager.GetString("RESERVATIONS_UNBLOCK_USER_LOGIN_AFTER_MINUTES", resourceCulture);
            }
        }

        internal static string RESERVE {
            get {
                return ResourceManager.GetString("RESERVE", resourceCulture);
            }
        }

        internal static string RESERVED {
            get {
                return ResourceManager.GetString("RESERVED", resourceCulture);
            }
        }

        internal static string RESET {
            get {
                return ResourceManager.GetString("RESET", resourceCulture);
            }
        }

        internal static string RESET_PASSWORD {
            get {
                return ResourceManager.GetString("RESET_PASSWORD", resourceCulture);
            }
        }

        internal static string RESET_PERSONAL_INFO {
            get {
                return ResourceManager.GetString("RESET_PERSONAL_INFO", resourceCulture);
            }
        }

        internal static string RESET_USER_AGREEMENT_STATES {
            get {
                return ResourceManager.GetString("RESET_USER_AGREEMENT_STATES", resourceCulture);
            }
        }

        internal static string RESTART {
            get {
                return ResourceManager.GetString("RESTART", resourceCulture);
            }
        }

        internal static string RESTRICTION_TYPE {
            get {
                return ResourceManager.GetString("RESTRICTION_TYPE", resourceCulture);
            }
        }

        internal static string RESTRICTIONS {
            get {
                return ResourceManager.GetString("RESTRICTIONS", resourceCulture);
            }
        }

        internal static string RESULT {
            get {
                return ResourceManager.GetString("RESULT", resourceCulture);
            }
        }

        internal static string RETRY_QUESTION {
            get {
                return ResourceManager.GetString("RETRY_QUESTION", resourceCulture);
            }
        }

        internal static string RETURN_EXACT_MATCHES {
            get {
                return ResourceManager.GetString("RETURN_EXACT_MATCHES", resourceCulture);
            }
        }

        internal static string REVENUE {
            get {
                return ResourceManager.GetString("REVENUE", resourceCulture);
            }
        }

        internal static string RFID {
            get {
                return ResourceManager.GetString("RFID", resourceCulture);
            }
        }

        internal static string ROOT {
            get {
                return ResourceManager.GetString("ROOT", resourceCulture);
            }
        }

        internal static string RUN_MODE {
            get {
                return ResourceManager.GetString("RUN_MODE", resourceCulture);
            }
        }

        internal static string RUN_MODE_FULL_SCREEN {
            get {
                return ResourceManager.GetString("RUN_MODE_FULL_SCREEN", resourceCulture);
            }
        }

        internal static string RUN_MODE_HIDDEN {
            get {
                return ResourceManager.GetString("RUN_MODE_HIDDEN", resourceCulture);
            }
        }

        internal static string RUN_MODE_MAXIMIZED {
            get {
                return ResourceManager.GetString("RUN_MODE_MAXIMIZED", resourceCulture);
            }
        }

        internal static string RUN_MODE_MINIMIZED {
            get {
                return ResourceManager.GetString("RUN_MODE_MINIMIZED", resourceCulture);
            }
        }

        internal static string RUN_MODE_NORMAL {
            get {
                return ResourceManager.GetString("RUN_MODE_NORMAL", resourceCulture);
            }
        }

        internal static string SALE {
            get {
                return ResourceManager.GetString("SALE", resourceCulture);
            }
        }

        internal static string SALE_PLURAL {
            get {
                return ResourceManager.GetString("SALE_PLURAL", resourceCulture);
            }
        }

        internal static string SALES {
            get {
                return ResourceManager.GetString("SALES", resourceCulture);
            }
        }

        internal static string SCAN {
            get {
                return ResourceManager.GetString("SCAN", resourceCulture);
            }
        }

        internal static string SCRIPT {
            get {
                return ResourceManager.GetString("SCRIPT", resourceCulture);
            }
        }

        internal static string SCRIPT_TYPE {
            get {
                return ResourceManager.GetString("SCRIPT_TYPE", resourceCulture);
            }
        }

        internal static string SEARCH {
            get {
                return ResourceManager.GetString("SEARCH", resourceCulture);
            }
        }

        internal static string SECOND {
            get {
                return ResourceManager.GetString("SECOND", resourceCulture);
            }
        }

        internal static string SECONDS {
            get {
                return ResourceManager.GetString("SECONDS", resourceCulture);
            }
        }

        internal static string SECURITY {
            get {
                return ResourceManager.GetString("SECURITY", resourceCulture);
            }
        }

        internal static string SECURITY_PROFILE {
            get {
                return ResourceManager.GetString("SECURITY_PROFILE", resourceCulture);
            }
        }

        internal static string SECURITY_PROFILES {
            get {
                return ResourceManager.GetString("SECURITY_PROFILES", resourceCulture);
            }
        }

        internal static string SELECT_HOST_TITLE {
            get {
                return ResourceManager.GetString("SELECT_HOST_TITLE", resourceCulture);
            }
        }

        internal static string SELECTED {
            get {
                return ResourceManager.GetString("SELECTED", resourceCulture);
            }
        }

        internal static string SELF {
            get {
                return ResourceManager.GetString("SELF", resourceCulture);
            }
        }

        internal static string SELL {
            get {
                return ResourceManager.GetString("SELL", resourceCulture);
            }
        }

        internal static string SERIAL_NUMBER {
            get {
                return ResourceManager.GetString("SERIAL_NUMBER", resourceCulture);
            }
        }

        internal static string SERVER {
            get {
                return ResourceManager.GetString("SERVER", resourceCulture);
            }
        }

        internal static string SERVER_AVAILABLE {
            get {
                return ResourceManager.GetString("SERVER_AVAILABLE", resourceCulture);
            }
        }

        internal static string SERVER_CHECKING {
            get {
                return ResourceManager.GetString("SERVER_CHECKING", resourceCulture);
            }
        }

        internal static string SERVER_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("SERVER_NOT_AVAILABLE", resourceCulture);
            }
        }

        internal static string SERVER_PLURAL {
            get {
                return ResourceManager.GetString("SERVER_PLURAL", resourceCulture);
            }
        }

        internal static string SERVER_VERSION {
            get {
                return ResourceManager.GetString("SERVER_VERSION", resourceCulture);
            }
        }

        internal static string SERVICE {
            get {
                return ResourceManager.GetString("SERVICE", resourceCulture);
            }
        }

        internal static string SERVICES_TAX_SYSTEM_TYPE {
            get {
                return ResourceManager.GetString("SERVICES_TAX_SYSTEM_TYPE", resourceCulture);
            }
        }

        internal static string SESSION {
            get {
                return ResourceManager.GetString("SESSION", resourceCulture);
            }
        }

        internal static string SESSION_STATE {
            get {
                return ResourceManager.GetString("SESSION_STATE", resourceCulture);
            }
        }

        internal static string SESSIONS {
            get {
                return ResourceManager.GetString("SESSIONS", resourceCulture);
            }
        }

        internal static string SET {
            get {
                return ResourceManager.GetString("SET", resourceCulture);
            }
        }

        internal static string SET_DEFAULT {
            get {
                return ResourceManager.GetString("SET_DEFAULT", resourceCulture);
            }
        }

        internal static string SET_PICTURE {
            get {
                return ResourceManager.GetString("SET_PICTURE", resourceCulture);
            }
        }

        internal static string SETTINGS {
            get {
                return ResourceManager.GetString("SETTINGS", resourceCulture);
            }
        }

        internal static string SETUP {
            get {
                return ResourceManager.GetString("SETUP", resourceCulture);
            }
        }

        internal static string SEVERITY {
            get {
                return ResourceManager.GetString("SEVERITY", resourceCulture);
            }
        }

        internal static string SEX {
            get {
                return ResourceManager.GetString("SEX", resourceCulture);
            }
        }

        internal static string SHELL {
            get {
                return ResourceManager.GetString("SHELL", resourceCulture);
            }
        }

        internal static string SHELL_EXECUTE {
            get {
                return ResourceManager.GetString("SHELL_EXECUTE", resourceCulture);
            }
        }

        internal static string SHELL_EXECUTE_REMOTE {
            get {
                return ResourceManager.GetString("SHELL_EXECUTE_REMOTE", resourceCulture);
            }
        }

        internal static string SHIFT {
            get {
                return ResourceManager.GetString("SHIFT", resourceCulture);
            }
        }

        internal static string SHIFT_END {
            get {
                return ResourceManager.GetString("SHIFT_END", resourceCulture);
            }
        }

        internal static string SHIFT_ENDING {
            get {
                return ResourceManager.GetString("SHIFT_ENDING", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_ALREADY_ACTIVE {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_ALREADY_ACTIVE", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_ALREADY_ENDED {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_ALREADY_ENDED", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_ANOTHER_ACTIVE {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_ANOTHER_ACTIVE", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_DELETED_REGISTER {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_DELETED_REGISTER", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_DISABLED {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_DISABLED", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_ENDING {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_ENDING", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_INVALID_ID {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_INVALID_ID", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_NO_ACTIVE_SHIFT {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_NO_ACTIVE_SHIFT", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_NO_OPERATOR {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_NO_OPERATOR", resourceCulture);
            }
        }

        internal static string SHIFT_ERROR_NO_REGISTER {
            get {
                return ResourceManager.GetString("SHIFT_ERROR_NO_REGISTER", resourceCulture);
            }
        }
    }
}
