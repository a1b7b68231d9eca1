using System.Runtime.Serialization;

namespace POSDeviceService
{
    /// <summary>
    /// Входящая позиция чека.
    /// </summary>
    [DataContract]
    public class POSReceiptEntryBase
    {
        /// <summary>
        /// Наименование позиции.
        /// </summary>
        [DataMember]
        public string Description { get; set; }
    }
}
