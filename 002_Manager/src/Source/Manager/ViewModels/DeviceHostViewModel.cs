/*
 * Holds one host-to-device link as three ids: its own, the host's and the device's.
 */
namespace Manager.ViewModels
{
    public class DeviceHostViewModel
    {
        public int Id { get; set; }

        public int HostId { get; set; }

        public int DeviceId { get; set; }
    }
}
