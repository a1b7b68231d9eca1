using System;
using System.IO;
using Win32API.Headers.Winbase.Structures;

namespace CyClone.Core
{
    /// <summary>
    /// A directory on the local filesystem.
    /// </summary>
    [Serializable]
    public class cyDirectoryInfo : cyFileSystemInfo, IcyDirectoryInfo
    {
        protected cyDirectoryInfo()
        {
        }

        /// <summary>
        /// Creates new instance of cyDirectoryInfo and optionally gets the directory attributes
        /// </summary>
        public cyDirectoryInfo(string path, bool getInfo = true) : base(path, getInfo)
        {
        }

        /// <summary>
        /// Creates new cyDirectoryInfo instance from the WIN32_FILE_ATTRIBUTE_DATA structure returned from the OS API
        /// </summary>
        public cyDirectoryInfo(WIN32_FILE_ATTRIBUTE_DATA data, string path) : base(data, path)
        {
        }

        /// <summary>
        /// Shows if the directory actually exists
        /// </summary>
        public override bool Exists
        {
            get { return _dataInitialised == 0 && (_data.fileAttributes & (uint)FileAttributes.Directory) != 0; }
        }

        public bool IsCurrentOrParent
        {
            get { return Name == "." || Name == ".."; }
        }

        /// <summary>
        /// Creates the directory and its missing parents, then reads its attributes.
        /// </summary>
        public virtual void Create()
        {
            cyDirectory.Create(UNCFileName);
            GetFileInfo();
        }

        /// <summary>
        /// Removes the directory with everything in it.
        /// </summary>
        public override void Delete()
        {
            cyDirectory.RemoveDirectory(UNCFileName, true, 0, null);
        }

        public virtual IcyFileInfo GetChildFileInfo(string relativePath)
        {
            return new cyFileInfo(Path.Combine(FullName, relativePath), true);
        }

        public virtual IcyDirectoryInfo GetChildDirectoryInfo(string relativePath)
        {
            return new cyDirectoryInfo(Path.Combine(FullName, relativePath), true);
        }

        public virtual IEnumerationContext GetEnumerationContext()
        {
            return new Win32FileSystemEnumerationContext(Path.Combine(FullName, "*"));
        }
    }
}
