using System;

namespace CyClone.Core
{
    /// <summary>
    /// Lists the entries of a directory one by one.
    /// </summary>
    public interface IEnumerationContext : IDisposable
    {
        /// <summary>
        /// Returns the first entry, or null when there is none.
        /// </summary>
        IcyFileSystemInfo FindFirstInfo();

        /// <summary>
        /// Returns the next entry, or null when there are no more.
        /// </summary>
        IcyFileSystemInfo FindNextInfo();
    }
}
