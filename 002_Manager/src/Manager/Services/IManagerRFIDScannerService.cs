namespace Manager.Services
{
    /// <summary>
    /// Reads card UIDs from the RFID readers.
    /// </summary>
    public interface IManagerRFIDScannerService
    {
    }
}
