/*
 * Fills the cash drawer settings page in the same way as the barcode scanner page. After Enumerate
 * reloads the cash drawers, the saved drawer is reselected by exact name match. A missing, empty
 * or whitespace name leaves nothing selected, and so does a saved name that no attached drawer
 * has.
 */
using System.ComponentModel.Composition;
using Manager.Views;
using POSDeviceService;
using System.Linq;

namespace Manager.ViewModels
{
    public class PosCashDrawerDeviceViewModel : DeviceViewModel
    {
        [ImportingConstructor]
        public PosCashDrawerDeviceViewModel(CashDrawerDeviceView view)
            : base(view)
        {
            DeviceType = POSDeviceType.CashDrawer;
        }

        /// <summary>
        /// Gets the icon resource name that should be used for the button.
        /// </summary>
        public override string IconResource => "appbar_cabinet_out";

        /// <summary>
        /// Enumerates the list of devices.
        /// </summary>
        public override void Enumerate()
        {
            Items = DeviceManager.Get(POSDeviceType.CashDrawer).ToList();

            var cfg = ConfigurationService?.Current?.Devices?.CashDrawer;
            var currentDeviceName = cfg?.Name;
            if (!string.IsNullOrWhiteSpace(currentDeviceName))
            {
                // The name comparison is ordinal and case-sensitive.
                SelectedItem = Items.Where(device => device.Name == currentDeviceName).FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
            }
        }
    }
}
