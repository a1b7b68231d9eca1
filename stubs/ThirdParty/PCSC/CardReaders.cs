// Stand-in for the PC/SC service's reader table (pcsc-sharp talks to it through winscard): the readers and the cards in
// them that "PCSC.settings" beside the program declares, one reader a line: "ReaderName[;CardUIDInHex]". Without that
// file the service is not running.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PCSC
{
    internal static class CardReaders
    {
        private static readonly Lazy<Dictionary<string, byte[]>> readers = new Lazy<Dictionary<string, byte[]>>(Load);

        /// <summary>
        /// Gets the card UID of each reader, null for an empty reader; null when the service is not running.
        /// </summary>
        public static Dictionary<string, byte[]> Readers => readers.Value;

        private static Dictionary<string, byte[]> Load()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PCSC.settings");
            if (!File.Exists(path))
                return null;
            var result = new Dictionary<string, byte[]>();
            foreach (var line in File.ReadAllLines(path).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                var parts = line.Split(';');
                var uid = parts.Length > 1 && parts[1].Trim().Length > 0 ? ParseHex(parts[1].Trim()) : null;
                result[parts[0].Trim()] = uid;
            }
            return result;
        }

        private static byte[] ParseHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
