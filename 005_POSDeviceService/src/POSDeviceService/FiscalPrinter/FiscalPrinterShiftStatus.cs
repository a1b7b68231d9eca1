namespace POSDeviceService
{
    /// <summary>
    /// Underlying type is uint. A cast from a number outside 0–2 yields an unnamed value.
    /// </summary>
    public enum FiscalPrinterShiftStatus : uint
    {
        Closed = 0, // закрыта
        Open = 1, // открыта
        Expired = 2 // Истекла (более 24 часов)
    }
}
