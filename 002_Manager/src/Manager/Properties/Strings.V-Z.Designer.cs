namespace Manager.Properties {
    internal partial class Strings {
        
        internal static string VE_INVALID_HOST_NAME {
            get {
                return ResourceManager.GetString("VE_INVALID_HOST_NAME", resourceCulture);
            }
        }
        
        internal static string VE_INVALID_MAC_ADDRESS {
            get {
                return ResourceManager.GetString("VE_INVALID_MAC_ADDRESS", resourceCulture);
            }
        }
        
        internal static string VE_INVALID_PORT {
            get {
                return ResourceManager.GetString("VE_INVALID_PORT", resourceCulture);
            }
        }
        
        internal static string VE_INVALID_VALUE {
            get {
                return ResourceManager.GetString("VE_INVALID_VALUE", resourceCulture);
            }
        }
        
        internal static string VE_MAC_IN_USE {
            get {
                return ResourceManager.GetString("VE_MAC_IN_USE", resourceCulture);
            }
        }
        
        internal static string VE_MINUTE_USED {
            get {
                return ResourceManager.GetString("VE_MINUTE_USED", resourceCulture);
            }
        }
        
        internal static string VE_MOBILE_USED {
            get {
                return ResourceManager.GetString("VE_MOBILE_USED", resourceCulture);
            }
        }
        
        internal static string VE_NAME_USED {
            get {
                return ResourceManager.GetString("VE_NAME_USED", resourceCulture);
            }
        }
        
        internal static string VE_PASSWORD_MISMATCH {
            get {
                return ResourceManager.GetString("VE_PASSWORD_MISMATCH", resourceCulture);
            }
        }
        
        internal static string VE_SERIAL_USED {
            get {
                return ResourceManager.GetString("VE_SERIAL_USED", resourceCulture);
            }
        }
        
        internal static string VE_WHITE_SPACE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("VE_WHITE_SPACE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        internal static string VERSION {
            get {
                return ResourceManager.GetString("VERSION", resourceCulture);
            }
        }
        
        internal static string VIEW {
            get {
                return ResourceManager.GetString("VIEW", resourceCulture);
            }
        }
        
        internal static string VIRTUAL_IMAGE {
            get {
                return ResourceManager.GetString("VIRTUAL_IMAGE", resourceCulture);
            }
        }
        
        internal static string VIRTUAL_IMAGES {
            get {
                return ResourceManager.GetString("VIRTUAL_IMAGES", resourceCulture);
            }
        }
        
        internal static string VISUAL_OPTIONS {
            get {
                return ResourceManager.GetString("VISUAL_OPTIONS", resourceCulture);
            }
        }
        
        internal static string VOID {
            get {
                return ResourceManager.GetString("VOID", resourceCulture);
            }
        }
        
        internal static string VOID_PLURAL {
            get {
                return ResourceManager.GetString("VOID_PLURAL", resourceCulture);
            }
        }
        
        internal static string VOID_TIME {
            get {
                return ResourceManager.GetString("VOID_TIME", resourceCulture);
            }
        }
        
        internal static string VOIDED {
            get {
                return ResourceManager.GetString("VOIDED", resourceCulture);
            }
        }
        
        internal static string VOIDED_TOTAL {
            get {
                return ResourceManager.GetString("VOIDED_TOTAL", resourceCulture);
            }
        }
        
        internal static string WAIT {
            get {
                return ResourceManager.GetString("WAIT", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ADD_USER {
            get {
                return ResourceManager.GetString("WAITING_LINE_ADD_USER", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ENABLE_PRIORITIES {
            get {
                return ResourceManager.GetString("WAITING_LINE_ENABLE_PRIORITIES", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ERROR_ALREADY_IN_WAITING_LINE {
            get {
                return ResourceManager.GetString("WAITING_LINE_ERROR_ALREADY_IN_WAITING_LINE", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ERROR_ALREADY_LOGGED_IN {
            get {
                return ResourceManager.GetString("WAITING_LINE_ERROR_ALREADY_LOGGED_IN", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ERROR_DISALLOWED_HOST_GROUP {
            get {
                return ResourceManager.GetString("WAITING_LINE_ERROR_DISALLOWED_HOST_GROUP", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ERROR_NOT_ACTIVE {
            get {
                return ResourceManager.GetString("WAITING_LINE_ERROR_NOT_ACTIVE", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ERROR_NOT_IN_WAITING_LINE {
            get {
                return ResourceManager.GetString("WAITING_LINE_ERROR_NOT_IN_WAITING_LINE", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ESTIMATED_HOST {
            get {
                return ResourceManager.GetString("WAITING_LINE_ESTIMATED_HOST", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_ESTIMATED_WAIT_TIME {
            get {
                return ResourceManager.GetString("WAITING_LINE_ESTIMATED_WAIT_TIME", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_LOGIN {
            get {
                return ResourceManager.GetString("WAITING_LINE_LOGIN", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_MOVE_BOTTOM {
            get {
                return ResourceManager.GetString("WAITING_LINE_MOVE_BOTTOM", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_MOVE_DOWN {
            get {
                return ResourceManager.GetString("WAITING_LINE_MOVE_DOWN", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_MOVE_TO_TOP {
            get {
                return ResourceManager.GetString("WAITING_LINE_MOVE_TO_TOP", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_MOVE_UP {
            get {
                return ResourceManager.GetString("WAITING_LINE_MOVE_UP", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_POSITION {
            get {
                return ResourceManager.GetString("WAITING_LINE_POSITION", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_REMOVE {
            get {
                return ResourceManager.GetString("WAITING_LINE_REMOVE", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_REMOVE_ALL {
            get {
                return ResourceManager.GetString("WAITING_LINE_REMOVE_ALL", resourceCulture);
            }
        }
        
        internal static string WAITING_LINE_TIME_IN_WAITING_LINE {
            get {
                return ResourceManager.GetString("WAITING_LINE_TIME_IN_WAITING_LINE", resourceCulture);
            }
        }
        
        internal static string WARNING {
            get {
                return ResourceManager.GetString("WARNING", resourceCulture);
            }
        }
        
        internal static string WARNING_ASSET_CHECKED_OUT_BY_ANOTHER_USER {
            get {
                return ResourceManager.GetString("WARNING_ASSET_CHECKED_OUT_BY_ANOTHER_USER", resourceCulture);
            }
        }
        
        internal static string WARNING_ASSET_IS_DISABLED {
            get {
                return ResourceManager.GetString("WARNING_ASSET_IS_DISABLED", resourceCulture);
            }
        }
        
        internal static string WARNING_CHECK_IN_ALL_ASSETS {
            get {
                return ResourceManager.GetString("WARNING_CHECK_IN_ALL_ASSETS", resourceCulture);
            }
        }
        
        internal static string WARNING_CHECK_IN_ASSET {
            get {
                return ResourceManager.GetString("WARNING_CHECK_IN_ASSET", resourceCulture);
            }
        }
        
        internal static string WARNING_CHECK_OUT_ASSET {
            get {
                return ResourceManager.GetString("WARNING_CHECK_OUT_ASSET", resourceCulture);
            }
        }
        
        internal static string WARNING_CREDIT_LIMIT_REACHED {
            get {
                return ResourceManager.GetString("WARNING_CREDIT_LIMIT_REACHED", resourceCulture);
            }
        }
        
        internal static string WARNING_DEPOSITS_WITHHELD_FOR_UNPAID_SESSION_TIME {
            get {
                return ResourceManager.GetString("WARNING_DEPOSITS_WITHHELD_FOR_UNPAID_SESSION_TIME", resourceCulture);
            }
        }
        
        internal static string WARNING_MODIFICATIONS_MADE_CANCEL {
            get {
                return ResourceManager.GetString("WARNING_MODIFICATIONS_MADE_CANCEL", resourceCulture);
            }
        }
        
        internal static string WARNING_MODIFICATIONS_PRESENT {
            get {
                return ResourceManager.GetString("WARNING_MODIFICATIONS_PRESENT", resourceCulture);
            }
        }
        
        internal static string WARNING_MOVE_USER {
            get {
                return ResourceManager.GetString("WARNING_MOVE_USER", resourceCulture);
            }
        }
        
        internal static string WARNING_NO_ACTIVE_SHIFT {
            get {
                return ResourceManager.GetString("WARNING_NO_ACTIVE_SHIFT", resourceCulture);
            }
        }
        
        internal static string WARNING_NO_CREDIT {
            get {
                return ResourceManager.GetString("WARNING_NO_CREDIT", resourceCulture);
            }
        }
        
        internal static string WARNING_OPEN_GUEST_ACCOUNT_EXIST {
            get {
                return ResourceManager.GetString("WARNING_OPEN_GUEST_ACCOUNT_EXIST", resourceCulture);
            }
        }
        
        internal static string WARNING_ORDER_CONTAINS_TIME_PRODUCT {
            get {
                return ResourceManager.GetString("WARNING_ORDER_CONTAINS_TIME_PRODUCT", resourceCulture);
            }
        }
        
        internal static string WARNING_ORDER_INSUFFICIENT_DEPOSITS {
            get {
                return ResourceManager.GetString("WARNING_ORDER_INSUFFICIENT_DEPOSITS", resourceCulture);
            }
        }
        
        internal static string WARNING_ORDER_INSUFFICIENT_POINTS {
            get {
                return ResourceManager.GetString("WARNING_ORDER_INSUFFICIENT_POINTS", resourceCulture);
            }
        }
        
        internal static string WARNING_PAYMENT_EXCEEDS_AVAILABLE_AMOUNT {
            get {
                return ResourceManager.GetString("WARNING_PAYMENT_EXCEEDS_AVAILABLE_AMOUNT", resourceCulture);
            }
        }
        
        internal static string WARNING_POS_NET_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("WARNING_POS_NET_NOT_INSTALLED", resourceCulture);
            }
        }
        
        internal static string WARNING_PROCEED_VOID {
            get {
                return ResourceManager.GetString("WARNING_PROCEED_VOID", resourceCulture);
            }
        }
        
        internal static string WARNING_PURCHASE_WITH_POINTS_DISALLOWED {
            get {
                return ResourceManager.GetString("WARNING_PURCHASE_WITH_POINTS_DISALLOWED", resourceCulture);
            }
        }
        
        internal static string WARNING_SHIFT_ENDING {
            get {
                return ResourceManager.GetString("WARNING_SHIFT_ENDING", resourceCulture);
            }
        }
        
        internal static string WARNING_SHIFT_REQUIRED {
            get {
                return ResourceManager.GetString("WARNING_SHIFT_REQUIRED", resourceCulture);
            }
        }
        
        internal static string WARNING_SUBSCRIPTION_EXPIRED {
            get {
                return ResourceManager.GetString("WARNING_SUBSCRIPTION_EXPIRED", resourceCulture);
            }
        }
        
        internal static string WARNING_SUBSCRIPTION_EXPIRES_SOON {
            get {
                return ResourceManager.GetString("WARNING_SUBSCRIPTION_EXPIRES_SOON", resourceCulture);
            }
        }
        
        internal static string WARNING_SUBSCRIPTION_EXPIRES_TODAY {
            get {
                return ResourceManager.GetString("WARNING_SUBSCRIPTION_EXPIRES_TODAY", resourceCulture);
            }
        }
        
        internal static string WARNING_TIME_OFFER_DISALLOWED_HOST_GROUP {
            get {
                return ResourceManager.GetString("WARNING_TIME_OFFER_DISALLOWED_HOST_GROUP", resourceCulture);
            }
        }
        
        internal static string WARNING_USER_AGREEMENT_RESET {
            get {
                return ResourceManager.GetString("WARNING_USER_AGREEMENT_RESET", resourceCulture);
            }
        }
        
        internal static string WARNING_USER_LOGGED_IN {
            get {
                return ResourceManager.GetString("WARNING_USER_LOGGED_IN", resourceCulture);
            }
        }
        
        internal static string WARNING_USERS_MOVED_TO_GROUP {
            get {
                return ResourceManager.GetString("WARNING_USERS_MOVED_TO_GROUP", resourceCulture);
            }
        }
        
        internal static string WARNING_WAITING_LINE_USER_ALREADY_LOGGED_IN {
            get {
                return ResourceManager.GetString("WARNING_WAITING_LINE_USER_ALREADY_LOGGED_IN", resourceCulture);
            }
        }
        
        internal static string WARNING_ZERO_LICENSES {
            get {
                return ResourceManager.GetString("WARNING_ZERO_LICENSES", resourceCulture);
            }
        }
        
        internal static string WEB_PORTAL_DSIABLED {
            get {
                return ResourceManager.GetString("WEB_PORTAL_DSIABLED", resourceCulture);
            }
        }
        
        internal static string WEBSITE {
            get {
                return ResourceManager.GetString("WEBSITE", resourceCulture);
            }
        }
        
        internal static string WEEKDAYS {
            get {
                return ResourceManager.GetString("WEEKDAYS", resourceCulture);
            }
        }
        
        internal static string WEEKENDS {
            get {
                return ResourceManager.GetString("WEEKENDS", resourceCulture);
            }
        }
        
        internal static string WIDTH {
            get {
                return ResourceManager.GetString("WIDTH", resourceCulture);
            }
        }
        
        internal static string WITHDRAW {
            get {
                return ResourceManager.GetString("WITHDRAW", resourceCulture);
            }
        }
        
        internal static string WITHDRAW_PLURAL {
            get {
                return ResourceManager.GetString("WITHDRAW_PLURAL", resourceCulture);
            }
        }
        
        internal static string WORKING_DIRECTORY {
            get {
                return ResourceManager.GetString("WORKING_DIRECTORY", resourceCulture);
            }
        }
        
        internal static string WRITE_PER_SECOND {
            get {
                return ResourceManager.GetString("WRITE_PER_SECOND", resourceCulture);
            }
        }
        
        internal static string X_REPORT {
            get {
                return ResourceManager.GetString("X_REPORT", resourceCulture);
            }
        }
        
        internal static string YES {
            get {
                return ResourceManager.GetString("YES", resourceCulture);
            }
        }
        
        internal static string Z_REPORT {
            get {
                return ResourceManager.GetString("Z_REPORT", resourceCulture);
            }
        }
    }
}
