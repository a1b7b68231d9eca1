using System;
using System.ComponentModel;
using System.IO;
using SharedLib.Dispatcher;
using Win32API.Headers.Winbase.Structures;

namespace CyClone.Core
{
    /// <summary>
    /// A directory on a remote host accessed through a message dispatcher.
    /// </summary>
    [Serializable]
    public class cyRemoteDirectoryInfo : cyDirectoryInfo, IcyRemoteFileSystemInfo
    {
        [NonSerialized]
        private IMessageDispatcher dispatcher;

        public cyRemoteDirectoryInfo(string path, IMessageDispatcher dispatcher, bool getInfo = true)
        {
            FullName = path;
            Name = Path.GetFileName(path);
            Dispatcher = dispatcher;
            if (getInfo)
                GetFileInfo();
        }

        public cyRemoteDirectoryInfo(WIN32_FILE_ATTRIBUTE_DATA data, string path, IMessageDispatcher dispatcher)
            : base(data, path)
        {
            Dispatcher = dispatcher;
        }

        public IMessageDispatcher Dispatcher
        {
            get { return dispatcher; }
            private set { dispatcher = value; }
        }

        public override bool GetFileInfo()
        {
            try
            {
                WIN32_FILE_ATTRIBUTE_DATA data = cyFile.GetRemoteFileAttributes(UNCFileName, Dispatcher);
                FromData(ref data);
                return true;
            }
            catch (Win32Exception)
            {
                return false;
            }
        }

        public override void SetAtributes()
        {
            cyFile.SetFileAttributes(UNCFileName, Attributes, Dispatcher);
        }

        public override void SetFileTimes()
        {
            cyFile.SetFileTime(UNCFileName, CreationTime, LastAccessTime, LastWriteTime, Dispatcher);
        }

        public override void Create()
        {
            cyDirectory.Create(UNCFileName, Dispatcher);
            GetFileInfo();
        }

        public override void Delete()
        {
            cyDirectory.RemoveDirectory(UNCFileName, true, Dispatcher);
        }

        public override IcyFileInfo GetChildFileInfo(string relativePath)
        {
            return new cyRemoteFileInfo(Path.Combine(FullName, relativePath), Dispatcher, true);
        }

        public override IcyDirectoryInfo GetChildDirectoryInfo(string relativePath)
        {
            return new cyRemoteDirectoryInfo(Path.Combine(FullName, relativePath), Dispatcher, true);
        }

        public override IEnumerationContext GetEnumerationContext()
        {
            return new RemoteEnumerationContext(Path.Combine(FullName, "*"), Dispatcher);
        }

        public override string ToString()
        {
            return string.Format("{0} at {1}", FullName, Dispatcher.Hostname);
        }
    }
}
