// Stand-in for Microsoft.PointOfService.PosPrinter (Microsoft POS for .NET 1.14): keeps the lines printed on each station.
using System.Collections.Generic;

namespace Microsoft.PointOfService
{
    public enum PrinterStation
    {
        None = 0,
        Receipt = 2
    }

    public class PosPrinter : PosCommon
    {
        private readonly List<KeyValuePair<PrinterStation, string>> printed = new List<KeyValuePair<PrinterStation, string>>();

        /// <summary>
        /// Gets what the printer printed, by station, oldest first (the stand-in's own view of its paper).
        /// </summary>
        public IReadOnlyList<KeyValuePair<PrinterStation, string>> Printed => printed;

        public void PrintNormal(PrinterStation station, string data)
        {
            CheckEnabled();
            printed.Add(new KeyValuePair<PrinterStation, string>(station, data));
        }
    }
}
