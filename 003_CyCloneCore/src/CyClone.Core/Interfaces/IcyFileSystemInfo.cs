using System;
using System.IO;

namespace CyClone.Core
{
    /// <summary>
    /// A file or directory entry, local or remote.
    /// </summary>
    public interface IcyFileSystemInfo
    {
        /// <summary>
        /// Gets or sets the id of the entry inside its structure.
        /// </summary>
        int Id { get; set; }

        bool IsFile { get; }

        bool IsDirectory { get; }

        bool Exists { get; }

        string FullName { get; }

        /// <summary>
        /// Gets or sets the path relative to the root of the structure.
        /// </summary>
        string RelativePath { get; set; }

        long Length { get; }

        FileAttributes Attributes { get; set; }

        DateTime CreationTime { get; set; }

        DateTime LastAccessTime { get; set; }

        DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Gets or sets how the entry differs from its destination.
        /// </summary>
        FileInfoLevel Flags { get; set; }

        /// <summary>
        /// Reads the attributes, times and length of the entry.
        /// </summary>
        /// <returns>True when the entry was found.</returns>
        bool GetFileInfo();

        /// <summary>
        /// Writes the attributes and times of this instance to the entry.
        /// </summary>
        void SetFileInfo();

        void Delete();
    }
}
