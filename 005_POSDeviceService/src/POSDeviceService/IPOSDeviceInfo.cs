/*
 * Describes a device by name, type and discovery service, and creates device instances, untyped or
 * as a requested type.
 */
using System;

namespace POSDeviceService
{
    public interface IPOSDeviceInfo
    {
        string Name { get; }

        IPOSDeviceDiscoveryService DiscoveryService { get; }

        POSDeviceType Type { get; }

        IPOSDevice CreateInstance();

        T CreateInstance<T>() where T : IPOSDevice;
    }
}
