namespace SharedLib.Configuration
{
    /// <summary>
    /// What the Manager does when a user card is scanned.
    /// </summary>
    public enum RFIDScanUserCardActions
    {
    }
}
