/*
 * Adds an untyped Device object to the common device contract.
 */
namespace POSDeviceService
{
    public interface IPOSNETDevice : IPOSDevice
    {
        object Device { get; }
    }
}
