/*
 * Holds a cached snapshot of a filesystem entry's path, name, timestamps, attributes and length,
 * taken from a WIN32_FILE_ATTRIBUTE_DATA record. The record either comes from GetFileInfo, which
 * queries the entry through the UNC form of FullName, or is handed to the data constructor;
 * FromData turns it into the properties. Changes to the cached times and attributes stay in memory
 * until SetAtributes, SetFileTimes or SetFileInfo write them back. Derived classes supply Exists
 * and Delete and may override the query and write-back methods.
 */
using CyClone.Files;
using CyClone.Security.AccessControl;
using CyClone.Security.Principal;
using SharedLib;
using SharedLib.Dispatcher;
using SharedLib.Dispatcher.Core;
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Threading.Tasks;
using CyClone.Security;
using CyClone.Constants;
using CyClone.Security.AccessControl.Core;

namespace CyClone.Core
{
    [Serializable]
    public abstract class cyFileSystemInfo : ItemObject, IcyFileSystemInfo
    {
        private FileAttributes mintAttributes;
        private DateTime mintLastWriteTime;
        private DateTime mintLastAccessTime;
        private DateTime mintCreationTime;



        /// <summary>
        /// Set to -1 after construction and to 0 once FromData has loaded a record; like the raw
        /// record below, it is excluded from serialization.
        /// </summary>
        [NonSerialized]
        protected int _dataInitialised;

        protected long mintLength;
        protected string name;
        protected string fullName;
        protected string relativePath;
        [NonSerialized]
        protected Win32API.Headers.Winbase.Structures.WIN32_FILE_ATTRIBUTE_DATA _data;

        protected cyFileSystemInfo()
        {
            _dataInitialised = -1;

        }

        /// <summary>
        /// With getInfo true the filesystem is queried at once; its boolean result is not checked,
        /// so a failed query leaves times, attributes and length at their defaults.
        /// </summary>
        protected cyFileSystemInfo(string fileName, bool getInfo = true)
            : this()
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException("fileName");
            FullName = fileName;
            Name = Path.GetFileName(fileName);
            if (getInfo)
                GetFileInfo();
        }

        /// <summary>
        /// Chains with getInfo false so the filesystem is not queried, then loads the supplied
        /// record.
        /// </summary>
        protected cyFileSystemInfo(Win32API.Headers.Winbase.Structures.WIN32_FILE_ATTRIBUTE_DATA data, string fileName)
            : this(fileName, false)
        {
            FromData(ref data);
        }

        public Win32API.Headers.Winbase.Structures.WIN32_FILE_ATTRIBUTE_DATA Data
        {
            get
            {
                return this._data;
            }
        }
        /// <summary>
        /// These setters change only the cached values; nothing reaches the disk until SetFileTimes
        /// or SetFileInfo runs.
        /// </summary>
        public virtual DateTime CreationTime
        {
            get {
                return mintCreationTime;
            }
            set {
                mintCreationTime = value;          
            }
        }

        public virtual DateTime LastWriteTime
        {
            get {
                return mintLastWriteTime;
            }
            set {
                mintLastWriteTime = value;
            }
        }

        public virtual DateTime LastAccessTime
        {
            get {
                return mintLastAccessTime;
            }
            set {
                mintLastAccessTime = value;

               
            }
        }

        public virtual FileAttributes Attributes
        {
            get
            {
                return mintAttributes;
            }
            set {
                mintAttributes = value;
                
            }
        }

        /// <summary>
        /// FromData assigns Length only for non-directories, so a directory keeps whatever Length
        /// it already had.
        /// </summary>
        public virtual long Length
        {
            get
            {
                return mintLength;
            }
            set {
                mintLength = value;
            }
        }

        public bool IsFile
        {
            // IsFile and IsDirectory both read the Directory bit of the cached Attributes, so they
            // reflect the last loaded or assigned value, not the disk.
            get { return (Attributes & FileAttributes.Directory) != FileAttributes.Directory; }
        }

        public bool IsDirectory
        {
            get { return (Attributes & FileAttributes.Directory) == FileAttributes.Directory; }
        }

        public bool IsReadOnly
        {
            get { return (Attributes & FileAttributes.ReadOnly) != 0; }
        }

        public bool IsHidden
        {
            get { return (Attributes & FileAttributes.Hidden) == FileAttributes.Hidden; }
        }

        public bool IsSystem
        {
            get { return (Attributes & FileAttributes.System) == FileAttributes.System; }
        }

        public string Extension
        {
            // Empty for directories and blank names; otherwise it is Path.GetExtension of Name,
            // for example ".gz" for "data.tar.gz".
            get { return !this.IsFile || string.IsNullOrWhiteSpace(Name) ? string.Empty : Path.GetExtension(Name); }
        }

        public string RelativePath
        {
            // Never returns null: an unset path reads as empty.
            get { return this.relativePath ?? string.Empty; }
            set { this.relativePath = value; }
        }

