/*
 * Builds and compares a snapshot of a directory tree, or of one file inside its parent directory,
 * as entries keyed by id and by relative path. Each file can carry a whole-file MD5 and a table of
 * per-block hashes. Get or GetAsync first clear the snapshot, then walk the root through an
 * enumeration context, giving each entry an id and a relative path and adding it, which updates
 * the size and count totals. Compare checks the stored entries against a destination directory and
 * returns a cyDiffList of difference flags, block-level hash differences and, on request, extra
 * destination items. FromDiffList turns such a list into a new structure holding only the
 * differing entries. Add, Remove, Reset, Compare and FromDiffList all lock the internal entry
 * dictionary.
 */
namespace CyClone.Core
{
    using CoreLib;
    using CoreLib.Threading;
    using CyClone;
    using CyClone.Cloud;
    using CyClone.Streams;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The singleFile field is excluded from serialization. A deserialized single-file structure
    /// therefore keeps IsSingleFile set but holds no file, and the single-file collection paths
    /// then throw.
    /// </summary>
    [Serializable()]
    public class cyStructure : cyStructureBase, IcyStructure
    {
        // Structure destination.
        private string destination;

        // Stores hash values of files inside this structure.
        private Dictionary<int, SortedList<long, byte[]>> hashTable;

        // Hash block size.
        private int hashSize = 65536;

        // Hash type.
        private HashType hashType;

        // Total structure size.
        private long totalSize;

        // If this is a single file structure.
        private bool isSingleFileStructure = false;

        // Single file.
        [NonSerialized()]
        private IcyFileInfo singleFile = null;

        /// <summary>
        /// Used by GetInstance, whose object initializer supplies the configuration; this
        /// constructor sets no root itself.
        /// </summary>
        internal cyStructure() : base() { }

        /// <summary>
        /// The path is always wrapped as a local cyDirectoryInfo, so this overload always takes the
        /// directory branch of the constructor below, never the single-file one.
        /// </summary>
        public cyStructure(string rootPath) : this(new cyDirectoryInfo(rootPath, true)) { }

        public cyStructure(IcyFileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo == null)
            {
                throw new ArgumentNullException("fileSystemInfo");
            }

            // Files are tested before directories. A file makes this a single-file structure
            // rooted at its parent directory, and a directory becomes the root itself; any other
            // implementation is rejected with ArgumentException.
            if (fileSystemInfo is IcyFileInfo iFileInfo)
            {
                FromFileInfo(iFileInfo);
            }
            else if (fileSystemInfo is IcyDirectoryInfo iDirectoryInfo)
            {
                FromDirectoryInfo(iDirectoryInfo);
            }
            else
            {
                throw new ArgumentException("fileSystemInfo");
            }
        }

        /// <summary>
        /// Same as the two-argument overload with excludeFolders true, so the only directories kept
        /// are those flagged Create.
        /// </summary>
        public cyStructure FromDiffList(cyDiffList<int, FileInfoLevel> diffList)
        {
            return FromDiffList(diffList, true);
        }

        public cyStructure FromDiffList(cyDiffList<int, FileInfoLevel> diffList, bool excludeFolders)
        {
            if (diffList == null)
            {
                throw new ArgumentNullException("diffList");
            }

            // The result starts empty but carries this structure's Root, HashSize, InfoLevel,
            // HashType and Destination.
            cyStructure structure = GetInstance();

            // Locks this structure's dictionary while reading from it; structure.Add takes the new
            // structure's own lock, which is a different object.
            lock (InternalDictionary)
            {
                foreach (KeyValuePair<int, FileInfoLevel> difference in diffList)
                {
                    int id = difference.Key;
                    FileInfoLevel level = difference.Value;

                    IcyFileSystemInfo info;

                    // Ids in the diff list that this structure does not hold are skipped without
                    // error.
                    if (InternalDictionary.TryGetValue(id, out info))
                    {
                        // Files always pass. Directories pass when excludeFolders is false or when
                        // their level includes Create. Example: with excludeFolders true, a
                        // directory flagged only Attributes is dropped and one flagged Create is
                        // kept.
                        if (!(info.IsDirectory && excludeFolders) || level.HasFlag(FileInfoLevel.Create))
                        {
                            SortedList<long, byte[]> tmp;

                            // The block differences go in before Add, because Add sizes an
                            // Update-flagged entry from this table; without them such a file would
                            // be counted as zero bytes.
                            if (info.IsFile && diffList.HashDiffList.TryGetValue(id, out tmp))
                            {
                                structure.HashTable.Add(id, tmp);
                            }

                            // Flags is set on the same object that this structure holds, so the
                            // diff level also shows up here. It must be set before Add, which
                            // reads it to choose between block sizes and Length.
                            info.Flags = level;

                            structure.Add(info);
                        }
                    }
                }

                // Extras gathered by Compare are wrapped read-only instead of being added as
                // entries, so they affect neither the totals nor the counts.
                structure.Extras = new ReadOnlyCollection<IcyFileSystemInfo>(diffList.Extras);

                return structure;
            }
        }
    
