namespace POSDeviceService
{
    public interface IPOSNETDeviceInfo : IPOSDeviceInfo
    {
    }
}
