/*
 * Exposes a set of discovery services and lists device descriptions, either all of them or only
 * those of one device type.
 */
using System.Collections.Generic;

namespace POSDeviceService
{
    public interface IPOSDeviceGenericService
    {
        IEnumerable<IPOSDeviceDiscoveryService> DiscoveryServices { get; }

        IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type);

        IEnumerable<IPOSDeviceInfo> Get();
    }
}
