/*
 * Extends the generic printer contract with PrintNormal, which takes one line.
 */
namespace POSDeviceService
{
    public interface IPOSNETDevicePrinter : IPOSDeviceGenericPrinter, IPOSDevice
    {
        void PrintNormal(string line);
    }
}
