using Atol.Drivers10.Fptr;

namespace POSDeviceService
{
    /// <summary>
    /// Информация об открытом чеке.
    /// </summary>
    public class FiscalPrinterAtolReceipt
    {
        /// <summary>
        /// Тип чека. Согласно <see cref="FiscalPrinterAtolReceiptTypes"/>.
        /// </summary>
        public uint Type { get; set; }

        /// <summary>
        /// Номер текущего чека.
        /// </summary>
        public uint ReceiptNumber { get; set; }

        /// <summary>
        /// Номер открытого документа.
        /// </summary>
        public uint DocumentNumber { get; set; }

        /// <summary>
        /// Сумма чека.
        /// </summary>
        public double Sum { get; set; }

        /// <summary>
        /// Остаток к оплате.
        /// </summary>
        public double Remainder { get; set; }

        /// <summary>
        /// Сумма сдачи при закрытии чека продажи.
        /// </summary>
        public double Change { get; set; }
    }
}
