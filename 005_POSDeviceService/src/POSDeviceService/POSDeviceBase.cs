/*
 * Provides the shared state and lifecycle of a point-of-sale device: a name, an enabled flag, a
 * claim timeout and the discovery service that produced it. Open, Close and Claim each run a
 * device-specific step (OnDeviceOpen, OnDeviceClose, OnDeviceClaim) and then a notification hook
 * that subclasses may override. Release runs only OnDeviceRelease. Each async variant runs the
 * matching synchronous call inside Task.Run, so it keeps the same order of steps. Devices sort by
 * name, then by discovery service type name, both ignoring case.
 */
using System;
using System.Threading.Tasks;

namespace POSDeviceService
{
    public abstract partial class POSDeviceBase : IPOSDevice, IComparable<IPOSDevice>
    {
        string name;
        bool deviceEnabled;
        /// <summary>
        /// Timeout used by the parameterless Claim overloads. It starts at 5000, and the setter
        /// keeps it above zero.
        /// </summary>
        int defaultClaimTimeOut = 5000;

        /// <summary>
        /// The discovery service is required. The full name of its runtime type is captured once
        /// here and later breaks ties in CompareTo.
        /// </summary>
        public POSDeviceBase(IPOSDeviceDiscoveryService discoveryService)
        {
            if (discoveryService is null)
            {
                throw new ArgumentNullException(nameof(discoveryService));
            }

            DiscoveryService = discoveryService;
            DiscoveryServiceTypeName = discoveryService.GetType().FullName;
        }

        /// <summary>
        /// Chains to the service-only constructor first, so a null service is rejected before the
        /// name is checked. A null, empty or whitespace name throws ArgumentNullException.
        /// </summary>
        public POSDeviceBase(string name, IPOSDeviceDiscoveryService discoveryService) : this(discoveryService)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
        }

        #region IPOSDevice implementation

        public virtual string Name
        {
            get { return name; }
            protected set { name = value; }
        }

        /// <summary>
        /// OnDeviceEnabledChanged fires only on a real change. Assigning the current value again
        /// does nothing.
        /// </summary>
        public virtual bool DeviceEnabled
        {
            get { return deviceEnabled; }
            set
            {
                if (deviceEnabled != value)
                {
                    deviceEnabled = value;
                    OnDeviceEnabledChanged(value);
                }
            }
        }

        public int DefaultClaimTimeout
        {
            get { return defaultClaimTimeOut; }
            set
            {
                // Zero or negative values throw ArgumentNullException and leave the previous
                // timeout in place.
                if (value <= 0)
                {
                    throw new ArgumentNullException(nameof(DefaultClaimTimeout));
                }
                defaultClaimTimeOut = value;
            }
        }

        public IPOSDeviceDiscoveryService DiscoveryService { get; protected set; }
        
        public string DiscoveryServiceTypeName { get; protected set; }

        protected virtual void OnDeviceEnabledChanged(bool isEnabled)
        {
        }

        /// <summary>
        /// These hooks are empty here. Open, Close and Claim call each one only after the matching
        /// device step has returned without throwing.
        /// </summary>
        protected virtual void OnDeviceOpened()
        {
        }

        protected virtual void OnDeviceClosed()
        {
        }

        protected virtual void OnDeviceClaimed()
        {
        }

        public void Claim()
        {
            Claim(DefaultClaimTimeout);
        }

        /// <summary>
        /// Task.Run moves the blocking device work off the caller's thread. ConfigureAwait(false)
        /// keeps the continuation off the caller's synchronization context. Exceptions from Claim
        /// surface when the returned task is awaited.
        /// </summary>
        public async Task ClaimAsync()
        {
            await Task.Run(() => { Claim(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// An exception from OnDeviceClaim skips OnDeviceClaimed. The timeout is passed through
        /// without any range check; only the DefaultClaimTimeout setter enforces a positive value.
        /// </summary>
        public void Claim(int timeout)
        {
            OnDeviceClaim(timeout);
            OnDeviceClaimed();
        }

        public async Task ClaimAsync(int timeout)
        {
            await Task.Run(() => { Claim(timeout); }).ConfigureAwait(false);
        }

        public void Release()
        {
            OnDeviceRelease();
        }

        public async Task ReleaseAsync()
        {
            await Task.Run(() => { Release(); }).ConfigureAwait(false);
        }

        public void Open()
        {
            OnDeviceOpen();
            OnDeviceOpened();
        }

        public async Task OpenAsync()
        {
            await Task.Run(() => { Open(); }).ConfigureAwait(false);
        }

        public void Close()
        {
            OnDeviceClose();
            OnDeviceClosed();
        }

        public async Task CloseAsync()
        {
            await Task.Run(() => { Close(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Goes through the property setter, so OnDeviceEnabledChanged(false) fires only if the
        /// device was enabled.
        /// </summary>
        public void Disable()
        {
            DeviceEnabled = false;
        }

        #endregion IPOSDevice implementation

        #region IComparable implementation

        /// <summary>
        /// Example: devices named "Printer" and "printer" tie on name, so their discovery service
        /// type names decide the order. Returns 0 only when both names match ignoring case. A null
        /// argument throws.
        /// </summary>
        public int CompareTo(IPOSDevice other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            // The third argument makes the comparison case-insensitive. The same call runs again
            // to produce the return value.
            if (string.Compare(Name, other.Name, true) != 0)
            {
                return string.Compare(Name, other.Name, true);
            }

            if (string.Compare(DiscoveryServiceTypeName, other.DiscoveryServiceTypeName, true) != 0)
            {
                return string.Compare(DiscoveryServiceTypeName, other.DiscoveryServiceTypeName, true);
            }

            return 0;
        }
        #endregion IComparable implementation
    }
}
