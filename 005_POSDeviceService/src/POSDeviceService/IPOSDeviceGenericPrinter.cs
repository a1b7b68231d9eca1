/*
 * Adds string printing to the common device contract.
 */
namespace POSDeviceService
{
    public interface IPOSDeviceGenericPrinter : IPOSDevice
    {
        void Print(string data);
    }
}
