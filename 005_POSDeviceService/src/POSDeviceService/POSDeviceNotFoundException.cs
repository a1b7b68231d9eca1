using System;

namespace POSDeviceService
{
    /// <summary>
    /// Устройство не найдено.
    /// </summary>
    public class POSDeviceNotFoundException : Exception
    {
        /// <param name="name">Имя устройства.</param>
        public POSDeviceNotFoundException(string name) : base($"POS device {name} was not found.")
        {
        }
    }
}
