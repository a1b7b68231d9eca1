using System;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A cash register.
    /// </summary>
    [Serializable]
    public class Register : EntityBase
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public string MacAddress { get; set; }
        public decimal StartCash { get; set; }
        public int? IdleTimeout { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// An operator's shift on a register.
    /// </summary>
    [Serializable]
    public class Shift : EntityBase
    {
        public int RegisterId { get; set; }
        public bool IsActive { get; set; }
        public bool IsEnding { get; set; }
    }

    /// <summary>
    /// The count of one payment method when a shift closes.
    /// </summary>
    [Serializable]
    public class ShiftCount : EntityBase
    {
        public int PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public decimal StartCash { get; set; }
        public decimal Sales { get; set; }
        public decimal Deposits { get; set; }
        public decimal PayIns { get; set; }
        public decimal PayOuts { get; set; }
        public decimal Refunds { get; set; }
        public decimal Withdrawals { get; set; }
        public decimal Expected { get; set; }
        public decimal Actual { get; set; }
        public decimal Difference { get; set; }
    }

    /// <summary>
    /// A change of a product's stock.
    /// </summary>
    [Serializable]
    public class StockTransaction : EntityBase
    {
        public int ProductId { get; set; }
        public StockTransactionType Type { get; set; }
        public decimal Amount { get; set; }
        public decimal OnHand { get; set; }
        public int? SourceProductId { get; set; }
        public decimal? SourceProductAmount { get; set; }
        public decimal? SourceProductOnHand { get; set; }
        public int? CreatedById { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// A money unit (coin or note) used to count cash.
    /// </summary>
    [Serializable]
    public class MonetaryUnit : EntityBase
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public int DisplayOrder { get; set; }
    }

    /// <summary>
    /// A preset amount of time (minutes) offered for sale.
    /// </summary>
    [Serializable]
    public class PresetTimeSale : EntityBase
    {
        public int Value { get; set; }
        public int DisplayOrder { get; set; }
    }

    /// <summary>
    /// A preset amount of money offered for time sale.
    /// </summary>
    [Serializable]
    public class PresetTimeSaleMoney : EntityBase
    {
        public decimal Value { get; set; }
        public int DisplayOrder { get; set; }
    }
}
