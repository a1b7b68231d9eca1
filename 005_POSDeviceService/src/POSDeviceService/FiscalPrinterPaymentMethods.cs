namespace POSDeviceService
{
    /// <summary>
    /// Типы оплат.
    /// </summary>
    public enum FiscalPrinterPaymentMethods
    {
        /// <summary>
        /// Наличные деньги.
        /// </summary>
        Cash,
        /// <summary>
        /// Кредитная карта.
        /// </summary>
        CreditCard,
        /// <summary>
        /// Иное
        /// </summary>
        Other
    }
}
