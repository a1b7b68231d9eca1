/*
 * Merges the device lists of every IPOSDeviceDiscoveryService that MEF imports into
 * DiscoveryServices. Get asks each service in turn and concatenates their results.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    /// <summary>Служба устройств.</summary>
    public abstract class POSDeviceGenericService : IPOSDeviceGenericService, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public POSDeviceGenericService()
        {
        }

        #region IPOSDeviceGenericService

        [ImportMany(typeof(IPOSDeviceDiscoveryService))]
        public IEnumerable<IPOSDeviceDiscoveryService> DiscoveryServices { get; set; }

        public virtual IEnumerable<IPOSDeviceInfo> Get()
        {
            // ToList runs each service's Get once, right now. Later device changes are not
            // reflected in the returned list. If imports are not yet satisfied, DiscoveryServices
            // is null and SelectMany throws ArgumentNullException.
            return DiscoveryServices.SelectMany(service => service.Get()).ToList();
        }

        public virtual IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type)
        {
            return DiscoveryServices.SelectMany(service => service.Get(type)).ToList();
        }

        #endregion IPOSDeviceGenericService

        #region IPartImportsSatisfiedNotification

        public virtual void OnImportsSatisfied()
        {
        }

        #endregion IPartImportsSatisfiedNotification
    }
}
