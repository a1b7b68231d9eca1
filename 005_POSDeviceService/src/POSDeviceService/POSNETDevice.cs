/*
 * Adapts a POS for .NET PosCommon control to the POSDeviceBase lifecycle. The open, claim, release
 * and close hooks forward to the control and rewrap any PosControlException as POSException.
 * Enabling sets the control's DeviceEnabled and subscribes OnPOSNETDeviceStatusChanged to
 * StatusUpdateEvent. Disabling unsubscribes it, so derived overrides of that handler see status
 * updates only while enabled.
 */
using System;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    public abstract class POSNETDevice<TPOSNETDevice> : POSDeviceBase, IPOSNETDevice where TPOSNETDevice : PosCommon
    {
        #region Конструктор

        public POSNETDevice(TPOSNETDevice device, IPOSDeviceDiscoveryService discoveryService) : base(discoveryService)
        {
            if(device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            Device = device;
        }

        #endregion

        #region Свойства

        private TPOSNETDevice device;
        protected TPOSNETDevice Device { get => device; set => device = value; }
        /// <summary>
        /// Explicit implementation that exposes the typed control as object through IPOSNETDevice.
        /// </summary>
        object IPOSNETDevice.Device { get => Device; }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Always ends in an exception, keeping the original PosControlException as the inner
        /// exception. The catch blocks that call it therefore never return normally.
        /// </summary>
        protected virtual void ThrowException(PosControlException pcx)
        {
            if(pcx == null)
            {
                throw new ArgumentNullException(nameof(pcx));
            }

            throw new POSException(pcx.Message, pcx);
        }

        protected virtual void OnPOSNETDeviceStatusChanged(object sender, StatusUpdateEventArgs e)
        {

        }

        #endregion

        #region POSDeviceBase

        protected override void OnDeviceOpen()
        {
            try
            {
                Device.Open();
            }
            catch(PosControlException pcx)
            {
                ThrowException(pcx);
            }
        }

        protected override void OnDeviceClose()
        {
            try
            {
                // Closing an already closed control is skipped, so a second close is a no-op here.
                if(Device.State != ControlState.Closed)
                {
                    Device.Close();
                }
            }
            catch(PosControlException pcx)
            {
                ThrowException(pcx);
            }
        }

        protected override void OnDeviceClaim(int timeout)
        {
            try
            {
                Device.Claim(timeout);
            }
            catch(PosControlException pcx)
            {
                ThrowException(pcx);
            }
        }

        protected override void OnDeviceRelease()
        {
            try
            {
                Device.Release();
            }
            catch(PosControlException pcx)
            {
                ThrowException(pcx);
            }
        }

        protected override void OnDeviceEnabledChanged(bool isEnabled)
        {
            base.OnDeviceEnabledChanged(isEnabled);

            // The control is enabled before subscribing, so status events start only after it
            // accepts the enable.
            Device.DeviceEnabled = isEnabled;

            if(isEnabled)
            {
                Device.StatusUpdateEvent += OnPOSNETDeviceStatusChanged;
            }
            else
            {
                Device.StatusUpdateEvent -= OnPOSNETDeviceStatusChanged;
            }
        }

        #endregion
    }
}
