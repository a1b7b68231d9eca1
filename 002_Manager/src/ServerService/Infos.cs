using System;
using System.Collections.Generic;
using SharedLib;
using Welvinex.DAL.Entities;

namespace ServerService
{
    /// <summary>
    /// A user in a host group's waiting line, with the server's estimates.
    /// </summary>
    [Serializable]
    public class WaitingEntryInfo
    {
        public int EntryId { get; set; }
        public int HostGroupId { get; set; }
        public int UserId { get; set; }
        public int Position { get; set; }
        public bool IsManualPosition { get; set; }
        public DateTime CreatedTime { get; set; }
        public double TimeInLine { get; set; }
        public double ReadyTime { get; set; }
        public bool IsReadyTimedOut { get; set; }
        public WaitingLineState State { get; set; }
        public int? EstimatedHostId { get; set; }
        public double? EstimatedWaitTime { get; set; }
    }

    /// <summary>
    /// An open product order with its invoice state.
    /// </summary>
    [Serializable]
    public class ProductOrderInfo
    {
        public int ProductOrderId { get; set; }
        public int UserId { get; set; }
        public int? OrderHostId { get; set; }
        public DateTime CreatedTime { get; set; }
        public OrderStatus Status { get; set; }
        public string UserNote { get; set; }
        public int? PreferedPaymentMethodId { get; set; }
        public decimal Total { get; set; }
        public decimal Outstanding { get; set; }
        public bool IsDelivered { get; set; }
        public int? InvoiceId { get; set; }
        public InvoiceStatus? InvoiceStatus { get; set; }
        public IEnumerable<ProductOrderLineInfo> Products { get; set; } = new List<ProductOrderLineInfo>();
    }

    /// <summary>
    /// A line of an open product order.
    /// </summary>
    [Serializable]
    public class ProductOrderLineInfo
    {
        public int OrderLineId { get; set; }
        public int? BundleLineId { get; set; }
        public string Name { get; set; }
        public ProductType Type { get; set; }
        public OrderLinePayType PayType { get; set; }
        public decimal Quantity { get; set; }
        public decimal DeliveredQuantity { get; set; }
        public bool IsDelivered { get; set; }
    }

    /// <summary>
    /// The delivery state of an order line.
    /// </summary>
    [Serializable]
    public class OrderLineState
    {
        public int OrderLineId { get; set; }
        public decimal DeliveredQuantity { get; set; }
        public bool IsDelivered { get; set; }
    }

    /// <summary>
    /// The result of accepting a product order.
    /// </summary>
    [Serializable]
    public class ProductOrderAcceptResult
    {
        public int InvoiceId { get; set; }
    }

    /// <summary>
    /// A shift with its register and operators.
    /// </summary>
    [Serializable]
    public class ShiftInfo
    {
        public int ShiftId { get; set; }
        public int OperatorId { get; set; }
        public string Operator { get; set; }
        public string CreatedBy { get; set; }
        public string EndedBy { get; set; }
        public string RegisterName { get; set; }
        public DateTime ShiftStart { get; set; }
        public bool IsConnected { get; set; }
        public bool IsEnding { get; set; }
    }

    /// <summary>
    /// A deposit transaction with the names and balances it involved.
    /// </summary>
    [Serializable]
    public class DepositTransactionInfo
    {
        public int UserId { get; set; }
        public string Username { get; set; }
        public DepositTransactionType Type { get; set; }
        public decimal Amount { get; set; }
        public decimal PreviousBalance { get; set; }
        public decimal CurrentBalance { get; set; }
        public int CurrentTransactionId { get; set; }
        public DepositTransactionType CurrentTransactionType { get; set; }
        public DateTime CurrentTransactionDate { get; set; }
        public int? CreatedById { get; set; }
        public string CreatedByUsername { get; set; }
        public int? DepositPaymentId { get; set; }
        public int? PaymentMethodId { get; set; }
        public string PaymentMethodName { get; set; }
        public int? RegisterId { get; set; }
        public string RegisterName { get; set; }
        public bool IsVoid { get; set; }
        public bool IsVoided { get; set; }
        public DateTime? VoidedDate { get; set; }
    }

    /// <summary>
    /// Filter of deposit transaction infos.
    /// </summary>
    [Serializable]
    public class DepositTransactionInfoFilter
    {
        public int? UserId { get; set; }
        public int? CreatedById { get; set; }
        public DepositTransactionType? Type { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int? Take { get; set; }
    }

