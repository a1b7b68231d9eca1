namespace CyClone.Core
{
    /// <summary>
    /// A directory entry, local or remote.
    /// </summary>
    public interface IcyDirectoryInfo : IcyFileSystemInfo
    {
        /// <summary>
        /// Gets whether this is the "." or ".." entry of a directory listing.
        /// </summary>
        bool IsCurrentOrParent { get; }

        void Create();

        /// <summary>
        /// Returns the file at the path relative to this directory.
        /// </summary>
        IcyFileInfo GetChildFileInfo(string relativePath);

        /// <summary>
        /// Returns the directory at the path relative to this directory.
        /// </summary>
        IcyDirectoryInfo GetChildDirectoryInfo(string relativePath);

        /// <summary>
        /// Returns a context that lists the entries of this directory.
        /// </summary>
        IEnumerationContext GetEnumerationContext();
    }
}