        /// <summary>
        /// Makes a single-file structure: the file is remembered, and its parent directory becomes
        /// the root and the source path, remote or local to match the file.
        /// </summary>
        private void FromFileInfo(IcyFileInfo fileInfo, bool refresh = false)
        {
            if (fileInfo == null)
            {
                throw new ArgumentNullException(nameof(fileInfo));
            }

            // IsSingleFile is set before the existence checks, so it stays true even if one of
            // them throws.
            IsSingleFile = true;

            // With refresh, the file's information is re-read through GetFileInfo before Exists is
            // checked. The constructor never passes refresh, so it relies on the state the
            // caller's object already holds.
            if (refresh)
            {
                fileInfo.GetFileInfo();
            }

            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException("File does not exist or not accessable.");
            }

            singleFile = fileInfo;

            IcyDirectoryInfo directoryInfo;

            if (fileInfo is IcyRemoteFileInfo)
            {
                // A remote file gets a remote parent directory that shares its Dispatcher, so the
                // root is reached the same way as the file.
                directoryInfo = new cyRemoteDirectoryInfo(cyPath.GetDirectoryName(fileInfo.FullName), (fileInfo as IcyRemoteFileInfo).Dispatcher, true);
            }
            else
            {
                directoryInfo = new cyDirectoryInfo(cyPath.GetDirectoryName(fileInfo.FullName), true);
            }

            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(directoryInfo.FullName);
            }

            // source and rootEntry are set here for construction; Get sets them again from its own
            // root argument.
            source = directoryInfo.FullName;
            rootEntry = directoryInfo;
        }
        /// <summary>
        /// Directory counterpart of FromFileInfo: the directory itself becomes root and source, and
        /// IsSingleFile is left untouched.
        /// </summary>
        private void FromDirectoryInfo(IcyDirectoryInfo directoryInfo, bool refresh = false)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentException(nameof(directoryInfo));
            }

            if (refresh)
            {
                directoryInfo.GetFileInfo();
            }

            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(directoryInfo.FullName);
            }

            source = directoryInfo.FullName;
            rootEntry = directoryInfo;
        }

        /// <summary>
        /// Destination path.
        /// </summary>
        public string Destination
        {
            get { return destination; }
            set
            {
                destination = value;
                // Setters in this class raise a change notification carrying the property name
                // after storing the value.
                RaisePropertyChanged("Destination");
            }
        }
        /// <summary>
        ///For files greater than some size, stores hash code of fixed blocks inside the file.
        /// File Id is used as key and file hash is stored as sorted list with file offset as key.
        /// </summary>
        public Dictionary<int, SortedList<long, byte[]>> HashTable
        {
            get
            {
                // Created on first access, so this property never returns null even while the
                // field is still unset.
                if (hashTable == null)
                {
                    hashTable = new Dictionary<int, SortedList<long, byte[]>>();
                }

                return hashTable;
            }
        }
        /// <summary>
        /// Gets hash using fixed block size in bytes.
        /// Default is 64 Kb. 1048576 bytes == 1 MB.
        /// </summary>
        public int HashSize
        {
            // Defaults to 65536 bytes (64 KiB). Stored tables and the destination tables Compare
            // builds use whatever value holds at each moment, so they only line up if HashSize is
            // unchanged between Get and Compare.
            get { return hashSize; }
            set
            {
                hashSize = value;
                RaisePropertyChanged("HashSize");
            }
        }

        /// <summary>
        /// Hash type used while collecting block data.
        /// </summary>
        public HashType HashType
        {
            // Like HashSize, this must stay unchanged between collection and Compare for the block
            // tables to be comparable.
            get { return hashType; }
            set
            {
                hashType = value;
                RaisePropertyChanged("HashType");
            }
        }

        /// <summary>
        /// Gets the total size of this structure.
        /// </summary>
        public override long TotalSize
        {
            // Maintained incrementally by Add, Remove and Reset rather than computed on demand.
            get { return totalSize; }
            protected set
            {
                totalSize = value;
                RaisePropertyChanged("TotalSize");
            }
        }

        /// <summary>
        /// Gets actual size on disk taking cluster size of target drive into account.
        /// </summary>
        public override long LogicalLength { get; protected set; }

        public bool IsSingleFile
        {
            // Set only by FromFileInfo. Reset and Get leave it unchanged, so a structure stays
            // single-file once made so.
            get { return isSingleFileStructure; }
            private set { isSingleFileStructure = value; }
        }
        private IcyFileInfo SingleFile
        {
            get { return singleFile; }
            set { singleFile = value; }
        }

        /// <summary>
        /// Adds entry to internal dictionary.
        /// </summary>
        /// <param name="info">Instance of cyFileSystemInfo.</param>
        /// <param name="lengthDifference">Value is used to correct miscalculation of total structure size.</param>
        public void Add(IcyFileSystemInfo info, long lengthDifference = 0)
        {
            // The entry has to be in InternalDictionary before GetTotalBlocksLength runs, because
            // that method throws for unknown ids; this is why the dictionary inserts come first.
            lock (InternalDictionary)
            {
                InternalDictionary.Add(info.Id, info);
                IntenalNameDictionary.Add(info.RelativePath, info);

                // Entries flagged Update add the summed lengths of their stored hash-table arrays,
                // and all other entries add their Length.
                TotalSize += GetTotalBlocksLength(info.Id, lengthDifference);

                // Anything that is not a file is counted as a directory.
                if (info.IsFile)
                {
                    ++FilesCount;
                }
                else
                {
                    ++DirectoriesCount;
                }
            }
        }
        public void Remove(IcyFileSystemInfo info)
        {
            lock (InternalDictionary)
            {
                // The size is subtracted while the entry is still present, because
                // GetTotalBlocksLength throws once it is gone. The amount matches what Add counted
                // only if Flags and the hash table have not changed since then.
                TotalSize -= GetTotalBlocksLength(info.Id);

                InternalDictionary.Remove(info.Id);
                IntenalNameDictionary.Remove(info.RelativePath);

                if (info.IsFile)
                {
                    --FilesCount;
                }
                else
                {
                    --DirectoriesCount;
                }
            }
        }
        /// <summary>
        /// Clears everything. Resets all counters.
        /// </summary>
        public void Reset()
        {
            // Clears both lookups and the hash tables and restarts ids at zero, so the next
            // collection reissues ids from the start.
            lock (InternalDictionary)
            {
                InternalDictionary.Clear();
                IntenalNameDictionary.Clear();
                HashTable.Clear();

                InternalId = 0;
                TotalSize = 0;
                FilesCount = 0;
                DirectoriesCount = 0;
            }
        }

        /// <summary>
        /// Copies configuration only; entries, hash tables, totals, IsSingleFile and the single
        /// file are not carried over.
        /// </summary>
        public cyStructure GetInstance()
        {
            return new cyStructure()
            {
                Root = this.Root,
                HashSize = this.HashSize,
                InfoLevel = this.InfoLevel,
                HashType = this.HashType,
                Destination = this.Destination
            };
        }

        /// <summary>
        /// Returns true if hash block is calculated on this file; otherwise false.
        /// </summary>
        public bool IsBlockPresent(int fileId, long offset)
        {
            // Entries flagged Create report every offset as present without consulting the hash
            // table.
            if (InternalDictionary[fileId].Flags.HasFlag(FileInfoLevel.Create))
            {
                return true;
            }

            // For other entries, the HashTable indexer throws KeyNotFoundException when no table
            // exists for the id; IsHashTablePresent can check that first.
            return HashTable[fileId].ContainsKey(offset);
        }
        /// <summary>
        /// A return value indicates whether this structure contains specified hash table for a file specified using its id.
        /// </summary>
        public bool IsHashTablePresent(int fileId)
        {
            return HashTable.ContainsKey(fileId);
        }

        public void Create(bool mirror)
        {
            // Delegates to the base two-argument Create, passing the Destination property as the
            // target.
            Create(Destination, mirror);
        }
   
        private long GetTotalBlocksLength(int fileId, long lengthDifference = 0)
        {
            // Callers add an entry before sizing it and size it before removing it, because this
            // check throws for ids that are not in the structure.
            if (!InternalDictionary.ContainsKey(fileId))
            {
                throw new Exception("Entry not found in this structure.");
            }

            IcyFileSystemInfo info = InternalDictionary[fileId];

            // Update-flagged entries are sized from their block arrays instead of Length. Example:
            // arrays of 10 and 6 bytes plus one null entry give 16, and an id with no table gives
            // 0.
            if ((info.Flags & FileInfoLevel.Update) == FileInfoLevel.Update)
            {
                lock (HashTable)
                {
                    long totalSize = 0;

                    if (HashTable.ContainsKey(fileId))
                    {
                        foreach (byte[] block in HashTable[fileId].Values)
                        {
                            if (block != null)
                            {
                                totalSize += block.Length;
                            }
                        }
                    }
                    return totalSize;
                }
            }
            else
            {
                return info.Length;
            }
        }

        /// <summary>
        /// Gets metadata information about the structure.
        /// </summary>
        public void Get(IAbortHandle abortHandle = null)
        {
            // Root goes through an as-cast, so a root that is not a cyDirectoryInfo arrives as
            // null and the called overload throws ArgumentNullException.
            Get(Root as cyDirectoryInfo, true, abortHandle);
        }
        /// <summary>
        /// Gets metadata information about the structure.
        /// </summary>
        /// <param name="recursive">If true collect information of child structures recursively.</param>
        public void Get(bool recursive, IAbortHandle abortHandle = null)
        {
            // Same cast rule as above; recursive decides whether subdirectories are walked.
            Get(Root as cyDirectoryInfo, recursive, abortHandle);
        }
        /// <summary>
        /// Gets metadata information about the specified structure.
        /// </summary>
        /// <param name="root">Root of the structure.</param>
        /// <param name="recursive">If true collect information of child structures recursively.</param>
        public void Get(cyDirectoryInfo root, bool recursive, IAbortHandle abortHandle = null)
        {
            // Uses the structure's current InfoLevel as the collection level.
            Get(root, recursive, InfoLevel, abortHandle);
        }
        /// <summary>
        /// Gets metadata information about the specified structure.
        /// </summary>
        /// <param name="root">Root of the structure.</param>
        /// <param name="recursive">If true collect information of child structures recursively.</param>
        public void Get(cyDirectoryInfo root, bool recursive, FileInfoLevel infoLevel, IAbortHandle abortHandle = null)
        {
            // Reset runs before the root check, so even a call that then throws has already
            // emptied the structure.
            Reset();

            rootEntry = root ?? throw new ArgumentNullException("Root", "Structure root entry cannot be null.");
            // Relative paths of collected entries are computed against this full path.
            source = root.FullName;

            // The level is stored, so later Compare calls without an explicit level reuse it.
            InfoLevel = infoLevel;

            // A single-file structure collects only its remembered file, and the root argument is
            // not walked.
            if (!IsSingleFile)
            {
                OnCollectStrucutreInfo(root, infoLevel, HashSize, HashType, recursive, abortHandle);
            }
            else
            {
                OnCollectFileInfo(root, infoLevel, HashSize, HashType, recursive, abortHandle);
            }
        }

        /// <summary>
        /// Compares the contents of a structure with another structure or the specified directory by using already defined InfoLevel.
        /// </summary>
        public cyDiffList<int, FileInfoLevel> Compare(IcyDirectoryInfo destination)
        {
            // Uses the stored InfoLevel and no abort handle.
            return Compare(destination, InfoLevel);
        }

        /// <summary>
        /// Compares the contents of a structure with the specified directory.
        /// </summary>
        /// <param name="destination">Directory to compare against.</param>
        /// <param name="infoLevel">Level of comparison that should be done.</param>
        public cyDiffList<int, FileInfoLevel> Compare(IcyDirectoryInfo destination, FileInfoLevel infoLevel)
        {
            return Compare(destination, infoLevel, (IAbortHandle)null);
        }

        /// <summary>
        /// Compares the contents of a structure with the specified directory.
        /// </summary>
        /// <param name="destination">Directory to compare against.</param>
        /// <param name="infoLevel">Level of comparison that should be done.</param>
        /// <param name="abortHandle">Instance of abort status.</param>
        public cyDiffList<int, FileInfoLevel> Compare(IcyDirectoryInfo destination, FileInfoLevel infoLevel, IAbortHandle abortHandle)
        {
            // The whole comparison holds the lock, so Add, Remove and Reset on other threads wait
            // until it returns.
            lock (InternalDictionary)
            {
                cyDiffList<int, FileInfoLevel> diffList = new cyDiffList<int, FileInfoLevel>();

                // When the destination directory is missing, every entry, file or directory, is
                // flagged Create, with no filtering, hashing or extras.
                if (!destination.Exists)
                {
                    foreach (IcyFileSystemInfo info in Entries)
                    {
                        diffList.Add(info.Id, FileInfoLevel.Create);
                    }

                    return diffList;
                }

                foreach (IcyFileSystemInfo info in Entries)
                {
                    // Abort stops the scan but still returns the differences found so far, and
                    // still appends extras if they were requested.
                    if (abortHandle != null && abortHandle.IsAborted)
                    {
                        break;
                    }

                    // Files are compared only when FilesOnly is in the level, and directories only
                    // when DirectoriesOnly is. A level with neither flag compares nothing except
                    // extras.
                    if (!infoLevel.HasFlag(FileInfoLevel.FilesOnly) && info.IsFile)
                    {
                        continue;
                    }

                    if (!infoLevel.HasFlag(FileInfoLevel.DirectoriesOnly) && info.IsDirectory)
                    {
                        continue;
                    }

                    IcyFileSystemInfo destinationItem = null;

                    // The destination item is looked up at the same relative path as the source
                    // entry.
                    if (info.IsFile)
                    {
                        destinationItem = destination.GetChildFileInfo(info.RelativePath);
                    }
                    else
                    {
                        destinationItem = destination.GetChildDirectoryInfo(info.RelativePath);
                    }

                    // cyFile.Compare supplies the initial difference flags, and the hash checks
                    // below can flip further bits.
                    FileInfoLevel tempInfoLevel = cyFile.Compare(info, destinationItem, infoLevel);

                    // Hash checks need a destination file that exists; directories and missing
                    // files keep only the flags from cyFile.Compare.
                    if (infoLevel.HasFlag(FileInfoLevel.Hash) || infoLevel.HasFlag(FileInfoLevel.HashTable))
                    {
                        if (destinationItem.IsFile && destinationItem.Exists)
                        {
                            using (Stream stream = (destinationItem as cyFileInfo).OpenRead())
                            {
                                if (infoLevel.HasFlag(FileInfoLevel.Hash))
                                {
                                    // The destination's MD5 is recomputed and compared with the
                                    // Hash string stored during collection; a mismatch flips the
                                    // Hash bit.
                                    if (stream.GetMD5Hash() != (info as IcyFileInfo).Hash)
                                    {
                                        tempInfoLevel ^= FileInfoLevel.Hash;
                                    }
                                }

                                // Block comparison runs when HashTable is requested without
                                // SmartCheck, or with SmartCheck only once some difference has
                                // already been found. Example: with HashTable|SmartCheck and
                                // nothing else differing, tempInfoLevel is still 0, so the block
                                // pass is skipped.
                                if (infoLevel.HasFlag(FileInfoLevel.HashTable) && !infoLevel.HasFlag(FileInfoLevel.SmartCheck) || infoLevel.HasFlag(FileInfoLevel.SmartCheck) && tempInfoLevel != 0)
                                {
                                    // Only files hashed with HashTable during collection have a
                                    // stored table; the others skip block comparison.
                                    if (HashTable.ContainsKey(info.Id))
                                    {
                                        SortedList<long, byte[]> first = HashTable[info.Id];
                                        // The destination table is built over the whole file with
                                        // the current HashSize and HashType.
                                        SortedList<long, byte[]> second = stream.GetHashTable(HashSize, HashType);

                                        // If offsets doesnt match...
                                        SortedList<long, byte[]> result = StreamExtensions.CompareHashTable(first, second, default(CancellationToken));

                                        // A non-empty result holds the differing blocks by offset
                                        // key. It is kept in HashDiffList for FromDiffList, and
                                        // the Update bit is flipped.
                                        if (result.Count != 0)
                                        {
                                            diffList.HashDiffList.Add(info.Id, result);

                                            tempInfoLevel ^= FileInfoLevel.Update;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Entries with no differing bit are left out of the list entirely.
                    if (tempInfoLevel != 0)
                    {
                        // A file whose only difference is Attributes is dropped when both
                        // attribute sets match once the SparseFile bit is masked off. Example:
                        // source Archive|SparseFile against destination Archive masks to Archive
                        // on both sides, so nothing is recorded.
                        if (!(tempInfoLevel == FileInfoLevel.Attributes && info.IsFile && ((destinationItem.Attributes & ~FileAttributes.SparseFile) == (info.Attributes & ~FileAttributes.SparseFile))))
                        {
                            diffList.Add(info.Id, tempInfoLevel);

                            if (tempInfoLevel.HasFlag(FileInfoLevel.Length) && !info.IsDirectory)
                            {
                                // Recorded as destination minus source. Example: a 1200-byte
                                // source and a 1000-byte destination give -200.
                                long lengthDiff = destinationItem.Length - info.Length;

                                diffList.SetLengthDifference(info.Id, lengthDiff);
                            }
                        }
                    }
                }

                // Extras are gathered from the destination only when ExtraItems is in the level.
                if (infoLevel.HasFlag(FileInfoLevel.ExtraItems))
                {
                    diffList.Extras.AddRange(GetExtras(destination, infoLevel, abortHandle));
                }

                return diffList;
            }
        }

        /// <summary>
        /// Compares the contents of a structure with the specified directory.
        /// </summary>
        /// <param name="destination">Directory to compare against.</param>
        /// <param name="infoLevel">Level of comparison that should be done.</param>
        /// <param name="ct">Cancellation token.</param>
        public cyDiffList<int, FileInfoLevel> Compare(IcyDirectoryInfo destination, FileInfoLevel infoLevel, CancellationToken ct)
        {
            // Same algorithm as the abort-handle overload, except that cancellation throws instead
            // of returning a partial list, and extras come from GetExtrasEx together with the
            // token.
            lock (InternalDictionary)
            {
                cyDiffList<int, FileInfoLevel> diffList = new cyDiffList<int, FileInfoLevel>();

                if (!destination.Exists)
                {
                    foreach (IcyFileSystemInfo info in Entries)
                    {
                        diffList.Add(info.Id, FileInfoLevel.Create);
                    }

                    return diffList;
                }

                foreach (IcyFileSystemInfo info in Entries)
                {
                    if (ct.IsCancellationRequested)
                    {
                        // Throws OperationCanceledException and discards the partial list; the
                        // lock is released as the exception leaves the block.
                        ct.ThrowIfCancellationRequested();
                    }

                    if (!infoLevel.HasFlag(FileInfoLevel.FilesOnly) && info.IsFile)
                    {
                        continue;
                    }

                    if (!infoLevel.HasFlag(FileInfoLevel.DirectoriesOnly) && info.IsDirectory)
                    {
                        continue;
                    }

                    IcyFileSystemInfo destinationItem = null;

                    if (info.IsFile)
                    {
                        destinationItem = destination.GetChildFileInfo(info.RelativePath);
                    }
                    else
                    {
                        destinationItem = destination.GetChildDirectoryInfo(info.RelativePath);
                    }

                    FileInfoLevel tempInfoLevel = cyFile.Compare(info, destinationItem, infoLevel);

                    if (infoLevel.HasFlag(FileInfoLevel.Hash) || infoLevel.HasFlag(FileInfoLevel.HashTable))
                    {
                        if (destinationItem.IsFile && destinationItem.Exists)
                        {
                            using (Stream stream = (destinationItem as cyFileInfo).OpenRead())
                            {
                                if (infoLevel.HasFlag(FileInfoLevel.Hash))
                                {
                                    if (stream.GetMD5Hash() != (info as IcyFileInfo).Hash)
                                    {
                                        tempInfoLevel ^= FileInfoLevel.Hash;
                                    }
                                }

                                if (infoLevel.HasFlag(FileInfoLevel.HashTable) && !infoLevel.HasFlag(FileInfoLevel.SmartCheck) || infoLevel.HasFlag(FileInfoLevel.SmartCheck) && tempInfoLevel != 0)
                                {
                                    if (HashTable.ContainsKey(info.Id))
                                    {
                                        SortedList<long, byte[]> first = HashTable[info.Id];
                                        // The MD5, the table read and the block comparison get no
                                        // token, so a cancellation is noticed only when the loop
                                        // reaches the next entry.
                                        SortedList<long, byte[]> second = stream.GetHashTable(HashSize, HashType);

                                        // If offsets doesnt match...
                                        SortedList<long, byte[]> result = StreamExtensions.CompareHashTable(first, second, default(CancellationToken));

                                        if (result.Count != 0)
                                        {
                                            diffList.HashDiffList.Add(info.Id, result);

                                            tempInfoLevel ^= FileInfoLevel.Update;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (tempInfoLevel != 0)
                    {
                        if (!(tempInfoLevel == FileInfoLevel.Attributes && info.IsFile && ((destinationItem.Attributes & ~FileAttributes.SparseFile) == (info.Attributes & ~FileAttributes.SparseFile))))
                        {
                            diffList.Add(info.Id, tempInfoLevel);

                            if (tempInfoLevel.HasFlag(FileInfoLevel.Length) && !info.IsDirectory)
                            {
                                long lengthDiff = destinationItem.Length - info.Length;

                                diffList.SetLengthDifference(info.Id, lengthDiff);
                            }
                        }
                    }
                }

                if (infoLevel.HasFlag(FileInfoLevel.ExtraItems))
                {
                    // The token is passed on to the extras lookup as well.
                    diffList.Extras.AddRange(GetExtrasEx(destination, infoLevel, ct));
                }

                return diffList;
            }
        }

        #region Async

        /// <summary>
        /// Asynchronously gets metadata information about specified structures.
        /// </summary>
        public Task GetAsync()
        {
            // No cancellation, and the walk is recursive.
            return GetAsync(CancellationToken.None, true);
        }

        /// <summary>
        /// Asynchronously gets metadata information about specified structures.
        /// </summary>
        /// <param name="cToken">Async operationi cancellation token.</param>
        /// <param name="recursive">If true collect information of child structures recursively.</param>
        public Task GetAsync(CancellationToken cToken, bool recursive)
        {
            // Same as-cast rule as Get: a root that is not a cyDirectoryInfo arrives as null and
            // is rejected.
            return GetAsync(Root as cyDirectoryInfo, recursive, InfoLevel, cToken);
        }
        /// <summary>
        /// Gets metadata information about specified structures.
        /// </summary>
        /// <param name="cToken">Async operationi cancellation token.</param>
        /// <param name="recursive">If true collect information of child structures recursively.</param>
        public async Task GetAsync(cyDirectoryInfo root, bool recursive, FileInfoLevel infoLevel, CancellationToken cToken)
        {
            // Runs synchronously before the first await, so the structure is already empty when
            // the task is handed back. A null root is then reported through the returned task
            // rather than thrown at the call.
            Reset();

            // Unlike Get, this assigns the Root property instead of setting the source and
            // rootEntry fields directly.
            Root = root ?? throw new ArgumentNullException("root", "Structure root entry cannot be null.");
            InfoLevel = infoLevel;

            if (!IsSingleFile)
            {
                // The walk runs on a thread-pool thread. A token cancelled before start leaves the
                // task cancelled without running it, and ConfigureAwait(false) avoids resuming on
                // the caller's context.
                await Task.Run(() =>
                {
                    OnCollectStrucutreInfoEx(root, infoLevel, HashSize, HashType, recursive, cToken);
                }, cToken).ConfigureAwait(false);
            }
            else
            {
                // Single-file path: only the remembered file is hashed and added.
                await Task.Run(() =>
                {
                    OnCollectFileInfoEx(infoLevel, HashSize, HashType, recursive, cToken);
                }, cToken).ConfigureAwait(false);
            }
        }

        public Task<cyDiffList<int, FileInfoLevel>> CompareAsync(IcyDirectoryInfo destination, CancellationToken ct = default)
        {
            return CompareAsync(destination, InfoLevel, ct);
        }

        /// <summary>
        /// Asynchronously compares the metadata information of this structure with the specified destination path returns a difference list.
        /// </summary>
        /// <param name="destination">Instance of cyDirectoryInfo.</param>
        /// <param name="ct">Cancellation token.</param>
        public async Task<cyDiffList<int, FileInfoLevel>> CompareAsync(IcyDirectoryInfo destination, FileInfoLevel infoLevel, CancellationToken ct = default)
        {
            // Runs the token-based Compare on the thread pool. The token is not given to Task.Run,
            // so it is observed only inside Compare's loop.
            return await Task.Run(() =>
            {
                return Compare(destination, infoLevel, ct);

            }).ConfigureAwait(false);
        }

        #endregion

        #region Protected

        /// <summary>
        /// Depth-first walk over the enumeration context. Each entry that passes the filter gets a
        /// relative path and a fresh id; directories are added and then descended into, and files
        /// are hashed if the level asks for it and then added.
        /// </summary>
        protected virtual void OnCollectStrucutreInfo(IcyDirectoryInfo source, FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, bool recursive, IAbortHandle abortHandle)
        {
            using (IEnumerationContext context = source.GetEnumerationContext())
            {
                IcyFileSystemInfo entry = context.FindFirstInfo();

                while (entry != null)
                {
                    // Entries that fail the filter get neither an id nor a path.
                    if (PassFilter(entry))
                    {
                        if (abortHandle != null)
                        {
                            if (abortHandle.IsAborted)
                            {
                                // Abort returns from this level only. Outer levels of the
                                // recursion go on until their own next abort check, which also
                                // returns.
                                return;
                            }
                        }

                        // Every entry that passes the filter takes an id here, including current
                        // or parent directory entries and kinds the level does not collect, so the
                        // stored ids can have gaps.
                        SetRelativePath(Source, entry);
                        entry.Id = GetId();

                        // Directories are collected only when DirectoriesOnly is in the level and
                        // the walk is recursive; without recursion, no directory entries are added
                        // at all.
                        if ((infoLevel & FileInfoLevel.DirectoriesOnly) == FileInfoLevel.DirectoriesOnly && entry.IsDirectory && recursive)
                        {
                            IcyDirectoryInfo directory = entry as IcyDirectoryInfo;

                            if (directory != null)
                            {
                                if (!directory.IsCurrentOrParent)
                                {
                                    // The directory is added before any of its contents are
                                    // walked.
                                    Add(directory);
                                    OnCollectStrucutreInfo(directory, infoLevel, hashBlockSize, hashType, recursive, abortHandle);
                                }
                            }
                        }

                        // Files are collected only when FilesOnly is in the level. Hashing happens
                        // before Add, so Hash and the block table are in place when the file joins
                        // the structure.
                        if ((infoLevel & FileInfoLevel.FilesOnly) == FileInfoLevel.FilesOnly && entry.IsFile)
                        {
                            IcyFileInfo file = entry as IcyFileInfo;

                            if (file != null)
                            {
                                OnCollectHashInfoIfRequired(file, infoLevel, hashBlockSize, hashType, abortHandle);
                                Add(file);
                            }
                        }
                    }

                    entry = context.FindNextInfo();
                }
            }
        }
        /// <summary>
        /// Collects only the file remembered by FromFileInfo, with its relative path taken against
        /// the parent directory held in Source.
        /// </summary>
        protected virtual void OnCollectFileInfo(IcyDirectoryInfo sourceFile, FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, bool recursive, IAbortHandle abortHandle)
        {
            if (SingleFile != null)
            {
                IcyFileInfo file = SingleFile;
                file.Id = GetId();

                SetRelativePath(Source, file);
                OnCollectHashInfoIfRequired(file, infoLevel, hashBlockSize, hashType, abortHandle);
                Add(file);
            }
            else
            {
                // Reached when no single file is held, for example on a deserialized structure,
                // since that field is not serialized.
                throw new NullReferenceException("Single file not set for this structure.");
            }
        }

        protected virtual void OnCollectHashInfoIfRequired(IcyFileInfo file, FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, IAbortHandle abortHandle)
        {
            // Nothing is opened when neither Hash nor HashTable is requested; otherwise one read
            // stream serves both computations.
            if (infoLevel.HasFlag(FileInfoLevel.Hash) || infoLevel.HasFlag(FileInfoLevel.HashTable))
            {
                using (Stream stream = file.OpenRead())
                {
                    if (infoLevel.HasFlag(FileInfoLevel.Hash))
                    {
                        // Stored on the file object, where Compare later matches it against the
                        // destination's MD5.
                        file.Hash = stream.GetMD5Hash();
                    }

                    if (infoLevel.HasFlag(FileInfoLevel.HashTable))
                    {
                        // The block size comes from the HashSize property. HashTable.Add throws
                        // ArgumentException if the id already has a table; the Reset at the start
                        // of each Get clears the tables for the ids it reissues.
                        SortedList<long, byte[]> blocks = stream.GetHashTable(HashSize, hashType);
                        HashTable.Add(file.Id, blocks);
                    }
                }
            }
        }

        #endregion

        #region Protected Async

        /// <summary>
        /// Token-based counterpart of OnCollectStrucutreInfo. Here the filter, the id and the
        /// relative path are applied inside each branch, so only entries that are actually added
        /// consume ids.
        /// </summary>
        protected virtual void OnCollectStrucutreInfoEx(IcyDirectoryInfo source, FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, bool recursive, CancellationToken cToken)
        {
            using (IEnumerationContext context = source.GetEnumerationContext())
            {
                IcyFileSystemInfo entry = context.FindFirstInfo();

                while (entry != null)
                {
                    if (cToken.IsCancellationRequested)
                    {
                        // Throws OperationCanceledException, which ends every level of the
                        // recursion and leaves the structure partly filled.
                        cToken.ThrowIfCancellationRequested();
                    }

                    if ((infoLevel.HasFlag(FileInfoLevel.DirectoriesOnly) && entry.IsDirectory) && recursive && PassFilter(entry))
                    {
                        IcyDirectoryInfo directory = entry as IcyDirectoryInfo;

                        if (directory != null)
                        {
                            if (!directory.IsCurrentOrParent)
                            {
                                // The id and relative path are assigned only after the
                                // current/parent check, unlike in the synchronous walk.
                                directory.Id = GetId();
                                SetRelativePath(Source, directory);
                                Add(directory);

                                OnCollectStrucutreInfoEx(directory, infoLevel, hashBlockSize, hashType, recursive, cToken);
                            }
                        }
                    }

                    if (infoLevel.HasFlag(FileInfoLevel.FilesOnly) && entry.IsFile && PassFilter(entry))
                    {
                        IcyFileInfo file = entry as IcyFileInfo;

                        if (file != null)
                        {
                            file.Id = GetId();
                            SetRelativePath(Source, file);
                            // The token is passed into the MD5 and block-table computations for
                            // this file.
                            OnCollectHashInfoIfRequiredEx(file, infoLevel, hashBlockSize, hashType, cToken);
                            Add(file);
                        }
                    }

                    entry = context.FindNextInfo();
                }
            }
        }
        protected virtual void OnCollectFileInfoEx(FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, bool recursive, CancellationToken cToken)
        {
            // This path throws ArgumentException where the synchronous path throws
            // NullReferenceException.
            if (SingleFile == null)
            {
                throw new ArgumentException("Single file not set for this structure.");
            }

            IcyFileInfo file = SingleFile;
            file.Id = GetId();

            SetRelativePath(Source, file);
            OnCollectHashInfoIfRequiredEx(file, infoLevel, hashBlockSize, hashType, cToken);
            Add(file);
        }

        protected virtual void OnCollectHashInfoIfRequiredEx(IcyFileInfo file, FileInfoLevel infoLevel, int hashBlockSize, HashType hashType, CancellationToken cToken)
        {
            if (infoLevel.HasFlag(FileInfoLevel.Hash) || infoLevel.HasFlag(FileInfoLevel.HashTable))
            {
                using (Stream stream = file.OpenRead())
                {
                    if (infoLevel.HasFlag(FileInfoLevel.Hash))
                    {
                        using (MD5 md5 = MD5.Create())
                        {
                            // MD5 is computed through CalculateHash with a 64 KiB read size and
                            // the token, then stored as a hex string via ToHex(true).
                            byte[] hash = stream.CalculateHash(md5, 65536, cToken);
                            file.Hash = hash.ToHex(true);
                        }
                    }

                    if (infoLevel.HasFlag(FileInfoLevel.HashTable))
                    {
                        // Same as the synchronous path but with the token; the block size again
                        // comes from HashSize.
                        SortedList<long, byte[]> blocks = stream.GetHashTable(HashSize, hashType, cToken);
                        HashTable.Add(file.Id, blocks);
                    }
                }
            }
        }

        #endregion
    }
}
