using System;

namespace CyClone.Core
{
    /// <summary>
    /// A step of a file synchronization failed.
    /// </summary>
    public class FileSyncException : Exception
    {
        public FileSyncException(string message, FileSyncOperation operation, IcyFileSystemInfo source, IcyFileSystemInfo destination, Exception innerException)
            : base(message, innerException)
        {
            Operation = operation;
            SourceEntry = source;
            DestinationEntry = destination;
        }

        /// <summary>
        /// Gets the step that failed.
        /// </summary>
        public FileSyncOperation Operation { get; }

        public IcyFileSystemInfo SourceEntry { get; }

        public IcyFileSystemInfo DestinationEntry { get; }
    }
}
