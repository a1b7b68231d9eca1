/*
 * Bundles an open FileStream with its handle, the path it was opened for, the raw access mask, the
 * open options and a message dispatcher, and closes the stream at most once through Close.
 */
using SharedLib.Dispatcher;
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CyClone.Core
{
    public class cyHandleInfo : IcyHandleInfo
    {
        private IMessageDispatcher dispatcher;
        private SafeFileHandle handle;
        private string fullName;
        private System.IO.FileStream fileStream;
        private int systemPointer;
        private bool isClosed;
        private uint openAccess;
        /// <summary>
        /// The handle, its numeric value and IsAsync are all derived from the stream and options
        /// passed in.
        /// </summary>
        internal cyHandleInfo(string fullName, System.IO.FileStream stream, uint openAccess, FileOptions options, IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();
            if (string.IsNullOrWhiteSpace(fullName))
                throw new ArgumentNullException("fullName");
            if (stream == null)
                throw new ArgumentNullException("stream");
            this.SafeHandle = stream.SafeFileHandle;
            // Stores the handle's numeric value as an int, read through DangerousGetHandle, which
            // does not change the SafeFileHandle's reference count.
            this.SystemPointer = stream.SafeFileHandle.DangerousGetHandle().ToInt32();
            this.FileStream = stream;
            this.FullName = fullName;
            this.Dispatcher = dispatcher;
            this.OpenAcess = openAccess;
            this.Options = options;
            // Mirrors the Asynchronous flag: options of SequentialScan | Asynchronous give true.
            this.IsAsync = options.HasFlag(FileOptions.Asynchronous);

        }

        public bool IsClosed { get { return this.isClosed; } protected set { this.isClosed = value; } }
        /// <summary>
        /// Gets or sets the dispatcher associated with this context.
        /// </summary>
        public IMessageDispatcher Dispatcher { get { return this.dispatcher; } protected set { this.dispatcher = value; } }
        public SafeFileHandle SafeHandle { get { return this.handle; } protected set { this.handle = value; } }
        public string FullName { get { return this.fullName; } protected set { this.fullName = value; } }
        public FileStream FileStream { get { return this.fileStream; } protected set { this.fileStream = value; } }
        public int SystemPointer { get { return this.systemPointer; } protected set { this.systemPointer = value; } }
        public uint OpenAcess { get { return this.openAccess; } protected set { this.openAccess = value; } }
        public FileOptions Options { get; protected set; }
        public bool IsAsync { get; protected set; }
        /// <summary>
        /// IsClosed is set in finally, so even when FileStream.Close throws, the exception still
        /// propagates and later Close calls do not try again.
        /// </summary>
        public void Close()
        {
            try
            {
                if (!IsClosed)
                    FileStream.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                IsClosed = true;
            }
        }




    }
}
