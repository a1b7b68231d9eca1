namespace POSDeviceService
{
    /// <summary>
    /// Типы оплаты.
    /// </summary>
    public enum FiscalPrinterAtolPaymentMethods : uint
    {
        /// <summary>
        /// Наличными.
        /// </summary>
        LIBFPTR_PT_CASH = 0,
        /// <summary>
        /// Электронными.
        /// </summary>
        LIBFPTR_PT_ELECTRONICALLY = 1,
        /// <summary>
        /// Предварительной оплатой (подарочным сертификатом).
        /// </summary>
        LIBFPTR_PT_PREPAID = 2,
        /// <summary>
        /// Постоплатой (в кредит).
        /// </summary>
        LIBFPTR_PT_CREDIT = 3,
        /// <summary>
        /// Встречным представлением (бартер).
        /// </summary>
        LIBFPTR_PT_OTHER = 4,
        /// <summary>
        /// Безналичный платеж.
        /// </summary>
        LIBFPTR_PT_6 = 5,
        /// <summary>
        /// Безналичный платеж.
        /// </summary>
        LIBFPTR_PT_7 = 6,
        /// <summary>
        /// Безналичный платеж.
        /// </summary>
        LIBFPTR_PT_8 = 7,
        /// <summary>
        /// Безналичный платеж.
        /// </summary>
        LIBFPTR_PT_9 = 8,
        /// <summary>
        /// Безналичный платеж.
        /// </summary>
        LIBFPTR_PT_10 = 9
    }
}
