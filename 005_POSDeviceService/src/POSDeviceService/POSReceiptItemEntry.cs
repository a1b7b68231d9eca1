using System.Runtime.Serialization;

namespace POSDeviceService
{
    /// <summary>
    /// Входящая позиция с позициями оплаты.
    /// </summary>
    [DataContract]
    public class POSReceiptItemEntry : POSReceiptEntryBase
    {
        /// <summary>
        /// Наименование единицы измерения.
        /// </summary>
        [DataMember]
        public string UnitName { get; set; }

        /// <summary>
        /// Сумма к оплате.
        /// </summary>
        [DataMember]
        public decimal Total { get; set; }

        /// <summary>
        /// Цена за единицу.
        /// <see cref="Total"/> / <see cref="Quantity"/>.
        /// </summary>
        [DataMember]
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Количество в оплачиваемых единицах измерения.
        /// </summary>
        [DataMember]
        public int Quantity { get; set; }

        /// <summary>
        /// Ставка НДС в процентах (в которых расчитывается значение параметра) по первому элементу НДС в позиции с индексом 0 - 0.20 для 20%. Отрицательное значение считается отсутствием налога.
        /// </summary>
        [DataMember]
        public decimal TaxRate { get; set; }

        /// <summary>
        /// Сумма НДС в рублях.
        /// </summary>
        [DataMember]
        public decimal TaxValue { get; set; }
    }
}
