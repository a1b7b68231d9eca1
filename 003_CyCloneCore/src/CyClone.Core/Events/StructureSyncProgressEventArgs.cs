namespace CyClone.Core
{
    /// <summary>
    /// Progress of a structure synchronization.
    /// </summary>
    public class StructureSyncProgressEventArgs : SyncProgressEventArgs
    {
        /// <summary>
        /// Gets or sets the number of entries still to synchronize.
        /// </summary>
        public int EntriesLeft { get; set; }

        /// <summary>
        /// Gets or sets the percentage of the whole structure done.
        /// </summary>
        public double TotalProgress { get; set; }
    }
}