        public string RelativeDirectory
        {
            get { return string.IsNullOrWhiteSpace(RelativePath) ? string.Empty : cyPath.GetDirectoryName(RelativePath); }
        }


        public string ParentDirectory
        {

            get 
            {
                // Returns the second-to-last backslash-separated segment of RelativePath:
                // "a\b\c.txt" gives "b", while "c.txt" or an empty path has fewer than two
                // segments and gives ".".
                return this.RelativePath == null ? null : this.RelativePath.Split('\\').Length < 2 ? "." : this.RelativePath.Split('\\')[this.RelativePath.Split('\\').Length - 2];
            }
        }

        public FileInfoLevel Flags
        {
            get;
            set;
        }

        [NonSerialized]
        private bool isVirtual;
        /// <summary>
        /// Indicates whether the file is a virtual file. 
        /// </summary>
        public bool IsVirtual { get {return this.isVirtual; } set { this.isVirtual =value; } }

        public abstract void Delete();

        public virtual string Name
        {
            get {
                return this.name;
            }
            protected set {
                this.name = value;
            }
        }

        public virtual string FullName
        {
            get {
                return this.fullName;
            }
            protected set {
                this.fullName = value;
            }
        }

        public string UNCFileName
        {
            get
            {
                // GetFileInfo, MoveTo, SetAtributes and SetFileTimes all reach the entry through
                // this path; off Windows it is FullName unchanged.
                return OsHelper.IsUnderWindows ? cyPath.GetUNCExtendedPath(this.FullName) : this.FullName;
            }
        }

        public void SetFileInfo()
        {
            // Attributes are written before times.
            this.SetAtributes();
            this.SetFileTimes();
        }

        public async Task DeleteAsync()
        {
            // Runs the synchronous Delete on the thread pool; ConfigureAwait(false) means the
            // continuation does not resume on the caller's context.
            await Task.Run(() => { this.Delete(); }).ConfigureAwait(false);
        }

        #region IFileSystemInfo Members

        public abstract bool Exists
        {
            get;
        }

        public virtual bool GetFileInfo()
        {
            Win32API.Headers.Winbase.Structures.WIN32_FILE_ATTRIBUTE_DATA info;
            // On failure the cached values are left as they were and false is returned.
            bool result = cyFile.TryGetAttributeData(this.UNCFileName, out info, false);
            if (result)
            {
                this.FromData(ref info);
                return true;
            }
            return false;
        }

        public virtual void FromData(ref Win32API.Headers.Winbase.Structures.WIN32_FILE_ATTRIBUTE_DATA FILE_INFO)
        {

            // Stores the raw record, then converts each high/low FILETIME pair and the attribute
            // word; Length is taken only when the Directory bit is clear.
            _dataInitialised = 0;
            _data = FILE_INFO;
            CreationTime = cyFile.FileTimeToDateTime(FILE_INFO.ftCreationTimeHigh, FILE_INFO.ftCreationTimeLow);
            LastWriteTime = cyFile.FileTimeToDateTime(FILE_INFO.ftLastWriteTimeHigh, FILE_INFO.ftLastWriteTimeLow);
            LastAccessTime = cyFile.FileTimeToDateTime(FILE_INFO.ftLastAccessTimeHigh, FILE_INFO.ftLastAccessTimeLow);
            Attributes = (System.IO.FileAttributes)(int)FILE_INFO.fileAttributes;
            if ((Attributes & FileAttributes.Directory) != FileAttributes.Directory)
                Length = cyFile.GetFileSize(ref FILE_INFO.fileSizeHigh, ref FILE_INFO.fileSizeLow);


        }

        /// <summary>
        /// Moves the entry to the specified destination.
        /// </summary>
        /// <param name="destinationFileName"></param>
        public virtual void MoveTo(string destinationFileName)
        {
            if (string.IsNullOrWhiteSpace(destinationFileName))
                throw new ArgumentNullException("destinationFileName");
            // The destination is passed on as given, and FullName and the other cached values are
            // not changed by the move.
            cyFile.MoveFile(this.UNCFileName, destinationFileName);
        }

        public virtual bool IsEqual(IcyFileSystemInfo info)
        {
            // Compares attributes, the three timestamps and length only; Name, FullName and
            // RelativePath are not compared, so entries at different paths with matching metadata
            // count as equal.
            if ((Attributes != info.Attributes) ||
                (CreationTime != info.CreationTime) ||
                (LastAccessTime != info.LastAccessTime)
                || (LastWriteTime != info.LastWriteTime) ||
                (Length != info.Length))
                return false;
            return true;
        }

        public virtual void SetAtributes()
        {
            // Writes the cached Attributes, including any change made through the setter.
            cyFile.SetFileAttributes(this.UNCFileName, Attributes);
        }

        public virtual void SetFileTimes()
        {
            cyFile.SetFileTime(UNCFileName, CreationTime, LastAccessTime, LastWriteTime);

        }

        #endregion
        public override string ToString()
        {
            return this.FullName;
        }
    }
}
