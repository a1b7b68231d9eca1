/*
 * Base description of a discovered device: a required name, an abstract device type and the
 * discovery service that builds the device. CreateInstance passes the description to that
 * service's Create. The generic overload casts the result and throws InvalidCastException if the
 * device is not of the requested type.
 */
using System;
using System.Printing;

namespace POSDeviceService
{
    public abstract class POSDeviceInfoBase : IPOSDeviceInfo
    {
        public POSDeviceInfoBase(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
        }

        #region IposDeviceDescription implementation

        public string Name { get; protected set; }

        public abstract POSDeviceType Type { get; }

        public virtual IPOSDeviceDiscoveryService DiscoveryService
        {
            get; protected set;
        }

        public virtual IPOSDevice CreateInstance()
        {
            if (DiscoveryService == null)
            {
                throw new ArgumentNullException(nameof(DiscoveryService));
            }

            return DiscoveryService.Create(this);
        }

        public T CreateInstance<T>() where T : IPOSDevice
        {
            return (T)CreateInstance();
        }
        #endregion IposDeviceDescription implementation
    }

}
