namespace Manager.Properties {
    using System;
    
    
    internal partial class Strings {
        
        /// <summary>
        ///   Looks up a localized string similar to View paid cart invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VIEW_PAID_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VIEW_PAID_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View past days deposits.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_DEPOSITS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_DEPOSITS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View all past days invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View past days register transactions.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_REGISTER_TRANSACTIONS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VIEW_PAST_DAYS_REGISTER_TRANSACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View all register transactions.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VIEW_REGISTER_TRANSACTIONS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VIEW_REGISTER_TRANSACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void any closed cart invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_CLOSED_SHIFT_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_CLOSED_SHIFT_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void deposits.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_DEPOSITS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_DEPOSITS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void cart invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void other staff&apos;s cart invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_OTHER_OPERATOR_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_OTHER_OPERATOR_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void past days invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_PAST_DAYS_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_PAST_DAYS_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void used time cart invoices.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_VOID_USED_TIME_INVOICES {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_VOID_USED_TIME_INVOICES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Withdraw sale.
        /// </summary>
        internal static string PERMISSION_ACTION_SALE_WITHDRAW {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SALE_WITHDRAW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Server settings.
        /// </summary>
        internal static string PERMISSION_ACTION_SERVER_SETTINGS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SERVER_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View all expected and expected others in shift details screen.
        /// </summary>
        internal static string PERMISSION_ACTION_SHIFT_VIEW_EXPECTED {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_SHIFT_VIEW_EXPECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stock.
        /// </summary>
        internal static string PERMISSION_ACTION_STOCK {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_STOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access stock, stock clerk sales and controls.
        /// </summary>
        internal static string PERMISSION_ACTION_STOCK_ACCESS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_STOCK_ACCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add, modifiy, delete and move stock.
        /// </summary>
        internal static string PERMISSION_ACTION_STOCK_MANAGE {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_STOCK_MANAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View past days stock transactions.
        /// </summary>
        internal static string PERMISSION_ACTION_STOCK_VIEW_PAST_DAYS_STOCK_TRANSACTIONS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_STOCK_VIEW_PAST_DAYS_STOCK_TRANSACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View stock transactions..
        /// </summary>
        internal static string PERMISSION_ACTION_STOCK_VIEW_STOCK_TRANSACTIONS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_STOCK_VIEW_STOCK_TRANSACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Examine all member&apos;s access logs.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_ACCESS_STATS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_ACCESS_STATS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add new member account.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_ADD {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_ADD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change member&apos;s group (level).
        /// </summary>
        internal static string PERMISSION_ACTION_USER_CHANGE_USERGROUP {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_CHANGE_USERGROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Change member&apos;s username.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_CHANGE_USERNAME {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_CHANGE_USERNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete system member accounts.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_DELETE {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable member account.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_DISABLE {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_DISABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit member profiles.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_EDIT {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_EDIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable member account.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_ENABLE {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_ENABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset member password.
        /// </summary>
        internal static string PERMISSION_ACTION_USER_PASSWORD_RESET {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_USER_PASSWORD_RESET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Access waiting lines.
        /// </summary>
        internal static string PERMISSION_ACTION_WAITING_LINES_ACCESS {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_WAITING_LINES_ACCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage waiting lines.
        /// </summary>
        internal static string PERMISSION_ACTION_WAITING_LINES_MANAGE {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_WAITING_LINES_MANAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web API.
        /// </summary>
        internal static string PERMISSION_ACTION_WEB_API {
            get {
                return ResourceManager.GetString("PERMISSION_ACTION_WEB_API", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Applications.
        /// </summary>
        internal static string PERMISSION_GROUP_APPLICATIONS {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_APPLICATIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deployment.
        /// </summary>
        internal static string PERMISSION_GROUP_DEPLOYMENT {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_DEPLOYMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main.
        /// </summary>
        internal static string PERMISSION_GROUP_MAIN {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_MAIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Management.
        /// </summary>
        internal static string PERMISSION_GROUP_MANAGEMENT {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_MANAGEMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Monitoring.
        /// </summary>
        internal static string PERMISSION_GROUP_MONITORING {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_MONITORING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Publish news.
        /// </summary>
        internal static string PERMISSION_GROUP_NEWS {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_NEWS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Register transactions.
        /// </summary>
        internal static string PERMISSION_GROUP_REGISTER_TRANSACTIONS {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_REGISTER_TRANSACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports.
        /// </summary>
        internal static string PERMISSION_GROUP_REPORTS {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_REPORTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sales.
        /// </summary>
        internal static string PERMISSION_GROUP_SALE {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_SALE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shifts.
        /// </summary>
        internal static string PERMISSION_GROUP_SHIFT {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_SHIFT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Members.
        /// </summary>
        internal static string PERMISSION_GROUP_USER {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web API.
        /// </summary>
        internal static string PERMISSION_GROUP_WEB_API {
            get {
                return ResourceManager.GetString("PERMISSION_GROUP_WEB_API", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pay in.
        /// </summary>
        internal static string PERMISSION_REGISTER_TRANSACTIONS_PAY_IN {
            get {
                return ResourceManager.GetString("PERMISSION_REGISTER_TRANSACTIONS_PAY_IN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pay out.
        /// </summary>
        internal static string PERMISSION_REGISTER_TRANSACTIONS_PAY_OUT {
            get {
                return ResourceManager.GetString("PERMISSION_REGISTER_TRANSACTIONS_PAY_OUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal file.
        /// </summary>
        internal static string PERSONAL_FILE {
            get {
                return ResourceManager.GetString("PERSONAL_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On application startup and logon.
        /// </summary>
        internal static string PERSONAL_FILE_ACTIVATION_TYPE_LAUNCH {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_ACTIVATION_TYPE_LAUNCH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On logon and shutdown.
        /// </summary>
        internal static string PERSONAL_FILE_ACTIVATION_TYPE_LOGIN {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_ACTIVATION_TYPE_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rollback to initial setup when disconnecting. Disable on next login all personal files saved in the initial setup (overwriting).
        /// </summary>
        internal static string PERSONAL_FILE_OPTION_CLEANUP {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_OPTION_CLEANUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Include subdirectories.
        /// </summary>
        internal static string PERSONAL_FILE_OPTION_INCLUDE_SUB_DIRECTORIES {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_OPTION_INCLUDE_SUB_DIRECTORIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Copy back to user folder when disconnecting.
        /// </summary>
        internal static string PERSONAL_FILE_OPTION_STORABLE {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_OPTION_STORABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Storage status contains personal files and other files you&apos;re stored on remote storage.
        /// </summary>
        internal static string PERSONAL_FILE_QUOTA_TIP {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_QUOTA_TIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Show shortcut in Start &gt; this user folder.
        /// </summary>
        internal static string PERSONAL_FILE_SHOW_SHORTCUT {
            get {
                return ResourceManager.GetString("PERSONAL_FILE_SHOW_SHORTCUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal files.
        /// </summary>
        internal static string PERSONAL_FILES {
            get {
                return ResourceManager.GetString("PERSONAL_FILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal storage.
        /// </summary>
        internal static string PERSONAL_STORAGE {
            get {
                return ResourceManager.GetString("PERSONAL_STORAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone.
        /// </summary>
        internal static string PHONE_NUMBER {
            get {
                return ResourceManager.GetString("PHONE_NUMBER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Play sound on.
        /// </summary>
        internal static string PLAY_SOUND {
            get {
                return ResourceManager.GetString("PLAY_SOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please wait....
        /// </summary>
        internal static string PLEASE_WAIT {
            get {
                return ResourceManager.GetString("PLEASE_WAIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Points.
        /// </summary>
        internal static string POINTS {
            get {
                return ResourceManager.GetString("POINTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Points payment.
        /// </summary>
        internal static string POINTS_PAYMENT {
            get {
                return ResourceManager.GetString("POINTS_PAYMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Points price.
        /// </summary>
        internal static string POINTS_PRICE {
            get {
                return ResourceManager.GetString("POINTS_PRICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Total.
        /// </summary>
        internal static string POINTS_TOTAL {
            get {
                return ResourceManager.GetString("POINTS_TOTAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Policies.
        /// </summary>
        internal static string POLICIES {
            get {
                return ResourceManager.GetString("POLICIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port.
        /// </summary>
        internal static string PORT {
            get {
                return ResourceManager.GetString("PORT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Postal code.
        /// </summary>
        internal static string POST_CODE {
            get {
                return ResourceManager.GetString("POST_CODE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shut down computer.
        /// </summary>
        internal static string POWER_SAVE_MODE_SHUT_DOWN {
            get {
                return ResourceManager.GetString("POWER_SAVE_MODE_SHUT_DOWN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sleep.
        /// </summary>
        internal static string POWER_SAVE_MODE_SLEEP {
            get {
                return ResourceManager.GetString("POWER_SAVE_MODE_SLEEP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prepaid used.
        /// </summary>
        internal static string PREPAID_TIME_USED {
            get {
                return ResourceManager.GetString("PREPAID_TIME_USED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preset minutes.
        /// </summary>
        internal static string PRESET_SALE_TIME {
            get {
                return ResourceManager.GetString("PRESET_SALE_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Preset money.
        /// </summary>
        internal static string PRESET_SALE_TIME_MONEY {
            get {
                return ResourceManager.GetString("PRESET_SALE_TIME_MONEY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        internal static string PREVIOUS {
            get {
                return ResourceManager.GetString("PREVIOUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Price.
        /// </summary>
        internal static string PRICE {
            get {
                return ResourceManager.GetString("PRICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pricing.
        /// </summary>
        internal static string PRICING {
            get {
                return ResourceManager.GetString("PRICING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print.
        /// </summary>
        internal static string PRINT {
            get {
                return ResourceManager.GetString("PRINT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print Z-report.
        /// </summary>
        internal static string PRINT_Z {
            get {
                return ResourceManager.GetString("PRINT_Z", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Priority.
        /// </summary>
        internal static string PRIORITY {
            get {
                return ResourceManager.GetString("PRIORITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceeds.
        /// </summary>
        internal static string PROCEEDS {
            get {
                return ResourceManager.GetString("PROCEEDS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceeds current.
        /// </summary>
        internal static string PROCEEDS_CURRENT {
            get {
                return ResourceManager.GetString("PROCEEDS_CURRENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceeds deposits.
        /// </summary>
        internal static string PROCEEDS_DEPOSITS {
            get {
                return ResourceManager.GetString("PROCEEDS_DEPOSITS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceeds previous.
        /// </summary>
        internal static string PROCEEDS_PREVIOUS {
            get {
                return ResourceManager.GetString("PROCEEDS_PREVIOUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Proceeds sales.
        /// </summary>
        internal static string PROCEEDS_SALES {
            get {
                return ResourceManager.GetString("PROCEEDS_SALES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process.
        /// </summary>
        internal static string PROCESS {
            get {
                return ResourceManager.GetString("PROCESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to (Experimental) Add as task.
        /// </summary>
        internal static string PROCESS_ADD_AS_TASK {
            get {
                return ResourceManager.GetString("PROCESS_ADD_AS_TASK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Command line.
        /// </summary>
        internal static string PROCESS_COMMAND_LINE {
            get {
                return ResourceManager.GetString("PROCESS_COMMAND_LINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current directory.
        /// </summary>
        internal static string PROCESS_CURRENT_DIRECTORY {
            get {
                return ResourceManager.GetString("PROCESS_CURRENT_DIRECTORY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Id.
        /// </summary>
        internal static string PROCESS_ID {
            get {
                return ResourceManager.GetString("PROCESS_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminate.
        /// </summary>
        internal static string PROCESS_TERMINATE {
            get {
                return ResourceManager.GetString("PROCESS_TERMINATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminate process tree.
        /// </summary>
        internal static string PROCESS_TERMINATE_TREE {
            get {
                return ResourceManager.GetString("PROCESS_TERMINATE_TREE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processes.
        /// </summary>
        internal static string PROCESSES {
            get {
                return ResourceManager.GetString("PROCESSES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string PRODCUT_ORDER_ID {
            get {
                return ResourceManager.GetString("PRODCUT_ORDER_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product.
        /// </summary>
        internal static string PRODUCT {
            get {
                return ResourceManager.GetString("PRODUCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allow client order.
        /// </summary>
        internal static string PRODUCT_ALLOW_CLIENT_ORDER {
            get {
                return ResourceManager.GetString("PRODUCT_ALLOW_CLIENT_ORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bundle contains verified stock.
        /// </summary>
        internal static string PRODUCT_BUNDLE_SELF_STOCK {
            get {
                return ResourceManager.GetString("PRODUCT_BUNDLE_SELF_STOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No description available.
        /// </summary>
        internal static string PRODUCT_DESCRIPTION_NULL {
            get {
                return ResourceManager.GetString("PRODUCT_DESCRIPTION_NULL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disallow client order.
        /// </summary>
        internal static string PRODUCT_DISALLOW_CLIENT_ORDER {
            get {
                return ResourceManager.GetString("PRODUCT_DISALLOW_CLIENT_ORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disallow order with no customer.
        /// </summary>
        internal static string PRODUCT_DISALLOW_NO_CUSTOMER_ORDER {
            get {
                return ResourceManager.GetString("PRODUCT_DISALLOW_NO_CUSTOMER_ORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disallow sale.
        /// </summary>
        internal static string PRODUCT_DISALLOW_SALE {
            get {
                return ResourceManager.GetString("PRODUCT_DISALLOW_SALE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disallow sale if out of stock.
        /// </summary>
        internal static string PRODUCT_DISALLOW_SALE_OUT_OF_STOCK {
            get {
                return ResourceManager.GetString("PRODUCT_DISALLOW_SALE_OUT_OF_STOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        internal static string PRODUCT_FILTER {
            get {
                return ResourceManager.GetString("PRODUCT_FILTER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any group.
        /// </summary>
        internal static string PRODUCT_FILTER_GROUP_ANY {
            get {
                return ResourceManager.GetString("PRODUCT_FILTER_GROUP_ANY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any status.
        /// </summary>
        internal static string PRODUCT_FILTER_STATUS_ANY {
            get {
                return ResourceManager.GetString("PRODUCT_FILTER_STATUS_ANY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply selected product filters.
        /// </summary>
        internal static string PRODUCT_FILTER_TIP {
            get {
                return ResourceManager.GetString("PRODUCT_FILTER_TIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any type.
        /// </summary>
        internal static string PRODUCT_FILTER_TYPE_ANY {
            get {
                return ResourceManager.GetString("PRODUCT_FILTER_TYPE_ANY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product group.
        /// </summary>
        internal static string PRODUCT_GROUP {
            get {
                return ResourceManager.GetString("PRODUCT_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product groups.
        /// </summary>
        internal static string PRODUCT_GROUPS {
            get {
                return ResourceManager.GetString("PRODUCT_GROUPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product ID.
        /// </summary>
        internal static string PRODUCT_ID {
            get {
                return ResourceManager.GetString("PRODUCT_ID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Image.
        /// </summary>
        internal static string PRODUCT_IMAGE {
            get {
                return ResourceManager.GetString("PRODUCT_IMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product minutes.
        /// </summary>
        internal static string PRODUCT_MINUTES {
            get {
                return ResourceManager.GetString("PRODUCT_MINUTES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product name.
        /// </summary>
        internal static string PRODUCT_NAME {
            get {
                return ResourceManager.GetString("PRODUCT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Accept.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_ACCEPT {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_ACCEPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_CANCEL {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_CANCEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_COMPLETE {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_COMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pay.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_PAY {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_PAY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Update.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_UPDATE {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_VIEW {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_VIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Void.
        /// </summary>
        internal static string PRODUCT_ORDER_ACTION_VOID {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_ACTION_VOID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order contains multiple products.
        /// </summary>
        internal static string PRODUCT_ORDER_MULTIPLE_PRODUCTS {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_MULTIPLE_PRODUCTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order attributes.
        /// </summary>
        internal static string PRODUCT_ORDER_OPTIONS {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_OPTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prefered payment method.
        /// </summary>
        internal static string PRODUCT_ORDER_PREFERED_PAYMENT_METHOD {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_PREFERED_PAYMENT_METHOD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending acceptance.
        /// </summary>
        internal static string PRODUCT_ORDER_STATE_PENDING_ACCEPT {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_STATE_PENDING_ACCEPT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending delivery.
        /// </summary>
        internal static string PRODUCT_ORDER_STATE_PENDING_DELIVERY {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_STATE_PENDING_DELIVERY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pending payment.
        /// </summary>
        internal static string PRODUCT_ORDER_STATE_PENDING_PAYMENT {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_STATE_PENDING_PAYMENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processed.
        /// </summary>
        internal static string PRODUCT_ORDER_STATE_PROCESSED {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_STATE_PROCESSED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User note.
        /// </summary>
        internal static string PRODUCT_ORDER_USER_NOTE {
            get {
                return ResourceManager.GetString("PRODUCT_ORDER_USER_NOTE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannnot sale this product.
        /// </summary>
        internal static string PRODUCT_SALE_DISALLOWED {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_DISALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot sale during this period.
        /// </summary>
        internal static string PRODUCT_SALE_DISALLOWED_PERIOD {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_DISALLOWED_PERIOD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Order exceeds stock.
        /// </summary>
        internal static string PRODUCT_SALE_EXCEEDS_STOCK {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_EXCEEDS_STOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Guest cannot sale this product.
        /// </summary>
        internal static string PRODUCT_SALE_GUEST_DISALLOWED {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_GUEST_DISALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scanned barcode does not marked &apos;{0}&apos;, only products marked &apos;{0}&apos; can proceed here..
        /// </summary>
        internal static string PRODUCT_SALE_MARKED_INCORRECT_BARCODE_SCANNED {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_MARKED_INCORRECT_BARCODE_SCANNED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Marked product &apos;{0}&apos; already in cart &apos;{1}&apos;.
        ///
        ///Remove the product &apos;{0}&apos; in the cart &apos;{1}&apos;?.
        /// </summary>
        internal static string PRODUCT_SALE_MARKED_PRODUCT_ALREADY_IN_CART_REMOVE_VERIFICATION {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_MARKED_PRODUCT_ALREADY_IN_CART_REMOVE_VERIFICATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Marked product &apos;{0}&apos; already in other staff&apos;s cart &apos;{1}&apos;.
        ///
        ///Ask &apos;{3}&apos; to confirm and remove the product from the cart &apos;{1}&apos;..
        /// </summary>
        internal static string PRODUCT_SALE_MARKED_PRODUCT_ALREADY_IN_OTHER_USERS_CART {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_MARKED_PRODUCT_ALREADY_IN_OTHER_USERS_CART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Marked product &apos;{0}&apos; can only be added by scanning &apos;{0}&apos;, manual input boxes are disabled for this product.
        ///
        ///Please scan corresponding the barcode as &apos;{0}&apos; to proceed, or choose another product..
        /// </summary>
        internal static string PRODUCT_SALE_MARKED_PRODUCT_CAN_ONLY_BE_ADDED_BY_SCANNER {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_MARKED_PRODUCT_CAN_ONLY_BE_ADDED_BY_SCANNER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Marked product &apos;{0}&apos; can only be added to cart at one time.
        ///
        ///This product has already been added to cart &apos;{1}&apos;..
        /// </summary>
        internal static string PRODUCT_SALE_MARKED_PRODUCT_CAN_ONLY_BE_ADDED_ONE_TIME {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_MARKED_PRODUCT_CAN_ONLY_BE_ADDED_ONE_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Out of stock.
        /// </summary>
        internal static string PRODUCT_SALE_OUT_OF_STOCK {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_OUT_OF_STOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Your profile cannot sale this product.
        /// </summary>
        internal static string PRODUCT_SALE_USER_DISALLOWED {
            get {
                return ResourceManager.GetString("PRODUCT_SALE_USER_DISALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stock alert.
        /// </summary>
        internal static string PRODUCT_STOCK_ALERT {
            get {
                return ResourceManager.GetString("PRODUCT_STOCK_ALERT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable stock.
        /// </summary>
        internal static string PRODUCT_STOCK_ENABLE {
            get {
                return ResourceManager.GetString("PRODUCT_STOCK_ENABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product stock target is different to proxy.
        /// </summary>
        internal static string PRODUCT_STOCK_TARGET_DIFFERENT {
            get {
                return ResourceManager.GetString("PRODUCT_STOCK_TARGET_DIFFERENT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product type.
        /// </summary>
        internal static string PRODUCT_TYPE {
            get {
                return ResourceManager.GetString("PRODUCT_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bundle.
        /// </summary>
        internal static string PRODUCT_TYPE_BUNDLE {
            get {
                return ResourceManager.GetString("PRODUCT_TYPE_BUNDLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Product.
        /// </summary>
        internal static string PRODUCT_TYPE_PRODUCT {
            get {
                return ResourceManager.GetString("PRODUCT_TYPE_PRODUCT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string PRODUCT_TYPE_TIME {
            get {
                return ResourceManager.GetString("PRODUCT_TYPE_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Products.
        /// </summary>
        internal static string PRODUCTS {
            get {
                return ResourceManager.GetString("PRODUCTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display order.
        /// </summary>
        internal static string PRODUCTS_DISPLAY_ORDER {
            get {
                return ResourceManager.GetString("PRODUCTS_DISPLAY_ORDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Products selected.
        /// </summary>
        internal static string PRODUCTS_SELECTED {
            get {
                return ResourceManager.GetString("PRODUCTS_SELECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tax system type.
        /// </summary>
        internal static string PRODUCTS_TAX_SYSTEM_TYPE {
            get {
                return ResourceManager.GetString("PRODUCTS_TAX_SYSTEM_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Member.
        /// </summary>
        internal static string PROFILE {
            get {
                return ResourceManager.GetString("PROFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profiles.
        /// </summary>
        internal static string PROFILES {
            get {
                return ResourceManager.GetString("PROFILES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profiles and Groups.
        /// </summary>
        internal static string PROFILES_AND_GROUPS {
            get {
                return ResourceManager.GetString("PROFILES_AND_GROUPS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Progress.
        /// </summary>
        internal static string PROGRESS {
            get {
                return ResourceManager.GetString("PROGRESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please scan the member&apos;s RFID card.
        /// </summary>
        internal static string PROMPT_SCAN_RFID_CARD {
            get {
                return ResourceManager.GetString("PROMPT_SCAN_RFID_CARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properities.
        /// </summary>
        internal static string PROPERTIES {
            get {
                return ResourceManager.GetString("PROPERTIES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Provider.
        /// </summary>
        internal static string PROVIDER {
            get {
                return ResourceManager.GetString("PROVIDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Publisher.
        /// </summary>
        internal static string PUBLISHER {
            get {
                return ResourceManager.GetString("PUBLISHER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paid time.
        /// </summary>
        internal static string PURCHASE_DATE_TIME {
            get {
                return ResourceManager.GetString("PURCHASE_DATE_TIME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outbound.
        /// </summary>
        internal static string PURCHASES {
            get {
                return ResourceManager.GetString("PURCHASES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Qty.
        /// </summary>
        internal static string QTY {
            get {
                return ResourceManager.GetString("QTY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quality.
        /// </summary>
        internal static string QUALITY {
            get {
                return ResourceManager.GetString("QUALITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quantity.
        /// </summary>
        internal static string QUANTITY {
            get {
                return ResourceManager.GetString("QUANTITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        internal static string QUESTION {
            get {
                return ResourceManager.GetString("QUESTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allow negative balance?.
        /// </summary>
        internal static string QUESTION_ALLOW_NEGATIVE_BALANCE {
            get {
                return ResourceManager.GetString("QUESTION_ALLOW_NEGATIVE_BALANCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check in this asset?.
        /// </summary>
        internal static string QUESTION_ASSET_CHECK_IN {
            get {
                return ResourceManager.GetString("QUESTION_ASSET_CHECK_IN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Check out this asset?.
        /// </summary>
        internal static string QUESTION_ASSET_CHECK_OUT {
            get {
                return ResourceManager.GetString("QUESTION_ASSET_CHECK_OUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Since &apos;{0}&apos; asset is selected, the selection is for this member&apos;s assets, do you want to confirm and take the action?..
        /// </summary>
        internal static string QUESTION_ASSET_CHECK_OUT_TO {
            get {
                return ResourceManager.GetString("QUESTION_ASSET_CHECK_OUT_TO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete this item?.
        /// </summary>
        internal static string QUESTION_DELETE_ITEM {
            get {
                return ResourceManager.GetString("QUESTION_DELETE_ITEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete these items?.
        /// </summary>
        internal static string QUESTION_DELETE_MULTIPLE {
            get {
                return ResourceManager.GetString("QUESTION_DELETE_MULTIPLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete this!.
        /// </summary>
        internal static string QUESTION_DELETE_SINGLE {
            get {
                return ResourceManager.GetString("QUESTION_DELETE_SINGLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Downgrade &apos;{0}&apos; from manager to operator?.
        /// </summary>
        internal static string QUESTION_DOWNGRADE_MANAGER {
            get {
                return ResourceManager.GetString("QUESTION_DOWNGRADE_MANAGER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move to this reservation?.
        /// </summary>
        internal static string QUESTION_MOVE_RESERVATION {
            get {
                return ResourceManager.GetString("QUESTION_MOVE_RESERVATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply &apos;{0}&apos; to &apos;{1}&apos; items?.
        /// </summary>
        internal static string QUESTION_MULITPLE_ACTIONS {
            get {
                return ResourceManager.GetString("QUESTION_MULITPLE_ACTIONS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Print X-report now?.
        /// </summary>
        internal static string QUESTION_PRINT_X_REPORT {
            get {
                return ResourceManager.GetString("QUESTION_PRINT_X_REPORT", resourceCulture);
            }
        }
    }
}