    /// <summary>
    /// A register transaction (pay in, pay out).
    /// </summary>
    [Serializable]
    public class RegisterTransactionInfo
    {
        public int Id { get; set; }
        public int RegisterId { get; set; }
        public int? ShiftId { get; set; }
        public int? CreatedById { get; set; }
        public RegisterTransactionType Type { get; set; }
        public decimal Amount { get; set; }
        public string Note { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// Filter of register transaction infos.
    /// </summary>
    [Serializable]
    public class RegisterTransactionInfoFilter
    {
        public int? CreatedById { get; set; }
        public RegisterTransactionType? Type { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public int? Take { get; set; }
    }

    /// <summary>
    /// Kind of register transaction.
    /// </summary>
    public enum RegisterTransactionType
    {
        PayIn,
        PayOut,
    }

    /// <summary>
    /// A reservation of hosts for users.
    /// </summary>
    [Serializable]
    public class ReservationInfo
    {
        public int Id { get; set; }
        public int? UserId { get; set; }
        public DateTime Date { get; set; }
        public int Duration { get; set; }
        public string Pin { get; set; }
        public string ContactPhone { get; set; }
        public string ContactEmail { get; set; }
        public string Note { get; set; }
        public ReservationStatus Status { get; set; }
        public IEnumerable<ReservationHostInfo> Hosts { get; set; } = new List<ReservationHostInfo>();
        public IEnumerable<ReservationUserInfo> Users { get; set; } = new List<ReservationUserInfo>();
    }

    /// <summary>
    /// A host of a reservation.
    /// </summary>
    [Serializable]
    public class ReservationHostInfo
    {
        public int HostId { get; set; }
    }

    /// <summary>
    /// A user of a reservation.
    /// </summary>
    [Serializable]
    public class ReservationUserInfo
    {
        public int UserId { get; set; }
    }

    /// <summary>
    /// Filter of reservation infos.
    /// </summary>
    [Serializable]
    public class ReservationFilter
    {
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }

    /// <summary>
    /// An asset checked out to a user.
    /// </summary>
    [Serializable]
    public class AssetCheckoutInfo
    {
        public int AssetId { get; set; }
        public int AssetTypeId { get; set; }
        public int Number { get; set; }
        public string Tag { get; set; }
        public int UsedById { get; set; }
        public int? CheckOutOperatorId { get; set; }
        public DateTime CheckOutTime { get; set; }
    }

    /// <summary>
    /// An asset transaction with the user it is used by.
    /// </summary>
    [Serializable]
    public class AssetTransactionInfoExtended
    {
        public int AssetId { get; set; }
        public int AssetTypeId { get; set; }
        public int Number { get; set; }
        public string Tag { get; set; }
        public bool IsEnabled { get; set; }
        public int? UsedById { get; set; }
    }

    /// <summary>
    /// A time offer or fixed time a user bought.
    /// </summary>
    [Serializable]
    public class UserProductTime
    {
        public int InvoiceLineId { get; set; }
        public UserProductTimeType Type { get; set; }
        public string ProductName { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsVoided { get; set; }
        public bool IsExpired { get; set; }
        public bool IsDepleted { get; set; }
    }

    /// <summary>
    /// Kind of time a user bought.
    /// </summary>
    public enum UserProductTimeType
    {
        Time,
        TimeFixed,
    }

    /// <summary>
    /// A session of a user on a host.
    /// </summary>
    [Serializable]
    public class UserSessionInfo
    {
        public int UserId { get; set; }
        public int HostId { get; set; }
        public int Slot { get; set; }
        public SessionState State { get; set; }
        public double Span { get; set; }
        public double? LastActivation { get; set; }
    }

    /// <summary>
    /// A user's usage now: what it is billed from.
    /// </summary>
    [Serializable]
    public class UsageSessionInfo
    {
        public int UserId { get; set; }
        public UsageType CurrentUsageType { get; set; }
        public string TimePorduct { get; set; }
    }

    /// <summary>
    /// Usage statistics of an application.
    /// </summary>
    [Serializable]
    public class AppStat
    {
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the seconds the application ran.
        /// </summary>
        public int Span { get; set; }
    }

    /// <summary>
    /// Name and version of a Welvinex module.
    /// </summary>
    [Serializable]
    public class ModuleInfo
    {
    }

    /// <summary>
    /// A time-left warning the client shows.
    /// </summary>
    [Serializable]
    public class TimeNotification
    {
        public int TimeLeftWarning { get; set; }
        public TimeLeftWarningType TimeLeftWarningType { get; set; }
    }
}
