/*
 * Adds to the common device contract opening a cash drawer, waiting until it closes, and a drawer
 * status-change event.
 */
using System;
using System.Threading.Tasks;

namespace POSDeviceService
{
    public interface IPOSDeviceCashDrawer : IPOSDevice
    {
        event EventHandler<CashDrawerEventArgs> DrawerStatusChangeEvent;

        bool IsDrawerOpen { get; }

        void OpenDrawer();

        Task OpenDrawerAsync();

        void WaitForDrawerClose();

        Task WaitForDrawerCloseAsync();
    }
}
