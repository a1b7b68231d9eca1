namespace SharedLib.Commands
{
    /// <summary>
    /// Operations a manager sends to the service.
    /// </summary>
    public enum ManagerToServiceOpType
    {
        AppUpdateEntity,
        AppRemoveEntity,
        AppRenameEntity,
        AppGetImageEntity,
        AppMoveEntity,
        AppStatGetEntity,

        AppEnterpriseGetEntity,
        AppEnterpriseAddEntity,
        AppEnterpriseUpdateEntity,
        AppEnterpriseRemoveEntity,

        AppCategoryGetEntity,
        AppCategoryAddEntity,
        AppCategoryUpdateEntity,
        AppCategoryRemoveEntity,
        AppCategoryMoveEntity,

        SecurityProfileGetEntity,
        SecurityProfileAddEntity,
        SecurityProfileUpdateEntity,
        SecurityProfileRemoveEntity,

        NewsGetAll,

        ProductGet,
        ProductGetBasic,
        ProductAdd,
        ProductUpdate,
        ProductUpdateBasic,
        ProductPrioritySet,
        ProductGroupUpdate,
        ProductGroupRemove,

        ProductOrderGet,
        ProductOrderOpenInfoGet,
        ProductOrderInvoice,
        ProductOrderCancel,
        ProductOrderAccept,
        ProductOrderCompleteOrder,
        ProductOrderLineUpdateState,

        RepBillProfileGet,
        RepBillProfileAdd,
        RepBillProfileUpdate,
        RepBillProfileRemove,

        InvoiceGet,
        InvoiceRefundGet,
        InvoicePaymentGet,
        InvoicePayment,
        InvoiceVoid,

        DepositTransactionGet,
        DepositTransactionInfoGet,
        DepositAdd,
        DepositWithdraw,
        DepositVoid,
        DepositBalanceGet,
        DepositPaymentGet,
        PointsBalanceGet,

        StockTransactionGet,
        StockGet,
        StockGetLogical,
        StockAdd,
        StockRemove,
        StockSet,

        PaymentMethodGet,
        PaymentMethodUpdate,

        SettingGet,
        SettingSet,

        AttributeGet,
        AttributeAdd,
        AttributeUpdate,
        AttributeRemove,
        UserAttributeGet,
        UserAttributeSetValue,

        Power,
        RestartModule,
        SetHostLockState,
        SetHostMaintenanceMode,
        SetHostOutOfOrderState,
        SetHostSecurityState,
        UserLogout,
    }
}
