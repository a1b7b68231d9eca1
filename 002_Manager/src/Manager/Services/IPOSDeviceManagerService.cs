namespace Manager.Services
{
    /// <summary>
    /// Opens and holds the POS devices the settings name.
    /// </summary>
    public interface IPOSDeviceManagerService
    {
    }
}
