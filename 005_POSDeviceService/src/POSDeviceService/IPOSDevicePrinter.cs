using System.Printing;
using System.Threading.Tasks;
using System.Windows.Documents;

namespace POSDeviceService
{
    /// <summary>
    /// Интерфейс принтера.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Структура разделяе устройств печатающих на две, в виде принтеров и печатные устройства.
    /// Печатные устройства в свою очередь разделяются на два типа:
    /// <list type="bullet">
    /// <listheader>
    /// <term>Нефискальные устройства</term>
    /// <description>
    /// Дисплей покупателя, фискальный регистратор принтерами общего пользования не являются, но входят в категорию рилизованных принтеров.
    /// </description>
    /// </listheader>
    /// </list>
    /// </para>
    /// </remarks>
    public interface IPOSDevicePrinter : IPOSDeviceGenericPrinter, IPOSDevice
    {
        /// <summary>
        /// Системный принтер.
        /// </summary>
        PrintQueue Queue { get; }

        /// <summary>
        /// Печать данных.
        /// </summary>
        /// <param name="data">Данные в бинарной форме.</param>
        void Print(byte[] data);

        /// <summary>
        /// Печать документа.
        /// </summary>
        /// <param name="document">Ресурс документа.</param>
        void Print(FixedDocument document);

        /// <summary>
        /// Непосредственная отправка командного кода на принтер.
        /// </summary>
        /// <param name="command">Команды принтеру в бинарной форме.</param>
        /// <returns>true - Успешно переданная команда.</returns>
        bool RawCommand(byte[] command);

        /// <summary>
        /// Непосредственная отправка командного кода на принтер.
        /// </summary>
        /// <param name="command">Команды принтеру в виде набора байт, представленного строкой.</param>
        /// <returns>true - Успешно переданная команда.</returns>
        bool RawCommand(string command);

        /// <summary>
        /// Непосредственная отправка командного кода на принтер.
        /// </summary>
        /// <param name="command">Команды принтеру в виде набора байт, представленного строкой.</param>
        /// <returns>Задача с возвратом логическое значения. <c>true</c> - Успешно переданная команда.</returns>
        Task<bool> RawCommandAsync(string command);
    }
}
