using System;

namespace POSDeviceService
{
    /// <summary>
    /// Ошибка устройства POS.
    /// </summary>
    public class POSException : Exception
    {
        /// <summary>
        /// Ошибка, вызванная исключением драйвера устройства.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="innerException">Исключение драйвера.</param>
        public POSException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Ошибка, возвращённая драйвером устройства.
        /// </summary>
        /// <param name="message">Описание ошибки драйвера.</param>
        /// <param name="nativeErrorCode">Код ошибки драйвера.</param>
        public POSException(string message, int nativeErrorCode) : base(message)
        {
            NativeErrorCode = nativeErrorCode;
        }

        /// <summary>
        /// Код ошибки драйвера устройства.
        /// </summary>
        public int NativeErrorCode { get; }
    }
}
