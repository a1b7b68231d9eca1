using System.Threading.Tasks;

namespace POSDeviceService
{
    /// <summary>
    /// Lifecycle follows the POS for .NET order: Open, Claim, enable through DeviceEnabled. It is
    /// undone with Disable, Release, Close.
    /// </summary>
    public interface IPOSDevice
    {
        string Name { get; }

        /// <summary>
        /// Setting this to true is how a device comes back after Disable. In POS for .NET,
        /// exclusive devices must be claimed first.
        /// </summary>
        bool DeviceEnabled { get; set; }

        int DefaultClaimTimeout { get; set; }

        /// <summary>
        /// This is the service that created this device instance.
        /// </summary>
        IPOSDeviceDiscoveryService DiscoveryService { get; }

        string DiscoveryServiceTypeName { get; }

        /// <summary>
        /// Монопольный доступ к устройству. Заблокировать устройство, чтобы его можно было использовать только экземпляру, создавшему эту блокировку.
        /// </summary>
        void Claim();

        Task ClaimAsync();

        void Claim(int timeout);

        Task ClaimAsync(int timeout);

        /// <summary>
        /// Gives up the exclusive access taken by Claim, so another instance can claim the device.
        /// </summary>
        void Release();

        Task ReleaseAsync();

        /// <summary>
        /// Инициализировать экземпляр
        /// Ресурсы инициализируются, но само устройство включаться не обязательно до наступления события StatusUpdateEvent
        /// Если устройство недоступно для использования во время вызова, событие ошибки состояния Открыть необходимо включить перед возвратом, если ErrorLevel не имеет состояния Успех
        /// 
        /// Может выбрасывать исключения PosControlException
        /// Open
        /// </summary>
        void Open();

        Task OpenAsync();

        /// <summary>
        /// Закрыть экземпляр
        /// Финализирует операции ввода-вывода и уведомляет об их завершении с помощью событий ввода-вывода
        /// Возвращает ресурсы, приобретенные в конструкторе и методе Open
        /// 
        /// Может выбрасывать исключения PosControlException
        /// Close
        /// </summary>
        void Close();

        Task CloseAsync();

        /// <summary>
        /// Запретить событиям POS от экземпляра
        /// Финализирует любые операции ввода-вывода и уведомляет об их завершении с помощью событий ввода-вывода.
        /// Отключает экземпляр до повторного включения
        /// 
        /// Может выбрасывать исключения PosControlException
        /// DeviceEnabled
        /// </summary>
        void Disable();

    }
}
