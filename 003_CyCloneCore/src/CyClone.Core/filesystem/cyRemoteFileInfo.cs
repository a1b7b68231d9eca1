using CyClone.Constants;
using CyClone.Files;
using CyClone.Security;
using CyClone.Security.Principal;
using SharedLib;
using SharedLib.Dispatcher;
using SharedLib.Dispatcher.Core;
using CyClone.Streams;
using Microsoft.Win32.SafeHandles;
using System;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;
using Transform;
using Win32API.Constants.DriveType;
using Win32API.Headers.Winbase.Structures;

namespace CyClone.Core
{
    /// <summary>
    /// Represents a remote file on the filesystem accessed through a message dispatcher.
    /// </summary>
    [Serializable]
    public class cyRemoteFileInfo : cyFileInfo, IcyRemoteFileInfo
    {
        /// <summary>
        /// Not serialized, so a deserialized instance has a null Dispatcher, and the private setter
        /// leaves no way to set it again from outside.
        /// </summary>
        [NonSerialized]
        private IMessageDispatcher dispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="cyRemoteFileInfo" /> class.
        /// </summary>
        /// <param name="fileName">The path to this file.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        /// <param name="getInfo">if set to <c>true</c> [get information].</param>
        public cyRemoteFileInfo(string fileName, IMessageDispatcher dispatcher, bool getInfo = true)
        {
            FullName = fileName;
            Name = Path.GetFileName(fileName);
            // The dispatcher is set before GetFileInfo, which queries the remote side through it.
            Dispatcher = dispatcher;
            if (getInfo)
                GetFileInfo();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="cyRemoteFileInfo" /> class.
        /// </summary>
        /// <param name="data">The information about this file.</param>
        /// <param name="fileName">The path to this file.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public cyRemoteFileInfo(WIN32_FILE_ATTRIBUTE_DATA data, string fileName, IMessageDispatcher dispatcher)
            : base(data, fileName)
        {
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Gets or sets the dispatcher.
        /// </summary>
        /// <value>
        /// The dispatcher.
        /// </value>
        public IMessageDispatcher Dispatcher
        {
            get
            {
                return dispatcher;
            }
            private set
            {
                dispatcher = value;
            }
        }

        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        /// <value>
        /// The dispatcher.
        /// </value>
        IMessageDispatcher IcyRemoteFileSystemInfo.Dispatcher => dispatcher;

        /// <summary>
        /// Gets the file information.
        /// </summary>
        /// <returns></returns>
        public override bool GetFileInfo()
        {
            try
            {
                // Only a Win32Exception is turned into false; any other exception from the remote
                // call propagates. On false the cached data stays unchanged.
                WIN32_FILE_ATTRIBUTE_DATA FILE_INFO = cyFile.GetRemoteFileAttributes(this.UNCFileName, this.Dispatcher);
                this.FromData(ref FILE_INFO);
                return true;
            }
            catch(Win32Exception)
            {
                return false;
            }
        }

        public override void SetAtributes()
        {
            cyFile.SetFileAttributes(this.UNCFileName, Attributes, this.Dispatcher);
        }

        public override void SetFileTimes()
        {
            cyFile.SetFileTime(UNCFileName, this.CreationTime, this.LastAccessTime, this.LastWriteTime, this.Dispatcher);
        }

        public override Stream Open(FileMode Mode, FileAccess Access, FileShare Share, int BufferSize, FileOptions Options)
        {
            return new cyRemoteFileStream(this.UNCFileName, Mode, Access, Share, BufferSize, Options, this.Dispatcher);
        }

        public override Stream Create(int bufferSize)
        {
            // Requests FileMode.CreateNew with exclusive read-write access and no file options.
            return new cyRemoteFileStream(UNCFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, bufferSize, FileOptions.None, this.Dispatcher);
        }

        public override string ToString()
        {
            // Needs a non-null Dispatcher.
            return string.Format("{0} at {1}", FullName, this.Dispatcher.Hostname);
        }

        public override void MoveTo(string destinationFileName)
        {
            // Unlike the base version, the destination is converted with cyPath.ToUNCPath before
            // it is sent through the dispatcher.
            cyFile.MoveFile(this.UNCFileName, cyPath.ToUNCPath(destinationFileName), this.Dispatcher);
        }


        protected override void OnDelete()
        {
            cyFile.Delete(this.UNCFileName, this.Dispatcher);
        }
    }
}
