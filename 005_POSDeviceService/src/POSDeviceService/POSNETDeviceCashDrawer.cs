/*
 * Exposes a POS for .NET CashDrawer. Status updates that arrive while the device is enabled become
 * DrawerStatusChangeEvent. Opening and waiting forward to the control, and the async variants run
 * those blocking calls on the thread pool.
 */
using System;
using System.Threading.Tasks;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    /// <summary>Устройство POS под управлением POS.NET для денежного ящика.</summary>
    public class POSNETDeviceCashDrawer : POSNETDevice<CashDrawer>, IPOSNETDeviceCashDrawer
    {
        #region Конструктор

        public POSNETDeviceCashDrawer(CashDrawer device, IPOSDeviceDiscoveryService discoveryService) : base(device, discoveryService)
        {
        }

        #endregion

        protected override void OnPOSNETDeviceStatusChanged(object sender, StatusUpdateEventArgs e)
        {
            base.OnPOSNETDeviceStatusChanged(sender, e);

            // Only a status value of 1 passes true. Any other status passes false.
            var cashDrawerEventArgs = new CashDrawerEventArgs( e.Status == 1 );
            DrawerStatusChangeEvent?.Invoke(this, cashDrawerEventArgs);
        }

        #region IPOSDeviceCashDrawer

        public event EventHandler<CashDrawerEventArgs> DrawerStatusChangeEvent;

        /// <summary>Денежный ящик открыт.</summary>
        public bool IsDrawerOpen => Device.DrawerOpened;

        /// <summary>Открыть денежный ящик.</summary>
        public void OpenDrawer()
        {
            Device.OpenDrawer();
        }

        public async Task OpenDrawerAsync()
        {
            // ConfigureAwait(false) lets the continuation run without returning to the caller's
            // synchronization context.
            await Task.Run(() => OpenDrawer()).ConfigureAwait(false);
        }

        /// <summary>Ждать пока денежный ящик не закроется.</summary>
        public void WaitForDrawerClose()
        {
            // Blocks the calling thread inside the control until the drawer closes. This is why
            // WaitForDrawerCloseAsync moves the call off the caller's thread.
            Device.WaitForDrawerClose(1000, 100, 500, 0);
        }

        /// <summary>Ждать пока денежный ящик не закроется.</summary>
        /// <returns>Задача.</returns>
        public async Task WaitForDrawerCloseAsync()
        {
            await Task.Run(() => WaitForDrawerClose()).ConfigureAwait(false);
        }

        #endregion IPOSDeviceCashDrawer
    }
}
