namespace POSDeviceService
{
    public interface IPOSNETDeviceCashDrawer : IPOSDeviceCashDrawer
    {
    }
}
