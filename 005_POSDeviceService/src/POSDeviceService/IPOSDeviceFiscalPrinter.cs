using System.Threading.Tasks;

namespace POSDeviceService
{
    /// <summary>
    /// Интерфейс фискального принтера
    /// </summary>
    public interface IPOSDeviceFiscalPrinter : IPOSDevice
    {
        /// <summary>
        /// Печать чека
        /// </summary>
        ValueTask<PosDeviceFiscalPrinterPrintStatus> ReceiptPrintAsync(POSReceipt receipt);

        /// <summary>
        /// Аннулирование чека
        /// </summary>
        ValueTask ReceiptVoidAsync(POSReceipt receipt);

        /// <summary>
        /// Получить информацию смены
        /// </summary>
        ValueTask<FiscalPrinterShiftInfo> GetShiftInfoAsync();

        /// <summary>
        /// Сброс принтера
        /// </summary>
        ValueTask ResetPrinterAsync();

        /// <summary>
        /// Закрытие смены
        /// </summary>
        ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftCloseAsync();

        /// <summary>
        /// Открытие смены
        /// </summary>
        ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftOpenAsync();
    }
}
