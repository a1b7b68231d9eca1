using System;
using System.Collections.Generic;
using Welvinex.DAL.Entities;

namespace ServerService
{
    /// <summary>
    /// Sales of a period: products, time and sessions.
    /// </summary>
    [Serializable]
    public class SaleReport
    {
        public IEnumerable<SaleReportItem> Products { get; set; } = new List<SaleReportItem>();
        public decimal ProductTotal { get; set; }
        public IEnumerable<SaleReportItem> FixedTime { get; set; } = new List<SaleReportItem>();
        public decimal TimeTotal { get; set; }
        public int SessionTimeMinutes { get; set; }
        public decimal SessionTimeTotal { get; set; }
        public IEnumerable<SaleReportItem> DeletedTimeProducts { get; set; } = new List<SaleReportItem>();
        public decimal DeletedTimeTotal { get; set; }
    }

    /// <summary>
    /// A product (or time) line of a sale report.
    /// </summary>
    [Serializable]
    public class SaleReportItem
    {
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// A summary of the sales and money of a period.
    /// </summary>
    [Serializable]
    public class SaleSummaryReport
    {
        public int InvoiceCount { get; set; }
        public decimal Invoiced { get; set; }
        public decimal Cost { get; set; }
        public decimal Tax { get; set; }
        public decimal Revenue { get; set; }
        public decimal Total { get; set; }
        public decimal InvoicePaymentTotal { get; set; }
        public decimal DepositPaymentTotal { get; set; }
        public decimal NonDepositSales { get; set; }
        public decimal Outstanding { get; set; }
        public decimal Proceeds { get; set; }
        public decimal ProceedsCurrent { get; set; }
        public decimal ProceedsPrevious { get; set; }
        public decimal Withdrawals { get; set; }
        public decimal RefundsTotal { get; set; }
        public decimal PayInsOutsTotal { get; set; }
        public int VoidedInvoicesCount { get; set; }
        public decimal VoidedInvocesTotal { get; set; }
        public IDictionary<int, PaymentMethodSummary> PaymentsByMethod { get; set; } = new Dictionary<int, PaymentMethodSummary>();
        public IDictionary<int, PaymentMethodSummary> ProceedsByMethod { get; set; } = new Dictionary<int, PaymentMethodSummary>();
        public IDictionary<int, PaymentMethodSummary> RefundsByMethod { get; set; } = new Dictionary<int, PaymentMethodSummary>();
        public IDictionary<int, OperatorSummary> InvoicedByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> VoidsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> ProceedsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> RefundsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> PayInsOutsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> WithdrawalsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
        public IDictionary<int, OperatorSummary> TotalsByOperator { get; set; } = new Dictionary<int, OperatorSummary>();
    }

    /// <summary>
    /// Money of one payment method in a summary.
    /// </summary>
    [Serializable]
    public class PaymentMethodSummary
    {
        public int PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public decimal PaymentTotal { get; set; }
        public int TotalPaymentCount { get; set; }
        public decimal InvoicePaymentTotal { get; set; }
        public int InvoicePaymentCount { get; set; }
    }

    /// <summary>
    /// Money one operator handled in a summary.
    /// </summary>
    [Serializable]
    public class OperatorSummary
    {
        public int OperatorId { get; set; }
        public string OperatorName { get; set; }
        public int Count { get; set; }
        public decimal Total { get; set; }
        public int InvoiceCount { get; set; }
        public decimal InvoicePaymentTotal { get; set; }
        public decimal PaymentTotal { get; set; }
    }

    /// <summary>
    /// The money of a shift, by payment method.
    /// </summary>
    [Serializable]
    public class ShiftSummaryReport
    {
        public decimal StartCash { get; set; }
        public decimal PayIns { get; set; }
        public decimal PayOuts { get; set; }
        public IDictionary<int, PaymentSummary> Payments { get; set; } = new Dictionary<int, PaymentSummary>();
        public IDictionary<int, PaymentSummary> DepositPayments { get; set; } = new Dictionary<int, PaymentSummary>();
        public IDictionary<int, PaymentSummary> Refunds { get; set; } = new Dictionary<int, PaymentSummary>();
        public IDictionary<int, PaymentSummary> Withdrawals { get; set; } = new Dictionary<int, PaymentSummary>();
    }

    /// <summary>
    /// The amount of one payment method in a shift summary.
    /// </summary>
    [Serializable]
    public class PaymentSummary
    {
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// A shift with its money: the counts of an ended shift, the summary of an active one.
    /// </summary>
    [Serializable]
    public class ShiftReport : ShiftSummaryReport
    {
        public int ShiftId { get; set; }
        public bool IsActive { get; set; }
        public bool IsEnding { get; set; }
        public DateTime ShiftStart { get; set; }
        public DateTime? ShiftEnd { get; set; }
        public string Operator { get; set; }
        public string EndedBy { get; set; }
        public int RegisterNumber { get; set; }
        public string RegisterName { get; set; }
        public IDictionary<int, ShiftCount> Counts { get; set; } = new Dictionary<int, ShiftCount>();
    }
}
