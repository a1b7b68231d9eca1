using System.Runtime.Serialization;

namespace POSDeviceService
{
    /// <summary>
    /// Входящая позиция с позициями оплаты.
    /// </summary>
    [DataContract]
    public class POSReceiptPaymentEntry : POSReceiptEntryBase
    {
        /// <summary>
        /// Метод оплаты.
        /// </summary>
        [DataMember]
        public FiscalPrinterPaymentMethods PaymentMethod { get; set; }

        /// <summary>
        /// Сумма оплаты.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }
    }
}
