// Stand-in for Microsoft.PointOfService.PosCommon (Microsoft POS for .NET 1.14): the open/claim/enable life of a device.
// As in POS for .NET, a device must be opened before it is claimed, claimed before it is enabled, and enabled before it
// is used; otherwise PosControlException.
using System;

namespace Microsoft.PointOfService
{
    public enum ControlState
    {
        Closed = 1,
        Idle = 2
    }

    public class PosControlException : Exception
    {
        public PosControlException(string message) : base(message)
        {
        }
    }

    public class StatusUpdateEventArgs : EventArgs
    {
        public StatusUpdateEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public abstract class PosCommon
    {
        private bool claimed;
        private bool deviceEnabled;

        public event EventHandler<StatusUpdateEventArgs> StatusUpdateEvent;

        public ControlState State { get; private set; } = ControlState.Closed;

        public bool DeviceEnabled
        {
            get { return deviceEnabled; }
            set
            {
                CheckOpen();
                if (!claimed)
                {
                    throw new PosControlException("The device is not claimed.");
                }
                deviceEnabled = value;
                OnDeviceEnabledChanged();
            }
        }

        public void Open()
        {
            if (State != ControlState.Closed)
            {
                throw new PosControlException("The device is already open.");
            }
            State = ControlState.Idle;
        }

        public void Close()
        {
            CheckOpen();
            if (claimed)
            {
                Release();
            }
            State = ControlState.Closed;
        }

        public void Claim(int timeout)
        {
            CheckOpen();
            claimed = true;
        }

        public void Release()
        {
            CheckOpen();
            if (!claimed)
            {
                throw new PosControlException("The device is not claimed.");
            }
            deviceEnabled = false;
            claimed = false;
            OnDeviceEnabledChanged();
        }

        protected virtual void OnDeviceEnabledChanged()
        {
        }

        protected void CheckEnabled()
        {
            CheckOpen();
            if (!deviceEnabled)
            {
                throw new PosControlException(claimed ? "The device is disabled." : "The device is not claimed.");
            }
        }

        protected void RaiseStatusUpdate(int status)
        {
            StatusUpdateEvent?.Invoke(this, new StatusUpdateEventArgs(status));
        }

        private void CheckOpen()
        {
            if (State == ControlState.Closed)
            {
                throw new PosControlException("The device is closed.");
            }
        }
    }
}
