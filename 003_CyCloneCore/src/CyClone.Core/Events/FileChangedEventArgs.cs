using System;

namespace CyClone.Core
{
    /// <summary>
    /// The entry being synchronized changed.
    /// </summary>
    public class FileChangedEventArgs : EventArgs
    {
        public FileChangedEventArgs(IcyFileSystemInfo current, IcyFileSystemInfo previous)
        {
            Current = current;
            Previous = previous;
        }

        public IcyFileSystemInfo Current { get; }

        public IcyFileSystemInfo Previous { get; }
    }
}
