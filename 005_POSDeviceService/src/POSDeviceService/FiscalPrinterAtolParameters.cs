using System;
using Atol.Drivers10.Fptr;

namespace POSDeviceService
{
    /// <summary>
    /// Параметры фискального устройства.
    /// </summary>
    public class FiscalPrinterAtolParameters
    {
        #region Свойства

        #region Статистика

        /// <summary>
        /// Идентификатор оператора.
        /// </summary>
        public uint OperatorID { get; set; }

        /// <summary>
        /// Логический номер устройства в локальной сети.
        /// </summary>
        public uint LogicalNumber { get; set; }

        /// <summary>
        /// Состояние смены.
        /// </summary>
        public FiscalPrinterShiftStatus ShiftState { get; set; }

        /// <summary>
        /// Номер модели устройства.
        /// </summary>
        public uint Model { get; set; }

        /// <summary>
        /// Режим работы устройства.
        /// </summary>
        public uint Mode { get; set; }

        /// <summary>
        /// Под режим устройства.
        /// </summary>
        public uint Submode { get; set; }

        /// <summary>
        /// Серийный номер устройства.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Версия прошивки.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Название модели устройства.
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Текущий номер ФД.
        /// </summary>
        public uint ReceiptNumber { get; set; }

        /// <summary>
        /// Номер последнего открытого ФД.
        /// </summary>
        public uint DocumentNumber { get; set; }

        /// <summary>
        /// Номер смены.
        /// </summary>
        public uint ShiftNumber { get; set; }

        /// <summary>
        /// Тип текущего ФД - <see cref="FiscalPrinterAtolReceiptTypes"/>.
        /// </summary>
        public uint ReceiptType { get; set; }

        /// <summary>
        /// Размер шрифта 0 - [48], 1 - [64], 2 - [24].
        /// </summary>
        public uint LineLength { get; set; }

        /// <summary>
        /// Размер шрифта 0 - [576], 1 - [576], 2 - [576].
        /// </summary>
        public uint LineLengthPix { get; set; }

        /// <summary>
        /// Сумма денежных средств внесений соответствующим типом документов.
        /// </summary>
        public double ReceiptSum { get; set; }

        #endregion

        #region Фискальная информация

        /// <summary>
        /// Фискальное устройство.
        /// </summary>
        public bool IsFiscalDevice { get; set; }

        /// <summary>
        /// Фискальный накопитель фискализирован.
        /// </summary>
        public bool IsFiscalFN { get; set; }

        /// <summary>
        /// Фискальный накопитель присутствует.
        /// </summary>
        public bool IsFNPresent { get; set; }

        #endregion

        #region Дата и время

        /// <summary>
        /// Дата и время.
        /// </summary>
        public DateTime DateTime { get; set; }

        #endregion

        #region Состояние принтера

        /// <summary>
        /// Денежный ящик открыт.
        /// </summary>
        public bool IsCashDrawerOpened { get; set; }

        /// <summary>
        /// Бумага присутствует.
        /// </summary>
        public bool IsPaperPresent { get; set; }

        /// <summary>
        /// Близок конец бумаги.
        /// </summary>
        public bool IsPaperNearEnd { get; set; }

        /// <summary>
        /// Крышка открыта.
        /// </summary>
        public bool IsCoverOpened { get; set; }

        /// <summary>
        /// Потеряно соединение.
        /// </summary>
        public bool IsPrinterConnectionLost { get; set; }

        /// <summary>
        /// Ошибка принтера.
        /// </summary>
        public bool IsPrinterError { get; set; }

        /// <summary>
        /// Ошибка обрезки.
        /// </summary>
        public bool IsCutError { get; set; }

        /// <summary>
        /// Перегрев принтера.
        /// </summary>
        public bool IsPrinterOverheat { get; set; }

        /// <summary>
        /// Устройство заблокировано.
        /// </summary>
        public bool IsDeviceBlocked { get; set; }

        #endregion

        #endregion
    }
}
