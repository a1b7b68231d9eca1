namespace ServerService
{
    /// <summary>
    /// The claims operators are checked for; each names its permission with <see cref="ClaimDescriptionAttribute"/>.
    /// </summary>
    public enum WelvinexClaimTypes
    {
        [ClaimDescription("Sale", "*", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "SALE", IsAssignable = true)]
        WELVINEX_SALE,

        [ClaimDescription("Sale", "VoidInvoices", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PERMISSION_ACTION_SALE_VOID_INVOICES", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        WELVINEX_ORDERVOIDINVOICES,

        [ClaimDescription("Sale", "CompleteUnpaidOrders", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PRODUCT_ORDER_ACTION_COMPLETE", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        WELVINEX_ORDER_COMPLETE_UNPAID,

        [ClaimDescription("Sale", "Deposit", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "DEPOSIT", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        ManageDeposits,

        [ClaimDescription("Sale", "Invoices", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "INVOICE_PLURAL", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        ManageInvoices,

        [ClaimDescription("Sale", "ProcessInvoices", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PRODUCT_ORDER_ACTION_PAY", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        ProcessInvoices,

        [ClaimDescription("Sale", "ChangePrintReceipts", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "ACTION_PRINT_RECEIPT_ENABLED", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        CanChangePrintReceipts,

        [ClaimDescription("Sale", "ViewPaidInvoices", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PERMISSION_ACTION_SALE_VIEW_PAID_INVOICES", IsAssignable = true)]
        UserInvoiceList_RO,

        [ClaimDescription("Sale", "View", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "SALES", IsAssignable = true)]
        UserSalesList_RO,

        [ClaimDescription("Sale", "Registers", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "REGISTER", IsAssignable = true, DependsOn = new[] { WELVINEX_SALE })]
        ManageRegisters,

        [ClaimDescription("RegisterTransactions", "PayIn", GroupKey = "PERMISSION_GROUP_REGISTER_TRANSACTIONS", NameKey = "PERMISSION_REGISTER_TRANSACTIONS_PAY_IN", IsAssignable = true)]
        RegTransPayIn,

        [ClaimDescription("RegisterTransactions", "PayOut", GroupKey = "PERMISSION_GROUP_REGISTER_TRANSACTIONS", NameKey = "PERMISSION_REGISTER_TRANSACTIONS_PAY_OUT", IsAssignable = true)]
        RegTransPayOut,

        [ClaimDescription("Stock", "Manage", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PERMISSION_ACTION_STOCK_MANAGE", IsAssignable = true)]
        ManageStocks,

        [ClaimDescription("Stock", "ViewStockTransactions", GroupKey = "PERMISSION_GROUP_SALE", NameKey = "PERMISSION_ACTION_STOCK_VIEW_STOCK_TRANSACTIONS", IsAssignable = true, DependsOn = new[] { ManageStocks })]
        ManageStockTransactions,

        [ClaimDescription("Shift", "ViewExpected", GroupKey = "PERMISSION_GROUP_SHIFT", NameKey = "PERMISSION_ACTION_SHIFT_VIEW_EXPECTED", IsAssignable = true)]
        ShiftShowExpected,

        [ClaimDescription("User", "Enable", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_ENABLE", IsAssignable = true)]
        UserEnable,

        [ClaimDescription("User", "Disable", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_DISABLE", IsAssignable = true)]
        UserDisable,

        [ClaimDescription("User", "Disable", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_DISABLE")]
        UsersDisable,

        [ClaimDescription("User", "ChangeUserGroup", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_CHANGE_USERGROUP", IsAssignable = true)]
        UsersGroupEdit,

        [ClaimDescription("User", "ChangeUserGroup", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_CHANGE_USERGROUP")]
        ManageUsersGroup,

        [ClaimDescription("User", "ManageGuests", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_GROUP_USER", IsAssignable = true)]
        ManageGuests,

        [ClaimDescription("User", "AccessStats", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_ACCESS_STATS", IsAssignable = true)]
        UserStatsGeneral,

        [ClaimDescription("User", "ChangeUsername", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_CHANGE_USERNAME", IsAssignable = true)]
        ChangeUsername,

        [ClaimDescription("User", "ChangeUserGroup", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_CHANGE_USERGROUP")]
        ChangeUsergroup,

        [ClaimDescription("User", "Edit", GroupKey = "PERMISSION_GROUP_USER", NameKey = "PERMISSION_ACTION_USER_EDIT", IsAssignable = true)]
        EditUser,

        [ClaimDescription("Monitoring", "UserManualLogin", GroupKey = "PERMISSION_GROUP_MONITORING", NameKey = "HEADER_LOGIN", IsAssignable = true)]
        UsersLogIn,

        [ClaimDescription("Monitoring", "ViewSlot", GroupKey = "PERMISSION_GROUP_MONITORING", NameKey = "VIEW", IsAssignable = true)]
        VIEW_SLOT,

        [ClaimDescription("Management", "Power", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "POWER_SAVE_MODE_SHUT_DOWN", IsAssignable = true)]
        HOST_CONTROL_POWER,

        [ClaimDescription("Management", "ModuleRestart", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "RESTART", IsAssignable = true)]
        HOST_CONTROL_RESTART_MODULE,

        [ClaimDescription("Management", "Maintenance", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "MAINTENANCE", IsAssignable = true)]
        HOST_MAINTENANCE,

        [ClaimDescription("Management", "Security", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "SECURITY", IsAssignable = true)]
        HOST_SECURITY,

        [ClaimDescription("WaitingLines", "Access", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "PERMISSION_ACTION_WAITING_LINES_ACCESS", IsAssignable = true)]
        WaitingLineLocate,

        [ClaimDescription("WaitingLines", "Manage", GroupKey = "PERMISSION_GROUP_MANAGEMENT", NameKey = "PERMISSION_ACTION_WAITING_LINES_MANAGE", IsAssignable = true, DependsOn = new[] { WaitingLineLocate })]
        WaitingLineManagement,
    }
}
