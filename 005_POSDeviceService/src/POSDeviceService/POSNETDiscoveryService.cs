/*
 * Discovers devices through POS for .NET's PosExplorer. MEF calls OnImportsSatisfied after
 * construction, which creates the explorer and forwards its add and remove events through the base
 * class events. Until then, or if that setup fails, DeviceExplorer stays null and Get returns an
 * empty list. Only cash drawers, POS printers and scanners are listed, each wrapped in a
 * POSNETDeviceInfo. Create maps such an info to the matching POSNETDevice wrapper by its type
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    [Export(typeof(IPOSDeviceDiscoveryService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class POSNETDiscoveryService : POSDeviceDiscoveryServiceBase, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public POSNETDiscoveryService()
        {
        }

        public PosExplorer DeviceExplorer { get; protected set; }

        private IPOSNETDeviceInfo CreatePOSNetDeviceInfo(DeviceInfo di)
        {
            if( di == null )
            {
                throw new ArgumentNullException( nameof( di ) );
            }

            return new POSNETDeviceInfo( di, this );
        }

        public bool IsSupportedDevice(DeviceInfo di)
        {
            if(di == null)
            {
                throw new ArgumentNullException(nameof(di));
            }

            // The comparison is exact and case-sensitive. For example, "Scanner" is accepted and
            // "scanner" is not.
            return
                di.Type == "CashDrawer" ||
                di.Type == "PosPrinter" ||
                di.Type == "Scanner";
        }

        public override IEnumerable<IPOSDeviceInfo> Get()
        {
            if(DeviceExplorer != null)
            {
                // The query is lazy, so each enumeration calls GetDevices again and creates new
                // info objects.
                return DeviceExplorer.GetDevices().OfType<DeviceInfo>().Where( di => IsSupportedDevice( di ) ).Select( di => CreatePOSNetDeviceInfo(di) );
            }

            return new List<IPOSDeviceInfo>();
        }

        public override IPOSDevice Create(IPOSDeviceInfo deviceInfo)
        {
            if( deviceInfo == null )
            {
                throw new ArgumentNullException( nameof( deviceInfo ) );
            }

            var posNetDeviceInfo = deviceInfo as POSNETDeviceInfo;
            if (posNetDeviceInfo == null)
            {
                // Infos from other discovery services, such as POSDeviceInfoPrinter, are rejected
                // here.
                throw new ArgumentException();
            }

            if(posNetDeviceInfo.DeviceInfo.Type == "CashDrawer")
            {
                // If CreateInstance returns some other type, `as` yields null and the POSNETDevice
                // constructor throws ArgumentNullException.
                return new POSNETDeviceCashDrawer(DeviceExplorer.CreateInstance(posNetDeviceInfo.DeviceInfo) as CashDrawer, this);
            }
            if(posNetDeviceInfo.DeviceInfo.Type == "PosPrinter")
            {
                return new POSNETDevicePrinter(DeviceExplorer.CreateInstance(posNetDeviceInfo.DeviceInfo) as PosPrinter, this);
            }
            if(posNetDeviceInfo.DeviceInfo.Type == "Scanner")
            {
                return new POSNETDeviceScanner(DeviceExplorer.CreateInstance(posNetDeviceInfo.DeviceInfo) as Scanner, this);
            }
            // Reached for any type string outside the three supported ones.
            throw new NotSupportedException();
        }

        public void OnImportsSatisfied()
        {
            try
            {
                // A TypeInitializationException or NullReferenceException during this setup is
                // swallowed. If it happens after this assignment, the explorer is kept but its
                // events may be unwired.
                DeviceExplorer = new PosExplorer();
                DeviceExplorer.DeviceAddedEvent += OnDeviceAddedEvent;
                DeviceExplorer.DeviceRemovedEvent += OnDeviceRemovedEvent;
            }
            catch(TypeInitializationException) { }
            catch(NullReferenceException) { }
        }

        private void OnDeviceRemovedEvent(object sender, DeviceChangedEventArgs e)
        {
            // The add and remove events do not apply IsSupportedDevice, so they can report devices
            // that Get never lists.
            OnRaiseDeviceRemoved(new POSDeviceEventArgs(new POSNETDeviceInfo(e.Device, this)));
        }

        private void OnDeviceAddedEvent(object sender, DeviceChangedEventArgs e)
        {
            OnRaiseDeviceAdded(new POSDeviceEventArgs(new POSNETDeviceInfo(e.Device, this)));
        }
    }
}
