using System;

namespace Manager
{
    /// <summary>
    /// A card UID read by an RFID reader.
    /// </summary>
    public class RFIDScanEventArgs : EventArgs
    {
        private readonly byte[] uid;

        public RFIDScanEventArgs(string readerName, byte[] uid)
        {
            ReaderName = readerName;
            this.uid = uid ?? throw new ArgumentNullException(nameof(uid));
        }

        /// <summary>
        /// Gets the name of the reader.
        /// </summary>
        public string ReaderName { get; }

        /// <summary>
        /// Gets the card UID as the hexadecimal bytes that smart card UIDs are stored as ("04-A2-...").
        /// </summary>
        public string UIDString => BitConverter.ToString(uid);

        /// <summary>
        /// Gets or sets a value indicating whether a handler has used the scan.
        /// </summary>
        public bool IsHandled { get; set; }
    }
}
