using System;
using System.Text;

namespace POSDeviceService
{
    public static class ScannerDataEventArgsExtensions
    {
        /// <summary>
        /// Совпадают ли отсканированные данные со значением (без учёта регистра).
        /// </summary>
        /// <param name="args">Отсканированные данные.</param>
        /// <param name="value">Значение: имя пользователя или штрихкод.</param>
        /// <param name="decoded"><c>true</c> - сравнивать декодированный штрихкод, <c>false</c> - сырые данные.</param>
        public static bool Match(this ScannerDataEventArgs args, string value, bool decoded = false)
        {
            byte[] data = decoded ? args.DecodedData : args.RawData;

            return value != null && data != null && string.Equals(Encoding.ASCII.GetString(data), value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
