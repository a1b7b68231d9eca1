using System;

namespace POSDeviceService
{
    /// <summary>
    /// Служба обнаружения устройств не найдена.
    /// </summary>
    public class POSServiceNotFoundException : Exception
    {
        /// <param name="provider">Полное имя типа службы обнаружения.</param>
        public POSServiceNotFoundException(string provider) : base($"POS device service {provider} was not found.")
        {
        }
    }
}
