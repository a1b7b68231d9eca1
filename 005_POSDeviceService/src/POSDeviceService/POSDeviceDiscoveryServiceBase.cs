/*
 * Base class for discovery services. Subclasses supply the full device list and the factory. The
 * base filters by type over Get() and casts Create results for the generic overload. Subclasses
 * raise DeviceAdded and DeviceRemoved through the protected helpers, which reject null arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace POSDeviceService
{
    public abstract class POSDeviceDiscoveryServiceBase : IPOSDeviceDiscoveryService
    {
        public abstract IEnumerable<IPOSDeviceInfo> Get();

        public virtual IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type)
        {
            // The filter is lazy, so every enumeration calls Get() again.
            return Get().Where( x => x.Type == type );
        }

        public event EventHandler<POSDeviceEventArgs> DeviceAdded;
        public event EventHandler<POSDeviceEventArgs> DeviceRemoved;

        public abstract IPOSDevice Create(IPOSDeviceInfo deviceInfo);

        public virtual T Create<T>(IPOSDeviceInfo deviceInfo) where T : IPOSDevice
        {
            // An explicit cast throws InvalidCastException when the created device is not a T.
            return (T) Create(deviceInfo);
        }

        protected void OnRaiseDeviceAdded(POSDeviceEventArgs args)
        {
            if( args == null )
            {
                throw new ArgumentNullException( nameof( args ) );
            }

            DeviceAdded?.Invoke(this,args);
        }

        protected void OnRaiseDeviceRemoved(POSDeviceEventArgs args)
        {
            if( args == null )
            {
                throw new ArgumentNullException( nameof( args ) );
            }

            DeviceRemoved?.Invoke(this,args);
        }
    }
}
