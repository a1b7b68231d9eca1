using System;
using System.Collections.Generic;

namespace POSDeviceService
{
    /// <summary>
    /// Интерфейс создания устройства
    /// </summary>
    public interface IPOSDeviceDiscoveryService
    {
        /// <summary>
        /// Событие добавления устройства
        /// </summary>
        event EventHandler<POSDeviceEventArgs> DeviceAdded;

        /// <summary>
        /// Событие удаления устройства
        /// </summary>
        event EventHandler<POSDeviceEventArgs> DeviceRemoved;

        /// <summary>
        /// Получить устройства
        /// </summary>
        IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type);

        /// <summary>
        /// Has no type filter, so it returns devices of every POSDeviceType.
        /// </summary>
        IEnumerable<IPOSDeviceInfo> Get();

        IPOSDevice Create(IPOSDeviceInfo deviceInfo);

        /// <summary>
        /// Returns the device already typed as T, e.g. IPOSDeviceScanner for a Scanner entry.
        /// </summary>
        T Create<T>(IPOSDeviceInfo deviceInfo) where T : IPOSDevice;
    }
}
