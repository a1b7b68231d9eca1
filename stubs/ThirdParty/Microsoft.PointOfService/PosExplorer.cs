// Stand-in for Microsoft.PointOfService.PosExplorer and DeviceInfo (Microsoft POS for .NET 1.14): the explorer lists the
// devices declared in its settings file, PosExplorer.settings beside the program, one device a line:
// "Type;ServiceObjectName[;scanned label;...]" (Type is CashDrawer, PosPrinter or Scanner; a scanner's labels are what
// it reads once enabled). The declared devices stay as they are while the program runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.PointOfService
{
    public class PosExplorer
    {
        private const string SETTINGS_FILE = "PosExplorer.settings";

        private readonly List<DeviceInfo> devices;

        public PosExplorer()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SETTINGS_FILE);
            devices = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => line.Split(';'))
                .Select(fields => new DeviceInfo(fields[0].Trim(), fields[1].Trim(), fields.Skip(2).ToArray()))
                .ToList();
        }

        public event EventHandler<DeviceChangedEventArgs> DeviceAddedEvent;

        public event EventHandler<DeviceChangedEventArgs> DeviceRemovedEvent;

        public IEnumerable<DeviceInfo> GetDevices()
        {
            return devices.ToList();
        }

        public PosCommon CreateInstance(DeviceInfo device)
        {
            switch (device.Type)
            {
                case "CashDrawer":
                    return new CashDrawer();
                case "PosPrinter":
                    return new PosPrinter();
                case "Scanner":
                    return new Scanner(device.Labels);
                default:
                    throw new PosControlException($"No service object for {device.Type} {device.ServiceObjectName}.");
            }
        }
    }

    public class DeviceInfo
    {
        internal DeviceInfo(string type, string serviceObjectName, string[] labels)
        {
            Type = type;
            ServiceObjectName = serviceObjectName;
            Labels = labels;
        }

        public string Type { get; }

        public string ServiceObjectName { get; }

        internal string[] Labels { get; }
    }

    public class DeviceChangedEventArgs : EventArgs
    {
        public DeviceChangedEventArgs(DeviceInfo device)
        {
            Device = device;
        }

        public DeviceInfo Device { get; }
    }
}
