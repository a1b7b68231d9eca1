/*
 * Adapts a POS for .NET Scanner. Enabling hooks the data and error events and turns on data events
 * with decoding. Each data event is copied into ScannerDataEventArgs and raised as ScanDataEvent.
 * Data events are then re-armed while the device stays enabled, so scans keep arriving one after
 * another.
 */
using System;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    /// <summary>Устройство POS под управлением POS.NET для сканера штриходов.</summary>
    public class POSNETDeviceScanner : POSNETDevice<Scanner>, IPOSNETDeviceScanner
    {
        #region Конструктор

        public POSNETDeviceScanner(Scanner device, IPOSDeviceDiscoveryService discoveryService) : base(device, discoveryService)
        {
        }

        #endregion

        #region IPOSDeviceScanner

        /// <summary>Новое сканированное значение.</summary>
        public event EventHandler<ScannerDataEventArgs> ScanDataEvent;

        protected override void OnDeviceEnabledChanged(bool isEnabled)
        {
            base.OnDeviceEnabledChanged(isEnabled);

            if(isEnabled)
            {
                Device.ErrorEvent += OnDeviceErrorEvent;
                Device.DataEvent += OnDeviceDataEvent;

                // Without this the control queues scans but delivers no DataEvent.
                Device.DataEventEnabled = true;

                // With decoding on, the control fills ScanDataLabel and ScanDataType as well as
                // the raw ScanData.
                Device.DecodeData = true;
            }
            else
            {
                Device.DataEvent -= OnDeviceDataEvent;
                Device.ErrorEvent -= OnDeviceErrorEvent;

                // Stops delivery after the handlers are detached, so no scan reaches a stale
                // subscriber.
                Device.DataEventEnabled = false;
            }
        }

        #endregion IPOSDeviceScanner

        #region Вспомогательные методы

        private void OnDeviceErrorEvent(object sender, DeviceErrorEventArgs e)
        {
        }

        private void OnDeviceDataEvent(object sender, DataEventArgs e)
        {
            // All three properties are read before data events are re-enabled, so the next scan
            // cannot replace them midway.
            byte[] scanData = Device.ScanData;
            byte[] scanDataLabel = Device.ScanDataLabel;
            POSBarCodeSymbology scanDataType = Device.ScanDataType;

            var eventArgs = new ScannerDataEventArgs(scanData, scanDataLabel, scanDataType);
            ScanDataEvent?.Invoke(this, eventArgs);

            // POS for .NET clears DataEventEnabled after each delivered data event. It is set
            // again here only while the device is enabled, so a disable during the handler is
            // respected.
            if(DeviceEnabled)
            {
                Device.DataEventEnabled = true;
            }
        }

        #endregion
    }
}
