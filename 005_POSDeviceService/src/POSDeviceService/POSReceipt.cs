using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace POSDeviceService
{
    /// <summary>
    /// Чек на оплату.
    /// </summary>
    [DataContract]
    public class POSReceipt
    {
        /// <summary>
        /// Итого к оплате.
        /// </summary>
        [DataMember]
        public decimal Total
        {
            // The total is recomputed from Entries on every read, and Payments are not included. A
            // null Entries gives zero.
            get { return Entries?.Select(entry => entry.Total).Sum() ?? decimal.Zero; }
            // The empty setter lets the data contract serializer assign a value on read, while the
            // total stays derived from Entries.
            private set { }
        }

        /// <summary>
        /// Список оплат.
        /// </summary>
        [DataMember]
        public IEnumerable<POSReceiptPaymentEntry> Payments { get; set; } = Enumerable.Empty<POSReceiptPaymentEntry>();

        /// <summary>
        /// Входящие позиции в чек.
        /// </summary>
        [DataMember]
        public IEnumerable<POSReceiptItemEntry> Entries { get; set; } = Enumerable.Empty<POSReceiptItemEntry>();
    }
}
