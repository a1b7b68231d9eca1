namespace POSDeviceService
{
    public interface IPOSNETDeviceScanner : IPOSDeviceScanner
    {
    }
}
