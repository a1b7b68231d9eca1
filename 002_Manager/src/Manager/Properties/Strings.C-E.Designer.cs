namespace Manager.Properties {
    internal partial class Strings {
        
        internal static string CLIENT_DATA_PATH {
            get {
                return ResourceManager.GetString("CLIENT_DATA_PATH", resourceCulture);
            }
        }
        
        internal static string CLIENT_VERSION {
            get {
                return ResourceManager.GetString("CLIENT_VERSION", resourceCulture);
            }
        }
        
        internal static string CLOSE {
            get {
                return ResourceManager.GetString("CLOSE", resourceCulture);
            }
        }
        
        internal static string CLOSE_BALANCE {
            get {
                return ResourceManager.GetString("CLOSE_BALANCE", resourceCulture);
            }
        }
        
        internal static string COMMAND_BILLING_OPTIONS {
            get {
                return ResourceManager.GetString("COMMAND_BILLING_OPTIONS", resourceCulture);
            }
        }
        
        internal static string COMMAND_DEPOSIT {
            get {
                return ResourceManager.GetString("COMMAND_DEPOSIT", resourceCulture);
            }
        }
        
        internal static string COMMAND_WITHDRAW {
            get {
                return ResourceManager.GetString("COMMAND_WITHDRAW", resourceCulture);
            }
        }
        
        internal static string COMMUNITY {
            get {
                return ResourceManager.GetString("COMMUNITY", resourceCulture);
            }
        }
        
        internal static string COMPANY_NAME {
            get {
                return ResourceManager.GetString("COMPANY_NAME", resourceCulture);
            }
        }
        
        internal static string COMPANY_TAX_SETTINGS {
            get {
                return ResourceManager.GetString("COMPANY_TAX_SETTINGS", resourceCulture);
            }
        }
        
        internal static string COMPARE {
            get {
                return ResourceManager.GetString("COMPARE", resourceCulture);
            }
        }
        
        internal static string COMPARISON_MODE {
            get {
                return ResourceManager.GetString("COMPARISON_MODE", resourceCulture);
            }
        }
        
        internal static string COMPRESSION {
            get {
                return ResourceManager.GetString("COMPRESSION", resourceCulture);
            }
        }
        
        internal static string COMPRESSION_HIGH {
            get {
                return ResourceManager.GetString("COMPRESSION_HIGH", resourceCulture);
            }
        }
        
        internal static string COMPRESSION_LOW {
            get {
                return ResourceManager.GetString("COMPRESSION_LOW", resourceCulture);
            }
        }
        
        internal static string COMPRESSION_MEDIUM {
            get {
                return ResourceManager.GetString("COMPRESSION_MEDIUM", resourceCulture);
            }
        }
        
        internal static string COMPRESSION_STORE {
            get {
                return ResourceManager.GetString("COMPRESSION_STORE", resourceCulture);
            }
        }
        
        internal static string COMPUTER {
            get {
                return ResourceManager.GetString("COMPUTER", resourceCulture);
            }
        }
        
        internal static string CONDITION_LOGIN_HOST_OUT_OF_ORDER {
            get {
                return ResourceManager.GetString("CONDITION_LOGIN_HOST_OUT_OF_ORDER", resourceCulture);
            }
        }
        
        internal static string CONDITION_LOGIN_NOT_MET {
            get {
                return ResourceManager.GetString("CONDITION_LOGIN_NOT_MET", resourceCulture);
            }
        }
        
        internal static string CONDITION_LOGIN_USER_DISABLED {
            get {
                return ResourceManager.GetString("CONDITION_LOGIN_USER_DISABLED", resourceCulture);
            }
        }
        
        internal static string CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE {
            get {
                return ResourceManager.GetString("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE", resourceCulture);
            }
        }
        
        internal static string CONDTION_LOGIN_CLEAR_CONFIRM {
            get {
                return ResourceManager.GetString("CONDTION_LOGIN_CLEAR_CONFIRM", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION {
            get {
                return ResourceManager.GetString("CONFIGURATION", resourceCulture);
            }
        }
        
        internal static string CONFIGURE {
            get {
                return ResourceManager.GetString("CONFIGURE", resourceCulture);
            }
        }
        
        internal static string CONFIRMATION_CODE_CHARACTERS {
            get {
                return ResourceManager.GetString("CONFIRMATION_CODE_CHARACTERS", resourceCulture);
            }
        }
        
        internal static string CONFIRMATION_CODE_LENGTH {
            get {
                return ResourceManager.GetString("CONFIRMATION_CODE_LENGTH", resourceCulture);
            }
        }
        
        internal static string CONNECT {
            get {
                return ResourceManager.GetString("CONNECT", resourceCulture);
            }
        }
        
        internal static string CONNECTED {
            get {
                return ResourceManager.GetString("CONNECTED", resourceCulture);
            }
        }
        
        internal static string CONNECTION_KEEP_ALIVE {
            get {
                return ResourceManager.GetString("CONNECTION_KEEP_ALIVE", resourceCulture);
            }
        }
        
        internal static string CONNECTION_KEEP_ALIVE_INTERVAL {
            get {
                return ResourceManager.GetString("CONNECTION_KEEP_ALIVE_INTERVAL", resourceCulture);
            }
        }
        
        internal static string CONNECTION_KEEP_ALIVE_TIMEOUT {
            get {
                return ResourceManager.GetString("CONNECTION_KEEP_ALIVE_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string CONSENT {
            get {
                return ResourceManager.GetString("CONSENT", resourceCulture);
            }
        }
        
        internal static string CONTINUE {
            get {
                return ResourceManager.GetString("CONTINUE", resourceCulture);
            }
        }
        
        internal static string CONTINUE_ALL {
            get {
                return ResourceManager.GetString("CONTINUE_ALL", resourceCulture);
            }
        }
        
        internal static string CONTROL {
            get {
                return ResourceManager.GetString("CONTROL", resourceCulture);
            }
        }
        
        internal static string COPY {
            get {
                return ResourceManager.GetString("COPY", resourceCulture);
            }
        }
        
        internal static string COST {
            get {
                return ResourceManager.GetString("COST", resourceCulture);
            }
        }
        
        internal static string COUNT {
            get {
                return ResourceManager.GetString("COUNT", resourceCulture);
            }
        }
        
        internal static string COUNTRY {
            get {
                return ResourceManager.GetString("COUNTRY", resourceCulture);
            }
        }
        
        internal static string CPU {
            get {
                return ResourceManager.GetString("CPU", resourceCulture);
            }
        }
        
        internal static string CREATE_NEW_FOLDER {
            get {
                return ResourceManager.GetString("CREATE_NEW_FOLDER", resourceCulture);
            }
        }
        
        internal static string CREATED {
            get {
                return ResourceManager.GetString("CREATED", resourceCulture);
            }
        }
        
        internal static string CREATION_TIME {
            get {
                return ResourceManager.GetString("CREATION_TIME", resourceCulture);
            }
        }
        
        internal static string CREDIT {
            get {
                return ResourceManager.GetString("CREDIT", resourceCulture);
            }
        }
        
        internal static string CREDIT_LIMIT {
            get {
                return ResourceManager.GetString("CREDIT_LIMIT", resourceCulture);
            }
        }
        
        internal static string CURRENT_DIRECTORY {
            get {
                return ResourceManager.GetString("CURRENT_DIRECTORY", resourceCulture);
            }
        }
        
        internal static string CUSTOM {
            get {
                return ResourceManager.GetString("CUSTOM", resourceCulture);
            }
        }
        
        internal static string CUSTOM_PRICE {
            get {
                return ResourceManager.GetString("CUSTOM_PRICE", resourceCulture);
            }
        }
        
        internal static string DATABASE {
            get {
                return ResourceManager.GetString("DATABASE", resourceCulture);
            }
        }
        
        internal static string DATE {
            get {
                return ResourceManager.GetString("DATE", resourceCulture);
            }
        }
        
        internal static string DATE_RANGE {
            get {
                return ResourceManager.GetString("DATE_RANGE", resourceCulture);
            }
        }
        
        internal static string DATE_RANGE_PERIOD {
            get {
                return ResourceManager.GetString("DATE_RANGE_PERIOD", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_FRIDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_FRIDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_MONDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_MONDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_SATURDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_SATURDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_SUNDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_SUNDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_THURSDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_THURSDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_TUESDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_TUESDAY", resourceCulture);
            }
        }
        
        internal static string DAY_OF_WEEK_WEDNESDAY {
            get {
                return ResourceManager.GetString("DAY_OF_WEEK_WEDNESDAY", resourceCulture);
            }
        }
        
        internal static string DAY_PLURAL {
            get {
                return ResourceManager.GetString("DAY_PLURAL", resourceCulture);
            }
        }
        
        internal static string DAY_TIME_RANGE {
            get {
                return ResourceManager.GetString("DAY_TIME_RANGE", resourceCulture);
            }
        }
        
        internal static string DAYS {
            get {
                return ResourceManager.GetString("DAYS", resourceCulture);
            }
        }
        
        internal static string DEFAULT {
            get {
                return ResourceManager.GetString("DEFAULT", resourceCulture);
            }
        }
        
        internal static string DEFAULT_ACTION {
            get {
                return ResourceManager.GetString("DEFAULT_ACTION", resourceCulture);
            }
        }
        
        internal static string DEFAULT_GUEST_GROUP {
            get {
                return ResourceManager.GetString("DEFAULT_GUEST_GROUP", resourceCulture);
            }
        }
        
        internal static string DEFAULT_SOUND {
            get {
                return ResourceManager.GetString("DEFAULT_SOUND", resourceCulture);
            }
        }
        
        internal static string DELETE {
            get {
                return ResourceManager.GetString("DELETE", resourceCulture);
            }
        }
        
        internal static string DELETE_DESTINATION {
            get {
                return ResourceManager.GetString("DELETE_DESTINATION", resourceCulture);
            }
        }
        
        internal static string DELETE_JUNCTION_POINT {
            get {
                return ResourceManager.GetString("DELETE_JUNCTION_POINT", resourceCulture);
            }
        }
        
        internal static string DELETED {
            get {
                return ResourceManager.GetString("DELETED", resourceCulture);
            }
        }
        
        internal static string DELIVERED {
            get {
                return ResourceManager.GetString("DELIVERED", resourceCulture);
            }
        }
        
        internal static string DEPLOY {
            get {
                return ResourceManager.GetString("DEPLOY", resourceCulture);
            }
        }
        
        internal static string DEPLOY_OPTION_DIRECT_ACCESS {
            get {
                return ResourceManager.GetString("DEPLOY_OPTION_DIRECT_ACCESS", resourceCulture);
            }
        }
        
        internal static string DEPLOY_OPTION_IGNORE_CLEANUP {
            get {
                return ResourceManager.GetString("DEPLOY_OPTION_IGNORE_CLEANUP", resourceCulture);
            }
        }
        
        internal static string DEPLOY_OPTION_INCLUDE_SUB_DIRECTORIES {
            get {
                return ResourceManager.GetString("DEPLOY_OPTION_INCLUDE_SUB_DIRECTORIES", resourceCulture);
            }
        }
        
        internal static string DEPLOY_OPTION_MIRROR {
            get {
                return ResourceManager.GetString("DEPLOY_OPTION_MIRROR", resourceCulture);
            }
        }
        
        internal static string DEPLOY_OPTION_REPAIR_ONLY {
            get {
                return ResourceManager.GetString("DEPLOY_OPTION_REPAIR_ONLY", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_BLOCK {
            get {
                return ResourceManager.GetString("DEPLOYMENT_BLOCK", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_BLOCK_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_BLOCK_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_COMPARISON {
            get {
                return ResourceManager.GetString("DEPLOYMENT_COMPARISON", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_COMPARISON_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_COMPARISON_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAIL_STATE_CONNECTION_LOST {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAIL_STATE_CONNECTION_LOST", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAIL_STATE_INVALID_DESTINATION {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAIL_STATE_INVALID_DESTINATION", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAIL_STATE_NO_SPACE {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAIL_STATE_NO_SPACE", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAIL_STATE_NONE {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAIL_STATE_NONE", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAIL_STATE_TIMED_OUT {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAIL_STATE_TIMED_OUT", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_INCLUSIONS_EXCLUSIONS {
            get {
                return ResourceManager.GetString("DEPLOYMENT_INCLUSIONS_EXCLUSIONS", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_INCLUSIONS_EXCLUSIONS_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_INCLUSIONS_EXCLUSIONS_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_MD5 {
            get {
                return ResourceManager.GetString("DEPLOYMENT_MD5", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_MD5_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_MD5_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_MIRROR {
            get {
                return ResourceManager.GetString("DEPLOYMENT_MIRROR", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_MIRROR_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_MIRROR_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_PULL {
            get {
                return ResourceManager.GetString("DEPLOYMENT_PULL", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_PUSH {
            get {
                return ResourceManager.GetString("DEPLOYMENT_PUSH", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_REGISTRY {
            get {
                return ResourceManager.GetString("DEPLOYMENT_REGISTRY", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_REGISTRY_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_REGISTRY_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_STATE_ACTIVE {
            get {
                return ResourceManager.GetString("DEPLOYMENT_STATE_ACTIVE", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_STATE_FAILED {
            get {
                return ResourceManager.GetString("DEPLOYMENT_STATE_FAILED", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_STATE_INACTIVE {
            get {
                return ResourceManager.GetString("DEPLOYMENT_STATE_INACTIVE", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_STATE_OMMITED {
            get {
                return ResourceManager.GetString("DEPLOYMENT_STATE_OMMITED", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_SUB_DIRECTORIES {
            get {
                return ResourceManager.GetString("DEPLOYMENT_SUB_DIRECTORIES", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_SUB_DIRECTORIES_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_SUB_DIRECTORIES_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_TRANSPORT {
            get {
                return ResourceManager.GetString("DEPLOYMENT_TRANSPORT", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_TRANSPORT_TIP {
            get {
                return ResourceManager.GetString("DEPLOYMENT_TRANSPORT_TIP", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENTS {
            get {
                return ResourceManager.GetString("DEPLOYMENTS", resourceCulture);
            }
        }
        
        internal static string DEPOSIT {
            get {
                return ResourceManager.GetString("DEPOSIT", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_ADVANCE_PAYMENT_TYPE {
            get {
                return ResourceManager.GetString("DEPOSIT_ADVANCE_PAYMENT_TYPE", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_PLURAL {
            get {
                return ResourceManager.GetString("DEPOSIT_PLURAL", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_SERVICE_NAME {
            get {
                return ResourceManager.GetString("DEPOSIT_SERVICE_NAME", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTION_CHARGE {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTION_CHARGE", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTION_CREDIT {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTION_CREDIT", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTION_DEPOSIT {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTION_DEPOSIT", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTION_ID {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTION_ID", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTION_WITHDRAW {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTION_WITHDRAW", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_TRANSACTIONS {
            get {
                return ResourceManager.GetString("DEPOSIT_TRANSACTIONS", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_VAT_TYPE {
            get {
                return ResourceManager.GetString("DEPOSIT_VAT_TYPE", resourceCulture);
            }
        }
        
        internal static string DEPOSIT_VOID {
            get {
                return ResourceManager.GetString("DEPOSIT_VOID", resourceCulture);
            }
        }
        
        internal static string DESCRIPTION {
            get {
                return ResourceManager.GetString("DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DESTINATION {
            get {
                return ResourceManager.GetString("DESTINATION", resourceCulture);
            }
        }
        
        internal static string DESTINATION_PATH {
            get {
                return ResourceManager.GetString("DESTINATION_PATH", resourceCulture);
            }
        }
        
        internal static string DETAILED {
            get {
                return ResourceManager.GetString("DETAILED", resourceCulture);
            }
        }
        
        internal static string DEVELOPER {
            get {
                return ResourceManager.GetString("DEVELOPER", resourceCulture);
            }
        }
        
        internal static string DEVICE {
            get {
                return ResourceManager.GetString("DEVICE", resourceCulture);
            }
        }
        
        internal static string DEVICE_BARCODE_SCANNER {
            get {
                return ResourceManager.GetString("DEVICE_BARCODE_SCANNER", resourceCulture);
            }
        }
        
        internal static string DEVICE_CASH_DRAWER {
            get {
                return ResourceManager.GetString("DEVICE_CASH_DRAWER", resourceCulture);
            }
        }
        
        internal static string DEVICE_ID {
            get {
                return ResourceManager.GetString("DEVICE_ID", resourceCulture);
            }
        }
        
        internal static string DEVICE_PLURAL {
            get {
                return ResourceManager.GetString("DEVICE_PLURAL", resourceCulture);
            }
        }
        
        internal static string DEVICE_POS_FISCAL_PRINTER {
            get {
                return ResourceManager.GetString("DEVICE_POS_FISCAL_PRINTER", resourceCulture);
            }
        }
        
        internal static string DEVICE_POS_PRINTER {
            get {
                return ResourceManager.GetString("DEVICE_POS_PRINTER", resourceCulture);
            }
        }
        
        internal static string DEVICE_PRINTER_ENABLE_DEPOSIT_RECEIPT_PRINT {
            get {
                return ResourceManager.GetString("DEVICE_PRINTER_ENABLE_DEPOSIT_RECEIPT_PRINT", resourceCulture);
            }
        }
        
        internal static string DEVICE_PRINTER_ENABLE_RECEIPT_PRINT {
            get {
                return ResourceManager.GetString("DEVICE_PRINTER_ENABLE_RECEIPT_PRINT", resourceCulture);
            }
        }
        
        internal static string DEVICE_PRINTER_OPEN_CASH_DRAWER_COMMAND {
            get {
                return ResourceManager.GetString("DEVICE_PRINTER_OPEN_CASH_DRAWER_COMMAND", resourceCulture);
            }
        }
        
        internal static string DEVICE_RFID_ATTACHED {
            get {
                return ResourceManager.GetString("DEVICE_RFID_ATTACHED", resourceCulture);
            }
        }
        
        internal static string DEVICE_RFID_NOT_ATTACHED {
            get {
                return ResourceManager.GetString("DEVICE_RFID_NOT_ATTACHED", resourceCulture);
            }
        }
        
        internal static string DEVICE_RFID_SCANNER {
            get {
                return ResourceManager.GetString("DEVICE_RFID_SCANNER", resourceCulture);
            }
        }
        
        internal static string DIALOG_SELECT_FILE_NAME {
            get {
                return ResourceManager.GetString("DIALOG_SELECT_FILE_NAME", resourceCulture);
            }
        }
        
        internal static string DIFFERENCE {
            get {
                return ResourceManager.GetString("DIFFERENCE", resourceCulture);
            }
        }
        
        internal static string DIRECT_ACCESS {
            get {
                return ResourceManager.GetString("DIRECT_ACCESS", resourceCulture);
            }
        }
        
        internal static string DIRECTORIES {
            get {
                return ResourceManager.GetString("DIRECTORIES", resourceCulture);
            }
        }
        
        internal static string DIRECTORY_NOT_FOUND {
            get {
                return ResourceManager.GetString("DIRECTORY_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string DISABLE {
            get {
                return ResourceManager.GetString("DISABLE", resourceCulture);
            }
        }
        
        internal static string DISABLE_ALL {
            get {
                return ResourceManager.GetString("DISABLE_ALL", resourceCulture);
            }
        }
        
        internal static string DISABLED {
            get {
                return ResourceManager.GetString("DISABLED", resourceCulture);
            }
        }
        
        internal static string DISALLOWED {
            get {
                return ResourceManager.GetString("DISALLOWED", resourceCulture);
            }
        }
        
        internal static string DISCONNECT {
            get {
                return ResourceManager.GetString("DISCONNECT", resourceCulture);
            }
        }
        
        internal static string DISMISS {
            get {
                return ResourceManager.GetString("DISMISS", resourceCulture);
            }
        }
        
        internal static string DISPLAY_NAME {
            get {
                return ResourceManager.GetString("DISPLAY_NAME", resourceCulture);
            }
        }
        
        internal static string DO_NOTHING {
            get {
                return ResourceManager.GetString("DO_NOTHING", resourceCulture);
            }
        }
        
        internal static string DOWNLOAD {
            get {
                return ResourceManager.GetString("DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string DRIVE_MOUNT_POINT {
            get {
                return ResourceManager.GetString("DRIVE_MOUNT_POINT", resourceCulture);
            }
        }
        
        internal static string DRIVE_VOLUME_LABEL {
            get {
                return ResourceManager.GetString("DRIVE_VOLUME_LABEL", resourceCulture);
            }
        }
        
        internal static string DUPLICATE {
            get {
                return ResourceManager.GetString("DUPLICATE", resourceCulture);
            }
        }
        
        internal static string DURATION {
            get {
                return ResourceManager.GetString("DURATION", resourceCulture);
            }
        }
        
        internal static string EDIT {
            get {
                return ResourceManager.GetString("EDIT", resourceCulture);
            }
        }
        
        internal static string EDIT_RECEIPT {
            get {
                return ResourceManager.GetString("EDIT_RECEIPT", resourceCulture);
            }
        }
        
        internal static string EMAIL_ADDRESS {
            get {
                return ResourceManager.GetString("EMAIL_ADDRESS", resourceCulture);
            }
        }
        
        internal static string EMAIL_RECIPIENTS {
            get {
                return ResourceManager.GetString("EMAIL_RECIPIENTS", resourceCulture);
            }
        }
        
        internal static string ENABLE {
            get {
                return ResourceManager.GetString("ENABLE", resourceCulture);
            }
        }
        
        internal static string ENABLE_ALL {
            get {
                return ResourceManager.GetString("ENABLE_ALL", resourceCulture);
            }
        }
        
        internal static string ENABLE_FISCAL_PRINTER {
            get {
                return ResourceManager.GetString("ENABLE_FISCAL_PRINTER", resourceCulture);
            }
        }
        
        internal static string ENABLED {
            get {
                return ResourceManager.GetString("ENABLED", resourceCulture);
            }
        }
        
        internal static string END_DATE {
            get {
                return ResourceManager.GetString("END_DATE", resourceCulture);
            }
        }
        
        internal static string END_SHIFT {
            get {
                return ResourceManager.GetString("END_SHIFT", resourceCulture);
            }
        }
        
        internal static string END_TIME {
            get {
                return ResourceManager.GetString("END_TIME", resourceCulture);
            }
        }
        
        internal static string ENDED {
            get {
                return ResourceManager.GetString("ENDED", resourceCulture);
            }
        }
        
        internal static string ENDED_BY {
            get {
                return ResourceManager.GetString("ENDED_BY", resourceCulture);
            }
        }
        
        internal static string ENTER {
            get {
                return ResourceManager.GetString("ENTER", resourceCulture);
            }
        }
        
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }
        
        internal static string ERROR_ASSET_HANDLING_FAILED {
            get {
                return ResourceManager.GetString("ERROR_ASSET_HANDLING_FAILED", resourceCulture);
            }
        }
        
        internal static string ERROR_ASSET_TRANSACTION_FAILED {
            get {
                return ResourceManager.GetString("ERROR_ASSET_TRANSACTION_FAILED", resourceCulture);
            }
        }
        
        internal static string ERROR_CANNOT_VOID_CLOSED_SHIFT_INVOICES {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_VOID_CLOSED_SHIFT_INVOICES", resourceCulture);
            }
        }
        
        internal static string ERROR_CANNOT_VOID_OTHER_OPERATOR_INVOICES {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_VOID_OTHER_OPERATOR_INVOICES", resourceCulture);
            }
        }
        
        internal static string ERROR_CANNOT_VOID_PREVIOUS_BUSINESS_DAY_INVOICES {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_VOID_PREVIOUS_BUSINESS_DAY_INVOICES", resourceCulture);
            }
        }
        
        internal static string ERROR_CANNOT_VOID_USED_TIME_INVOICES {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_VOID_USED_TIME_INVOICES", resourceCulture);
            }
        }
        
        internal static string ERROR_COULD_NOT_READ_SMARTCARD {
            get {
                return ResourceManager.GetString("ERROR_COULD_NOT_READ_SMARTCARD", resourceCulture);
            }
        }
        
        internal static string ERROR_GUEST_GROUP_NOT_CONFIGURED {
            get {
                return ResourceManager.GetString("ERROR_GUEST_GROUP_NOT_CONFIGURED", resourceCulture);
            }
        }
        
        internal static string ERROR_HOST_NOT_ASSIGNED_HOST_GROUP {
            get {
                return ResourceManager.GetString("ERROR_HOST_NOT_ASSIGNED_HOST_GROUP", resourceCulture);
            }
        }
        
        internal static string ERROR_INVALID_USER_GROUP {
            get {
                return ResourceManager.GetString("ERROR_INVALID_USER_GROUP", resourceCulture);
            }
        }
        
        internal static string ERROR_NO_CONNECTION {
            get {
                return ResourceManager.GetString("ERROR_NO_CONNECTION", resourceCulture);
            }
        }
        
        internal static string ERROR_NOT_ELEVATED_USER {
            get {
                return ResourceManager.GetString("ERROR_NOT_ELEVATED_USER", resourceCulture);
            }
        }
        
        internal static string ERROR_RESERVATION_SAVING_FAILED {
            get {
                return ResourceManager.GetString("ERROR_RESERVATION_SAVING_FAILED", resourceCulture);
            }
        }
        
        internal static string ERROR_USER_GROUP_GUEST_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("ERROR_USER_GROUP_GUEST_NOT_ALLOWED", resourceCulture);
            }
        }
        
        internal static string EVENT {
            get {
                return ResourceManager.GetString("EVENT", resourceCulture);
            }
        }
        
        internal static string EVENT_LOGIN {
            get {
                return ResourceManager.GetString("EVENT_LOGIN", resourceCulture);
            }
        }
        
        internal static string EVENT_LOGOUT {
            get {
                return ResourceManager.GetString("EVENT_LOGOUT", resourceCulture);
            }
        }
        
        internal static string EVENT_SHUTDOWN {
            get {
                return ResourceManager.GetString("EVENT_SHUTDOWN", resourceCulture);
            }
        }
        
        internal static string EVENT_STARTUP {
            get {
                return ResourceManager.GetString("EVENT_STARTUP", resourceCulture);
            }
        }
        
        internal static string EXCEPTION {
            get {
                return ResourceManager.GetString("EXCEPTION", resourceCulture);
            }
        }
        
        internal static string EXCLUDE_DIRECTORIES {
            get {
                return ResourceManager.GetString("EXCLUDE_DIRECTORIES", resourceCulture);
            }
        }
        
        internal static string EXCLUDE_FILES {
            get {
                return ResourceManager.GetString("EXCLUDE_FILES", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE {
            get {
                return ResourceManager.GetString("EXECUTABLE", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_APPLICATION {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_APPLICATION", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_CO_OP {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_CO_OP", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_MODE_CO_OP_ONLINE {
            get {
                return ResourceManager.GetString("EXECUTABLE_MODE_CO_OP_ONLINE", resourceCulture);
            }
        }
    }
}
