using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using CoreLib.Threading;
using SharedLib;

namespace CyClone.Core
{
    /// <summary>
    /// Bookkeeping of a directory structure: its entries by id and by relative path, its counters, its root and the
    /// filters that entries must pass.
    /// </summary>
    [Serializable]
    public abstract class cyStructureBase : PropertyChangedBase
    {
        #region Fields

        private readonly Dictionary<int, IcyFileSystemInfo> internalDictionary = new Dictionary<int, IcyFileSystemInfo>();
        private readonly Dictionary<string, IcyFileSystemInfo> intenalNameDictionary =
            new Dictionary<string, IcyFileSystemInfo>(OsHelper.IsUnderWindows ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
        private int internalId;
        private FileInfoLevel infoLevel;
        private ReadOnlyCollection<IcyFileSystemInfo> extras;
        [NonSerialized]
        private Predicate<IcyFileSystemInfo> directoryFilter;
        [NonSerialized]
        private Predicate<IcyFileSystemInfo> fileFilter;

        /// <summary>
        /// Root directory of the structure.
        /// </summary>
        protected IcyDirectoryInfo rootEntry;

        /// <summary>
        /// Full path of the root directory.
        /// </summary>
        protected string source;

        #endregion

        protected cyStructureBase()
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the root directory of the structure.
        /// </summary>
        public IcyDirectoryInfo Root
        {
            get { return rootEntry; }
            set
            {
                rootEntry = value;
                source = value?.FullName;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the full path of the root directory.
        /// </summary>
        public string Source
        {
            get { return source; }
        }

        /// <summary>
        /// Gets or sets what the structure collects and compares.
        /// </summary>
        public FileInfoLevel InfoLevel
        {
            get { return infoLevel; }
            set { SetProperty(ref infoLevel, value); }
        }

        /// <summary>
        /// Gets the destination entries that the source of this structure does not have.
        /// </summary>
        public ReadOnlyCollection<IcyFileSystemInfo> Extras
        {
            get { return extras; }
            protected set { SetProperty(ref extras, value); }
        }

        /// <summary>
        /// Gets or sets the filter a directory must pass to belong to the structure; null lets every directory pass.
        /// </summary>
        public Predicate<IcyFileSystemInfo> DirectoryFilter
        {
            get { return directoryFilter; }
            set { directoryFilter = value; }
        }

        /// <summary>
        /// Gets or sets the filter a file must pass to belong to the structure; null lets every file pass.
        /// </summary>
        public Predicate<IcyFileSystemInfo> FileFilter
        {
            get { return fileFilter; }
            set { fileFilter = value; }
        }

        public int FilesCount { get; protected set; }

        public int DirectoriesCount { get; protected set; }

        public int TotalEntries
        {
            get { return FilesCount + DirectoriesCount; }
        }

        public IEnumerable<IcyFileSystemInfo> Entries
        {
            get { return InternalDictionary.Values; }
        }

        /// <summary>
        /// Gets the total size of the structure.
        /// </summary>
        public abstract long TotalSize { get; protected set; }

        /// <summary>
        /// Gets the size on disk of the structure.
        /// </summary>
        public abstract long LogicalLength { get; protected set; }

        /// <summary>
        /// Gets the entries by id.
        /// </summary>
        protected Dictionary<int, IcyFileSystemInfo> InternalDictionary
        {
            get { return internalDictionary; }
        }

        /// <summary>
        /// Gets the entries by relative path.
        /// </summary>
        protected Dictionary<string, IcyFileSystemInfo> IntenalNameDictionary
        {
            get { return intenalNameDictionary; }
        }

        /// <summary>
        /// Gets or sets the last id given to an entry.
        /// </summary>
        protected int InternalId
        {
            get { return internalId; }
            set { internalId = value; }
        }

        #endregion

        #region Methods

        public bool IsEntryPresent(int id)
        {
            lock (InternalDictionary)
            {
                return InternalDictionary.ContainsKey(id);
            }
        }

        public List<IcyFileInfo> GetFiles()
        {
            lock (InternalDictionary)
            {
                return InternalDictionary.Values.OfType<IcyFileInfo>().ToList();
            }
        }

        public List<IcyDirectoryInfo> GetDirectories()
        {
            lock (InternalDictionary)
            {
                return InternalDictionary.Values.OfType<IcyDirectoryInfo>().ToList();
            }
        }

        /// <summary>
        /// Creates the directories of the structure under the destination. When mirroring, first deletes the extra
        /// entries that the comparison found there.
        /// </summary>
        public void Create(string destination, bool mirror)
        {
            if (string.IsNullOrWhiteSpace(destination))
                throw new ArgumentNullException(nameof(destination));

            if (mirror && Extras != null)
            {
                foreach (IcyFileSystemInfo extra in Extras)
                {
                    extra.Delete();
                }
            }

            IcyDirectoryInfo root = new cyDirectoryInfo(destination, true);
            if (!root.Exists)
                root.Create();

            foreach (IcyDirectoryInfo directory in GetDirectories())
            {
                IcyDirectoryInfo child = root.GetChildDirectoryInfo(directory.RelativePath);
                if (!child.Exists)
                    child.Create();
            }
        }

        /// <summary>
        /// Serializes the structure.
        /// </summary>
        public Task<byte[]> ToByteArrayAsync()
        {
            return Task.Run(() =>
            {
                lock (InternalDictionary)
                {
                    using (var stream = new MemoryStream())
                    {
                        new BinaryFormatter().Serialize(stream, this);
                        return stream.ToArray();
                    }
                }
            });
        }

        /// <summary>
        /// Returns the next entry id.
        /// </summary>
        protected int GetId()
        {
            return Interlocked.Increment(ref internalId);
        }

        /// <summary>
        /// Returns whether the entry passes the directory or file filter.
        /// </summary>
        protected bool PassFilter(IcyFileSystemInfo entry)
        {
            Predicate<IcyFileSystemInfo> filter = entry.IsDirectory ? DirectoryFilter : FileFilter;
            return filter == null || filter(entry);
        }

        /// <summary>
        /// Sets the path of the entry relative to the root path.
        /// </summary>
        protected void SetRelativePath(string root, IcyFileSystemInfo entry)
        {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            if (!entry.FullName.StartsWith(root, OsHelper.IsUnderWindows ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                throw new ArgumentException("Entry is not under the root path.", nameof(entry));

            entry.RelativePath = entry.FullName.Substring(root.Length).TrimStart('\\', '/');
        }

        /// <summary>
        /// Returns the entries under the destination that this structure does not have.
        /// </summary>
        protected IEnumerable<IcyFileSystemInfo> GetExtras(IcyDirectoryInfo destination, FileInfoLevel infoLevel, IAbortHandle abortHandle)
        {
            var found = new List<IcyFileSystemInfo>();
            CollectExtras(destination.FullName, destination, infoLevel, found, () => abortHandle != null && abortHandle.IsAborted);
            return found;
        }

        /// <summary>
        /// Returns the entries under the destination that this structure does not have.
        /// </summary>
        protected IEnumerable<IcyFileSystemInfo> GetExtrasEx(IcyDirectoryInfo destination, FileInfoLevel infoLevel, CancellationToken ct)
        {
            var found = new List<IcyFileSystemInfo>();
            CollectExtras(destination.FullName, destination, infoLevel, found, () =>
            {
                ct.ThrowIfCancellationRequested();
                return false;
            });
            return found;
        }

        private void CollectExtras(string root, IcyDirectoryInfo directory, FileInfoLevel infoLevel, List<IcyFileSystemInfo> found, Func<bool> isAborted)
        {
            using (IEnumerationContext context = directory.GetEnumerationContext())
            {
                for (IcyFileSystemInfo entry = context.FindFirstInfo(); entry != null && !isAborted(); entry = context.FindNextInfo())
                {
                    if ((entry as IcyDirectoryInfo)?.IsCurrentOrParent == true || !PassFilter(entry))
                        continue;

                    SetRelativePath(root, entry);

                    if (IntenalNameDictionary.ContainsKey(entry.RelativePath))
                    {
                        // the structure has this directory: look for extras inside it
                        if (entry.IsDirectory)
                            CollectExtras(root, (IcyDirectoryInfo)entry, infoLevel, found, isAborted);
                    }
                    else if (infoLevel.HasFlag(entry.IsFile ? FileInfoLevel.FilesOnly : FileInfoLevel.DirectoriesOnly))
                    {
                        found.Add(entry);
                    }
                }
            }
        }

        #endregion
    }
}
