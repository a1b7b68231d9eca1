namespace Manager.Services
{
    /// <summary>
    /// A module that handles the cards read by the RFID reader while it is shown.
    /// </summary>
    public interface IRFIDReceiver
    {
        /// <summary>
        /// Handles the scan; returns true when the scan was used.
        /// </summary>
        bool HandleRFIDScannerServiceScan(object sender, RFIDScanEventArgs e);
    }
}
