namespace POSDeviceService
{
    /// <summary>
    /// Состояние выполнения операции печати фискального документа.
    /// </summary>
    public enum FiscalPrinterReceiptPrintStatus
    {
        /// <summary>
        /// Операция успешно завершена.
        /// </summary>
        OK,
        /// <summary>
        /// Ошибка при открытии чека.
        /// </summary>
        DocumentOpenFailed,
        /// <summary>
        /// Документ закрыт, но состояние неизвестно. Возможно из-за перегрева головки.
        /// </summary>
        DocumentClosedStatusUnknown,
        /// <summary>
        /// Документ аннулирован.
        /// </summary>
        DocumentCanceled,
        /// <summary>
        /// Печать документа не удалась. Возможно проблема в принтере.
        /// </summary>
        PrintFailed,
        /// <summary>
        /// Отменено пользователем.
        /// </summary>
        UserCanceled
    }
}
