using System;
using System.Collections.Generic;
using SharedLib;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// An invoice of a product order.
    /// </summary>
    [Serializable]
    public class Invoice : EntityBase
    {
        public int UserId { get; set; }
        public DateTime CreatedTime { get; set; }
        public int? CreatedById { get; set; }
        public UserOperator CreatedBy { get; set; }
        public int? RegisterId { get; set; }
        public Register Register { get; set; }
        public Shift Shift { get; set; }
        public ProductOrder ProductOrder { get; set; }
        public decimal SubTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Total { get; set; }
        public bool IsVoided { get; set; }
        public InvoiceStatus Status { get; set; }
        public ISet<InvoiceLine> InvoiceLines { get; set; } = new HashSet<InvoiceLine>();
        public ISet<InvoicePayment> InvoicePayments { get; set; } = new HashSet<InvoicePayment>();
        public ISet<InvoiceVoid> Voids { get; set; } = new HashSet<InvoiceVoid>();
    }

    /// <summary>
    /// A line of an invoice.
    /// </summary>
    [Serializable]
    public class InvoiceLine : EntityBase, IDeletable
    {
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TaxRate { get; set; }
        public decimal Total { get; set; }
        public int PointsTotal { get; set; }
        public int PointsAward { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// An invoice line that can belong to a bundle line.
    /// </summary>
    [Serializable]
    public class InvoiceLineExtended : InvoiceLine
    {
        public int? BundleLineId { get; set; }
    }

    /// <summary>
    /// An invoice line of a time offer.
    /// </summary>
    [Serializable]
    public class InvoiceLineTime : InvoiceLineExtended
    {
    }

    /// <summary>
    /// An invoice line of fixed time.
    /// </summary>
    [Serializable]
    public class InvoiceLineTimeFixed : InvoiceLineExtended
    {
    }

    /// <summary>
    /// A payment made against an invoice.
    /// </summary>
    [Serializable]
    public class InvoicePayment : EntityBase
    {
        public int InvoiceId { get; set; }
        public decimal Amount { get; set; }
        public Payment Payment { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// A voiding of an invoice.
    /// </summary>
    [Serializable]
    public class InvoiceVoid : EntityBase
    {
        public int InvoiceId { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// A payment: an amount paid with a payment method.
    /// </summary>
    [Serializable]
    public class Payment : EntityBase
    {
        public int PaymentMethodId { get; set; }
        public decimal Amount { get; set; }
        public decimal AmountReceived { get; set; }
    }

    /// <summary>
    /// A payment method.
    /// </summary>
    [Serializable]
    public class PaymentMethod : EntityBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int DisplayOrder { get; set; }
        public PaymentMethodOptionType Options { get; set; }
        public Guid? PaymentProvider { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsManager { get; set; }
        public bool IsClient { get; set; }
        public bool IsPortal { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A payment paid into a user's deposit.
    /// </summary>
    [Serializable]
    public class DepositPayment : Payment
    {
        public int DepositTransactionId { get; set; }
    }

    /// <summary>
    /// A change of a user's deposit balance.
    /// </summary>
    [Serializable]
    public class DepositTransaction : EntityBase
    {
        public int UserId { get; set; }
        public DepositTransactionType Type { get; set; }
        public decimal Amount { get; set; }
        public decimal Balance { get; set; }
        public int? CreatedById { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime? ModifiedTime { get; set; }
    }

    /// <summary>
    /// Options of a payment method.
    /// </summary>
    [Flags]
    public enum PaymentMethodOptionType
    {
        None = 0,
        Cash = 1,
        FiscalReceiptMethod = 2,
    }
}
