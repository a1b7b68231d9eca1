using System;
using System.Collections.Generic;
using Welvinex.DAL.Entities;

namespace ServerService
{
    /// <summary>
    /// The server log changed.
    /// </summary>
    [Serializable]
    public class LogChangeEventArgs : EventArgs
    {
        public Log Log { get; set; }
    }

    /// <summary>
    /// A reservation changed.
    /// </summary>
    [Serializable]
    public class ReservationEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A license reservation made or released.
    /// </summary>
    [Serializable]
    public class LicenseReservationEventArgs : EventArgs
    {
        public bool Released { get; set; }
        public IntegrationLib.ILicenseReservation Reservation { get; set; }
    }

    /// <summary>
    /// The waiting line of a host group changed; carries its active entries.
    /// </summary>
    [Serializable]
    public class WaitingLineEventArgs : EventArgs
    {
        public int? HostGroupId { get; set; }
        public IEnumerable<WaitingEntryInfo> ActiveEntries { get; set; } = new List<WaitingEntryInfo>();
    }

    /// <summary>
    /// Base of product order events.
    /// </summary>
    [Serializable]
    public class OrderEventArgsBase : EventArgs
    {
        public int OrderId { get; set; }
    }

    /// <summary>
    /// An order's status changed.
    /// </summary>
    [Serializable]
    public class OrderStatusChangeEventArgs : OrderEventArgsBase
    {
        public OrderStatus NewStatus { get; set; }
    }

    /// <summary>
    /// An order invoiced.
    /// </summary>
    [Serializable]
    public class OrderInvoicedEventArgs : OrderEventArgsBase
    {
        public int? InvoiceId { get; set; }
    }

    /// <summary>
    /// A payment made against an order's invoice.
    /// </summary>
    [Serializable]
    public class OrderInvoicePaymentEventArgs : OrderEventArgsBase
    {
        public decimal Outstanding { get; set; }
    }

    /// <summary>
    /// Order lines delivered.
    /// </summary>
    [Serializable]
    public class OrderDeliveredArgs : OrderEventArgsBase
    {
        public bool IsDelivered { get; set; }
        public IEnumerable<OrderLineState> States { get; set; } = new List<OrderLineState>();
    }
}
