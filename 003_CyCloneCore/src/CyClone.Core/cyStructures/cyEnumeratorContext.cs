using CyClone.Core;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Win32API;
using Win32API.Headers.Winbase;
using Win32API.Headers.Winbase.Structures;

namespace CyClone.Core
{
    public abstract class FileSystemEnumerationContextBase : IEnumerationContext
    {
        public abstract bool IsOpen { get; }

        public abstract IcyFileSystemInfo FindFirstInfo();

        public abstract IcyFileSystemInfo FindNextInfo();

        protected abstract void OnDispose(bool disposing);

        public abstract void Close();
        #region Constructors

        protected FileSystemEnumerationContextBase(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException(nameof(fileName));

            if (!Path.IsPathRooted(fileName))
                fileName = Path.Combine(Environment.CurrentDirectory, fileName);

            this.FileName = fileName;
            this.DirectoryName = Path.GetDirectoryName(fileName);
        }

        #endregion
        #region Fields



        #endregion

        #region Properties


        public string FileName { get; protected set; }

        public string DirectoryName { get; protected set; }



        #endregion

        #region Methods

        public async Task<IcyFileSystemInfo> FindFirstInfoAsync()
        {
            return await Task.Run(() => FindFirstInfo()).ConfigureAwait(false);
        }

        public async Task<IcyFileSystemInfo> FindNextInfoAsync()
        {
            return await Task.Run(() => FindNextInfo()).ConfigureAwait(false);
        }

        public IcyFileSystemInfo FindNextEntry()
        {
            if (this.IsOpen)
                return this.FindNextInfo();
            else
                return this.FindFirstInfo();

        }

        public async Task<IcyFileSystemInfo> FindNextEntryAsync()
        {
            return await Task.Run(() => FindNextEntry()).ConfigureAwait(false);
        }

        public async Task CloseAsync()
        {
            await Task.Run(() => Close()).ConfigureAwait(false);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            this.OnDispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion



    }


    public class Win32FileSystemEnumerationContext : FileSystemEnumerationContextBase
    {
        public Win32FileSystemEnumerationContext(string fileName)
            : base(fileName)
        {
            this.SearchPathName = cyPath.GetUNCExtendedPath(fileName);
        }

        public virtual bool FindFirst(out WIN32_FIND_DATA findData)
        {
            if (this.IsOpen) throw new InvalidOperationException("Enumeration has already been started");

            this.SearchHandle = Win32API.Modules.Kernel32.FindFirstFile(this.SearchPathName, out findData);

            if (this.SearchHandle == new IntPtr(-1))
            {
                throw new Win32Exception();
            }
            return this.SearchHandle != new IntPtr(-2);
        }

        public virtual bool FindNext(out WIN32_FIND_DATA findData)
        {
            var success = Win32API.Modules.Kernel32.FindNextFile(this.SearchHandle, out findData);
            var err = Marshal.GetLastWin32Error();
            if (!success && err != 0 && err != 18)
            {
                throw new Win32Exception(err);
            }
            return success;
        }
        protected virtual IcyFileSystemInfo CreateFileSystemInfo([In] WIN32_FIND_DATA data)
        {
            var name = Path.Combine(this.DirectoryName, data.cFileName);


            return this.CreateFileSystemInfo(name, data);
        }

        protected virtual IcyFileSystemInfo CreateFileSystemInfo(string fullFileName, [In] WIN32_FIND_DATA data)
        {
            if ((data.dwFileAttributes & (uint)FileAttributes.Directory) == (uint)FileAttributes.Directory)
            {
                return new cyDirectoryInfo(data.ToAttributeData(), fullFileName);
            }
            else
            {
                return new cyFileInfo(data.ToAttributeData(), fullFileName);
            }
        }



        public IntPtr SearchHandle { get; protected set; }

        public string SearchPathName { get; protected set; }

        public override void Close()
        {
            if (this.IsOpen)
            {
                if (!Win32API.Modules.Kernel32.FindClose(this.SearchHandle))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                }
                this.SearchHandle = IntPtr.Zero;

            }
        }

        public override bool IsOpen
        {
            get
            {
                return this.SearchHandle != IntPtr.Zero && this.SearchHandle != new IntPtr(-1);
            }
        }

        public override IcyFileSystemInfo FindFirstInfo()
        {
            WIN32_FIND_DATA data;
            if (this.FindFirst(out data))
            {

                return this.CreateFileSystemInfo(data);
            }
            return null;
        }

        public override IcyFileSystemInfo FindNextInfo()
        {
            WIN32_FIND_DATA data;
            if (this.FindNext(out data))
            {

                return this.CreateFileSystemInfo(data);
            }
            return null;
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
        }
    }



    public class RemoteEnumerationContext : Win32FileSystemEnumerationContext
    {
        public RemoteEnumerationContext(string fileName, IMessageDispatcher dispatcher) : base(fileName)
        {
            this.Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));

        }

        public IMessageDispatcher Dispatcher { get; protected set; }

        private ISyncOperation operation;

        protected ISyncOperation Operation
        {
            get
            {
                if (this.operation is null)
                {
                    this.operation = this.Dispatcher.CreateSyncOperation(CommandType.FilesystemOperation, FileOperations.ContextEnumeration, this.FileName);
                    this.operation.StartEx();
                }
                return this.operation;
            }
            set
            {
                this.operation = value;
            }
        }

        public override void Close()
        {
            if (this.IsOpen)
            {
                this.Operation.SendUpdate(ContextEnumerationTypes.ContextClose);
                this.Operation.WaitUpdateEx();
                if (((object[])this.Operation.Data).Length == 1)
                {
                    this.SearchHandle = IntPtr.Zero;
                    this.Operation.Release();
                    this.Operation = null;
                }
            }
        }

        public override bool FindFirst(out WIN32_FIND_DATA findData)
        {
            findData = default;
            this.Operation.SendUpdate(ContextEnumerationTypes.FindFirst);
            this.Operation.WaitUpdateEx();
            if (((object[])this.Operation.Data)[1] != null)
            {
                findData = (WIN32_FIND_DATA)((object[])this.Operation.Data)[1];
                this.SearchHandle = new IntPtr(1);
                return true;
            }
            return false;
        }

        public override bool FindNext(out WIN32_FIND_DATA findData)
        {
            findData = default;
            this.Operation.SendUpdate(ContextEnumerationTypes.FindNext);
            this.Operation.WaitUpdateEx();
            if (((object[])this.Operation.Data)[1] != null)
            {
                findData = (WIN32_FIND_DATA)((object[])this.Operation.Data)[1];
                return true;
            }
            return false;
        }

        protected override IcyFileSystemInfo CreateFileSystemInfo(string fileName, WIN32_FIND_DATA data)
        {
            if ((data.dwFileAttributes & (uint)FileAttributes.Directory) == (uint)FileAttributes.Directory)
            {
                return new cyRemoteDirectoryInfo(data.ToAttributeData(), fileName, this.Dispatcher);
            }
            else
            {
                return new cyRemoteFileInfo(data.ToAttributeData(), fileName, this.Dispatcher);
            }
        }

    }
}
