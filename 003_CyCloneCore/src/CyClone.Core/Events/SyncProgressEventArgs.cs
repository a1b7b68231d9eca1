using System;

namespace CyClone.Core
{
    /// <summary>
    /// Progress of the file being synchronized.
    /// </summary>
    public class SyncProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the entry being synchronized.
        /// </summary>
        public IcyFileSystemInfo Current { get; set; }

        /// <summary>
        /// Gets or sets the offset reached in the current file.
        /// </summary>
        public long CurrentOffset { get; set; }

        /// <summary>
        /// Gets or sets the percentage of the current file done.
        /// </summary>
        public double Progress { get; set; }
    }
}
