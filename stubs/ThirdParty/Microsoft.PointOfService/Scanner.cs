// Stand-in for Microsoft.PointOfService.Scanner (Microsoft POS for .NET 1.14): reads the labels declared for it in
// PosExplorer.settings once it is enabled, and delivers them one DataEvent at a time, on a worker thread, while
// DataEventEnabled is set (which each delivery clears, as in POS for .NET). A label of 13 characters reads as EAN-13.
// It meets no device errors, so ErrorEvent is never raised.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Microsoft.PointOfService
{
    public enum BarCodeSymbology
    {
        Unknown = 0,
        Ean13S
    }

    public class DataEventArgs : EventArgs
    {
    }

    public class DeviceErrorEventArgs : EventArgs
    {
    }

    public class Scanner : PosCommon
    {
        private readonly object sync = new object();
        private readonly string[] labels;
        private readonly Queue<string> input = new Queue<string>();
        private bool dataEventEnabled;

        internal Scanner(string[] labels)
        {
            this.labels = labels;
        }

        public event EventHandler<DataEventArgs> DataEvent;

        public event EventHandler<DeviceErrorEventArgs> ErrorEvent;

        public bool DecodeData { get; set; }

        public byte[] ScanData { get; private set; } = new byte[0];

        public byte[] ScanDataLabel { get; private set; } = new byte[0];

        public BarCodeSymbology ScanDataType { get; private set; }

        public bool DataEventEnabled
        {
            get { return dataEventEnabled; }
            set
            {
                dataEventEnabled = value;
                DeliverNext();
            }
        }

        protected override void OnDeviceEnabledChanged()
        {
            lock (sync)
            {
                input.Clear();
                if (DeviceEnabled)
                {
                    Array.ForEach(labels, input.Enqueue);
                }
            }
            DeliverNext();
        }

        private void DeliverNext()
        {
            string label;
            lock (sync)
            {
                if (!dataEventEnabled || !DeviceEnabled || input.Count == 0)
                {
                    return;
                }
                label = input.Dequeue();
                dataEventEnabled = false;
            }

            ThreadPool.QueueUserWorkItem(state =>
            {
                ScanData = Encoding.ASCII.GetBytes(label);
                ScanDataLabel = DecodeData ? ScanData : new byte[0];
                ScanDataType = DecodeData && label.Length == 13 ? BarCodeSymbology.Ean13S : BarCodeSymbology.Unknown;
                DataEvent?.Invoke(this, new DataEventArgs());
            });
        }
    }
}
