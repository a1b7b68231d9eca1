using System;

namespace CyClone
{
    /// <summary>
    /// What a structure collects and compares, and how an entry differs after a comparison.
    /// </summary>
    [Flags]
    public enum FileInfoLevel
    {
        /// <summary>
        /// Files are collected and compared.
        /// </summary>
        FilesOnly = 0x1,
        /// <summary>
        /// Directories are collected and compared.
        /// </summary>
        DirectoriesOnly = 0x2,
        Attributes = 0x4,
        Length = 0x8,
        Size = Length,
        Creation = 0x10,
        CreationTime = Creation,
        Access = 0x20,
        LastAccessTime = Access,
        Modification = 0x40,
        LastWriteTime = Modification,
        /// <summary>
        /// MD5 hash of the whole file.
        /// </summary>
        Hash = 0x80,
        DirectoryHash = Hash,
        /// <summary>
        /// Hashes of the fixed size blocks of a file.
        /// </summary>
        HashTable = 0x100,
        /// <summary>
        /// Block hashes are compared only when the other checks found a difference.
        /// </summary>
        SmartCheck = 0x200,
        /// <summary>
        /// The entry does not exist at the destination.
        /// </summary>
        Create = 0x400,
        ChangeSyncState = Create,
        /// <summary>
        /// Blocks of the file content differ.
        /// </summary>
        Update = 0x800,
        Content = Update,
        /// <summary>
        /// Destination entries that the source does not have are listed.
        /// </summary>
        ExtraItems = 0x1000,
        Id = ExtraItems,
        FileReplacement = 0x2000,

        Fast = FilesOnly | DirectoriesOnly | Length | Attributes,
        Select = Fast,
        Standard = Fast | Modification,
        Recommended = Standard,
        Standard_ND = FilesOnly | DirectoriesOnly | Length | Modification,
        StandardNoAttributes = Standard_ND,
        Thorough = Standard | Hash,
    }
}
