namespace SharedLib
{
    /// <summary>
    /// Payment state of an invoice.
    /// </summary>
    public enum InvoiceStatus
    {
        UnPaid,
        Paid,
        Refunded,
        Closed,
        Active,
    }
}
