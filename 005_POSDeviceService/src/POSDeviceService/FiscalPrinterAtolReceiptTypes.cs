namespace POSDeviceService
{
    /// <summary>
    /// Типы документов.
    /// </summary>
    public enum FiscalPrinterAtolReceiptTypes : uint
    {
        /// <summary>
        /// Закрытая смена.
        /// </summary>
        LIBFPTR_RT_CLOSED = 0,
        /// <summary>
        /// Чек прихода.
        /// </summary>
        LIBFPTR_RT_SELL = 1,
        /// <summary>
        /// Чек возврата прихода.
        /// </summary>
        LIBFPTR_RT_SELL_RETURN = 2,
        /// <summary>
        /// Чек коррекции прихода.
        /// </summary>
        LIBFPTR_RT_SELL_CORRECTION = 7,
        /// <summary>
        /// Чек расхода.
        /// </summary>
        LIBFPTR_RT_BUY = 4,
        /// <summary>
        /// Чек возврата расхода.
        /// </summary>
        LIBFPTR_RT_BUY_RETURN = 5,
        /// <summary>
        /// Чек коррекции расхода.
        /// </summary>
        LIBFPTR_RT_BUY_CORRECTION = 9
    }
}
