using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace POSDeviceService
{
    /// <summary>
    /// Информация о состоянии смены.
    /// </summary>
    [DataContract]
    public class FiscalPrinterShiftInfo
    {
        /// <summary>
        /// Инициализация класса <see cref="FiscalPrinterShiftInfo"/>.
        /// </summary>
        /// <param name="status">Состояние смены.</param>
        /// <param name="expirationTime">Время окончания смены.</param>
        /// <param name="shiftNumber">Номер смены.</param>
        public FiscalPrinterShiftInfo(FiscalPrinterShiftStatus status, DateTime? expirationTime = null, int? shiftNumber = null)
        {
            // Only the status is required. IsOpen is derived from it alone, so any status other
            // than Closed counts as open, even when no shift number or expiration time is given.
            Status = status;
            ExpirationTime = expirationTime;
            // ShiftNumber is int? here while FiscalPrinterAtolParameters.ShiftNumber is uint, so
            // converting callers must keep the value within int range.
            ShiftNumber = shiftNumber;
        }

        /// <summary>
        /// Информация о статусе смены.
        /// </summary>
        [DataMember]
        public FiscalPrinterShiftStatus Status { get; protected set; }

        /// <summary>
        /// Смена открыта.
        /// </summary>
        [DataMember]
        public bool IsOpen { get => Status != FiscalPrinterShiftStatus.Closed; private set { } }

        /// <summary>
        /// Время окончания смены.
        /// </summary>
        /// <value>Если смена не открыта или закрыта, то <c>null</c>.</value>
        [DataMember]
        [DefaultValue(null)]
        public DateTime? ExpirationTime { get; protected set; }

        /// <summary>
        /// Номер смены.
        /// </summary>
        /// <value>Если смена не открыта, то <c>null</c>.</value>
        [DataMember]
        [DefaultValue(null)]
        public int? ShiftNumber { get; protected set; }
    }
}
