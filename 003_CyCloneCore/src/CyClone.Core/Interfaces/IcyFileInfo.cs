using System.IO;

namespace CyClone.Core
{
    /// <summary>
    /// A file entry, local or remote.
    /// </summary>
    public interface IcyFileInfo : IcyFileSystemInfo
    {
        /// <summary>
        /// Gets or sets the MD5 hash of the file content.
        /// </summary>
        string Hash { get; set; }

        bool IsReadOnly { get; }

        Stream Open(FileMode Mode, FileAccess Access, FileShare Share, int BufferSize, FileOptions Options);

        Stream OpenRead();

        /// <summary>
        /// Writes the attributes of this instance to the file.
        /// </summary>
        void SetAtributes();
    }
}
