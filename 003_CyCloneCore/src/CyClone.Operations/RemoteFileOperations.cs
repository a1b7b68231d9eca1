using SharedLib.Commands;
using SharedLib.Dispatcher;
using CyClone.Core;
using CyClone.Streams;
using NetLib;
using TransformLib;
using Win32API.Headers.Winbase.Structures;
using System;
using System.Collections.Generic;

namespace CyClone.Operations
{
    public class DeleteDirectoryOperation : IOperationBase
    {
        public DeleteDirectoryOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }

        public override void Execute()
        {
            try
            {
                if (HasParamsCount(3))
                {
                    string path = Command.ParamsArray[1] as string;
                    path = Environment.ExpandEnvironmentVariables(path);

                    bool recursive = (bool)Command.ParamsArray[2];

                    if (!string.IsNullOrEmpty(path))
                    {
                        RaiseStarted();

                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.Write, Dispatcher, System.IO.FileMode.Open);

                        cyDirectory.RemoveDirectory(path, recursive, 3, null);

                        RaiseCompleted();
                    }
                    else
                    {
                        RaiseInvalidParams("Path");
                    }
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
    }

    public class DirectoryExistOperation : IOperationBase
    {
        public DirectoryExistOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }

        public override void Execute()
        {
            try
            {
                if (HasParamsCount(1))
                {
                    RaiseStarted();

                    string path = GetParameterAt<string>(1);
                    path = Environment.ExpandEnvironmentVariables(path);
                    HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.Read, Dispatcher, System.IO.FileMode.Open);

                    var result = System.IO.Directory.Exists(path);

                    RaiseCompleted(result);
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
    }

    public class CreateEnumerationContext : IOperationBase
    {
        #region Fields
        private Win32FileSystemEnumerationContext context;
        #endregion

        #region Constructor
        public CreateEnumerationContext(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Properties
        private Win32FileSystemEnumerationContext Context
        {
            get => this.context;
            set => this.context = value;
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (HasOpParametersCount(1))
                {
                    string path = GetParameterAt<string>(1);
                    path = Environment.ExpandEnvironmentVariables(path);
                    HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.Read, Dispatcher, System.IO.FileMode.Open);

                    // create an enumeration context.
                    Context = new Win32FileSystemEnumerationContext(path);

                    RaiseStarted();
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }

        public override void Update(params object[] parameters)
        {
            try
            {
                var type = GetParameterAt<ContextEnumerationTypes>(0, parameters);

                if (type == ContextEnumerationTypes.Release)
                {
                    Context.Close();
                    RaiseOperationUpdate(ContextEnumerationTypes.Release);
                }
                else if (type == ContextEnumerationTypes.First)
                {
                    if (Context.FindFirst(out WIN32_FIND_DATA data))
                    {
                        RaiseOperationUpdate(ContextEnumerationTypes.First, data);
                    }
                    else
                    {
                        RaiseOperationUpdate(ContextEnumerationTypes.First, null);
                    }
                }
                else if (type == ContextEnumerationTypes.Next)
                {
                    if (Context.FindNext(out WIN32_FIND_DATA data))
                    {
                        RaiseOperationUpdate(ContextEnumerationTypes.Next, data);
                    }
                    else
                    {
                        RaiseOperationUpdate(ContextEnumerationTypes.Next, null);
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }

        public override void Abort()
        {
            Release();
        }

        public override void Release()
        {
            try
            {
                if (Context != null)
                {
                    Context.Close();
                    Context.Dispose();
                    Context = null;
                }

                base.Release();
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class CreateJunctionOperation : IOperationBase
    {
        #region Constructor
        public CreateJunctionOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                string junctionPoint = GetParameterAt<string>(1);
                string targetDir = GetParameterAt<string>(2);
                bool isDirectory = GetParameterAt<bool>(3);

                if (string.IsNullOrWhiteSpace(junctionPoint))
                {
                    throw new ArgumentNullException(nameof(junctionPoint));
                }

                if (string.IsNullOrWhiteSpace(targetDir))
                {
                    throw new ArgumentNullException(nameof(targetDir));
                }

                junctionPoint = Environment.ExpandEnvironmentVariables(junctionPoint);
                targetDir = Environment.ExpandEnvironmentVariables(targetDir);

                HandleManager.SharesList.VerifyAccess(junctionPoint, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);
                HandleManager.SharesList.VerifyAccess(targetDir, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                RaiseStarted();

                JunctionPoint.Create(junctionPoint, targetDir, isDirectory);

                RaiseCompleted();
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class DeleteJunctionOperation : IOperationBase
    {
        #region Constructor
        public DeleteJunctionOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                string junctionPoint = GetParameterAt<string>(1);

                if (string.IsNullOrWhiteSpace(junctionPoint))
                {
                    throw new ArgumentNullException(nameof(junctionPoint));
                }

                junctionPoint = Environment.ExpandEnvironmentVariables(junctionPoint);

                HandleManager.SharesList.VerifyAccess(junctionPoint, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                RaiseStarted();

                JunctionPoint.Delete(junctionPoint);

                RaiseCompleted();
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class JunctionPointExistOperation : IOperationBase
    {
        #region Constructor
        public JunctionPointExistOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                var path = GetParameterAt<string>(1);

                if (string.IsNullOrWhiteSpace(path))
                {
                    throw new ArgumentNullException(nameof(path));
                }

                path = Environment.ExpandEnvironmentVariables(path);
                HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                RaiseStarted();

                var result = JunctionPoint.Exists(path);

                RaiseCompleted(result);
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class GetDriveInfosOperation : IOperationBase
    {
        #region Constructor
        public GetDriveInfosOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                RaiseStarted();

                List<IcyDriveInfo> drives = cyDrive.GetDrives<cyRemoteDriveInfo>();

                RaiseCompleted(drives);
            }
            catch (Exception ex)
            {
                RaiseOperationStateChange(OperationState.Failed, ex);
            }
        }
        #endregion
    }

    public class GetDriveInfoOperation : IOperationBase
    {
        #region Constructor
        public GetDriveInfoOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (HasParamsCount(2))
                {
                    RaiseStarted();

                    cyRemoteDriveInfo disk = new cyRemoteDriveInfo(Command.ParamsArray[1] as string);

                    RaiseCompleted(disk);
                }
                else
                {
                    RaiseInvalidParams("path");
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class GetFileInfoOperation : IOperationBase
    {
        #region Constructor
        public GetFileInfoOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(2))
            {
                string path = Command.ParamsArray[1] as string;

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.Read, Dispatcher, System.IO.FileMode.Open);

                        if (!cyFile.TryGetAttributeData(path, out WIN32_FILE_ATTRIBUTE_DATA attribData, true))
                        {
                            RaiseOperationStateChange(OperationState.Failed, new System.ComponentModel.Win32Exception(CoreLib.Constants.ERROR_FILE_NOT_FOUND));
                            return;
                        }

                        RaiseOperationStateChange(OperationState.Completed, attribData);
                    }
                    catch (Exception ex)
                    {
                        RaiseOperationStateChange(OperationState.Failed, ex);
                    }
                }
                else
                {
                    RaiseInvalidParams("fileName");
                    return;
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }
        #endregion
    }

    public class SetFileTimeOperation : IOperationBase
    {
        #region Constructor
        public SetFileTimeOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(5))
            {
                string path = Command.ParamsArray[1] as string;
                DateTime creationTime = (DateTime)Command.ParamsArray[2];
                DateTime lastAccessTime = (DateTime)Command.ParamsArray[3];
                DateTime lastWriteTime = (DateTime)Command.ParamsArray[4];

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                        cyFile.SetFileTime(path, creationTime, lastAccessTime, lastWriteTime);

                        RaiseOperationStateChange(OperationState.Completed);
                    }
                    catch (Exception ex)
                    {
                        RaiseOperationStateChange(OperationState.Failed, ex);
                    }
                }
                else
                {
                    RaiseInvalidParams("fileName");
                    return;
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }
        #endregion
    }

    public class SetFileAttributesOperation : IOperationBase
    {
        #region Constructor
        public SetFileAttributesOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(3))
            {
                string path = Command.ParamsArray[1] as string;
                System.IO.FileAttributes attributes = (System.IO.FileAttributes)Command.ParamsArray[2];

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                        cyFile.SetFileAttributes(path, attributes);

                        RaiseOperationStateChange(OperationState.Completed);
                    }
                    catch (Exception ex)
                    {
                        RaiseOperationStateChange(OperationState.Failed, ex);
                    }
                }
                else
                {
                    RaiseInvalidParams("fileName");
                    return;
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }
        #endregion
    }

    public class DeleteFileOperation : IOperationBase
    {
        #region Constructor
        public DeleteFileOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(2))
            {
                string path = Command.ParamsArray[1] as string;

                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                        cyFile.Delete(path);

                        RaiseOperationStateChange(OperationState.Completed);
                    }
                    catch (Exception ex)
                    {
                        RaiseOperationStateChange(OperationState.Failed, ex);
                    }
                }
                else
                {
                    RaiseInvalidParams("fileName");
                    return;
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }
        #endregion
    }

    public class MoveFileOrDirectoryOperation : IOperationBase
    {
        #region Constructor
        public MoveFileOrDirectoryOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(3))
            {
                string source = Command.ParamsArray[1] as string;
                string destination = Command.ParamsArray[2] as string;

                if (!string.IsNullOrEmpty(source) && !string.IsNullOrEmpty(destination))
                {
                    try
                    {
                        source = Environment.ExpandEnvironmentVariables(source);
                        destination = Environment.ExpandEnvironmentVariables(destination);
                        HandleManager.SharesList.VerifyAccess(source, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);
                        HandleManager.SharesList.VerifyAccess(destination, System.IO.FileAccess.ReadWrite, Dispatcher, System.IO.FileMode.Open);

                        cyFile.MoveFile(source, destination);

                        RaiseOperationStateChange(OperationState.Completed);
                    }
                    catch (Exception ex)
                    {
                        RaiseOperationStateChange(OperationState.Failed, ex);
                    }
                }
                else
                {
                    RaiseInvalidParams();
                    return;
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }
        #endregion
    }

    public class FileExistOperation : IOperationBase
    {
        #region Constructor
        public FileExistOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (HasParamsCount(1))
                {
                    string path = GetParameterAt<string>(1);

                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        path = Environment.ExpandEnvironmentVariables(path);
                        HandleManager.SharesList.VerifyAccess(path, System.IO.FileAccess.Read, Dispatcher, System.IO.FileMode.Open);

                        bool exists = cyFile.Exists(path);

                        RaiseOperationStateChange(OperationState.Completed, exists);
                    }
                    else
                    {
                        RaiseInvalidParams("fileName");
                        return;
                    }
                }
                else
                {
                    RaiseInvalidParams();
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class MulticastStreamOperation : StreamOperationBase
    {
        #region Fields
        private System.Net.IPAddress bindIpAddress = System.Net.IPAddress.Any;
        private System.Net.IPAddress groupAddress;
        private int groupPort;
        #endregion

        #region Constructor
        public MulticastStreamOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Properties
        private System.Net.IPAddress GroupIPAddress
        {
            get => this.groupAddress;
            set => this.groupAddress = value;
        }

        private System.Net.IPAddress BindIPAddress
        {
            get => this.bindIpAddress;
            set => this.bindIpAddress = value;
        }

        private int GroupPort
        {
            get => this.groupPort;
            set => this.groupPort = value;
        }

        private System.Net.Sockets.Socket Socket
        {
            get;
            set;
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            if (HasParamsCount(2))
            {
                try
                {
                    string multicastAddr = GetParameterAt<string>(1);
                    GroupPort = GetParameterAt<int>(2);

                    if (!System.Net.IPAddress.TryParse(multicastAddr, out this.groupAddress))
                    {
                        RaiseInvalidParams("GroupAddress");
                        return;
                    }

                    // retrieve ip address
                    if (Dispatcher.Connection is ISocketConnection socketConnection)
                    {
                        BindIPAddress = ((System.Net.IPEndPoint)socketConnection.Socket.LocalEndPoint).Address;

                        Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, System.Net.Sockets.ProtocolType.Udp);
                        Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReuseAddress, false);
                        Socket.Bind(new System.Net.IPEndPoint(BindIPAddress, GroupPort));

                        Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.AddMembership, new System.Net.Sockets.MulticastOption(GroupIPAddress, BindIPAddress));

                        RaiseStarted();
                    }
                    else
                    {
                        RaiseInvalidParams();
                        return;
                    }
                }
                catch (Exception ex)
                {
                    RaiseFailed(ex);
                }
            }
            else
            {
                RaiseInvalidParams();
            }
        }

        public override void Update(params object[] parameters)
        {
            if (parameters.Length == 0)
            {
                RaiseInvalidParams();
                return;
            }
            try
            {
                MulticastOperations type = (MulticastOperations)parameters[0];

                switch (type)
                {
                    case MulticastOperations.Read:
                        {
                            // largest payload of a single IPv4 UDP datagram
                            const int maxDatagramSize = 65507;

                            int bufferSize = (int)parameters[1];
                            int timeout = (int)parameters[2];
                            if (bufferSize <= 0 || bufferSize > maxDatagramSize)
                            {
                                RaiseInvalidParams("bufferSize");
                                return;
                            }
                            byte[] buffer = new byte[bufferSize];
                            Socket.ReceiveTimeout = timeout;
                            var receive = Socket.BeginReceive(buffer, 0, bufferSize, System.Net.Sockets.SocketFlags.None, ReceiveCallBack, new MulticastPacket(buffer, bufferSize));
                            // the receive timeout applies to synchronous receives only: time the asynchronous one out here; the failure ends the operation, so its socket is closed
                            if (timeout > 0)
                                System.Threading.ThreadPool.RegisterWaitForSingleObject(receive.AsyncWaitHandle, (state, timedOut) => { if (timedOut) { RaiseFailed(new System.Net.Sockets.SocketException((int)System.Net.Sockets.SocketError.TimedOut)); Socket.Close(); } }, null, timeout, true);

                            RaiseOperationStateChange(OperationState.Updated, type);
                        }
                        break;

                    case MulticastOperations.Open:
                        {
                            int pointer = (int)parameters[1];
                            Open(pointer);
                            RaiseOperationStateChange(OperationState.Updated, type);
                        }
                        break;

                    default:
                        RaiseInvalidParams();
                        break;
                }
            }
            catch (Exception ex)
            {
                RaiseOperationStateChange(OperationState.Failed, ex);
            }
        }

        private void ReceiveCallBack(IAsyncResult result)
        {
            try
            {
                MulticastPacket packet = (MulticastPacket)result.AsyncState;

                int receiveCount;
                receiveCount = Socket.EndReceive(result, out System.Net.Sockets.SocketError error);

                if (error != System.Net.Sockets.SocketError.Success)
                {
                    RaiseFailed(new System.Net.Sockets.SocketException((int)error));
                }
                else if (packet.Amount != receiveCount)
                {
                    RaiseFailed(new Exception("Incomplete data received"));
                }
                else
                {
                    Handle.FileStream.Write(packet.Buffer, 0, packet.Amount);
                    RaiseOperationStateChange(OperationState.Updated, MulticastOperations.DataReceived, receiveCount);
                }
            }
            catch (Exception ex)
            {
                RaiseOperationStateChange(OperationState.Failed, ex);
            }
        }

        public override void Release()
        {
            if (Socket != null)
            {
                var multicast = GroupIPAddress;
                var ip = BindIPAddress;
                if (multicast != null)
                {
                    Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.IP, System.Net.Sockets.SocketOptionName.DropMembership, new System.Net.Sockets.MulticastOption(multicast, ip));
                }

                Socket.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                Socket.Close();
            }

            base.Release();
        }
        #endregion

        #region Nested Types
        private class MulticastPacket
        {
            public MulticastPacket(byte[] buffer, int amount)
            {
                if (buffer == null)
                {
                    throw new ArgumentNullException(nameof(buffer));
                }

                this.Buffer = buffer;
                this.Amount = amount;
            }

            public byte[] Buffer { get; private set; }

            public int Amount { get; private set; }
        }
        #endregion
    }

    public class StreamOpenOperation : IOperationBase
    {
        #region Constructor
        public StreamOpenOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (!TryGetParameterAt(1, out string path))
                {
                    RaiseInvalidParams("fileName");
                    return;
                }
                if (!TryGetParameterAt(2, out System.IO.FileMode fileMode))
                {
                    fileMode = System.IO.FileMode.Open;
                }
                if (!TryGetParameterAt(3, out System.IO.FileAccess fileAccess))
                {
                    fileAccess = System.IO.FileAccess.Read;
                }
                if (!TryGetParameterAt(4, out System.IO.FileShare fileShare))
                {
                    fileShare = System.IO.FileShare.ReadWrite;
                }
                if (!TryGetParameterAt(5, out int bufferSize))
                {
                    bufferSize = 8 * 1024;
                }
                if (!TryGetParameterAt(6, out System.IO.FileOptions options))
                {
                    options = System.IO.FileOptions.None;
                }

                path = Environment.ExpandEnvironmentVariables(path);
                var info = HandleManager.Open(path, fileMode, fileAccess, fileShare, bufferSize, options, Dispatcher);
                RaiseCompleted(info.SystemPointer);
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class StreamCloseOperation : IOperationBase
    {
        #region Constructor
        public StreamCloseOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (!TryGetParameterAt(1, out int pointer))
                {
                    RaiseInvalidParams("handle");
                    return;
                }

                HandleManager.Close(pointer, Dispatcher);

                RaiseCompleted();
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public abstract class StreamOperationBase : IOperationBase
    {
        #region Constructor
        public StreamOperationBase(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Properties
        protected IcyHandleInfo Handle
        {
            get;
            set;
        }
        #endregion

        #region Methods
        public override void Execute()
        {
            try
            {
                if (!TryGetParameterAt(1, out int pointer))
                {
                    RaiseInvalidParams("handle");
                    return;
                }

                Open(pointer);

                RaiseOperationUpdate(FileOperations.Opened);
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }

        protected void Open(int pointer)
        {
            Handle = HandleManager.Open(pointer, Dispatcher);
        }
        #endregion
    }

    public class StreamReadOperation : StreamOperationBase
    {
        #region Fields
        private System.ServiceModel.Channels.BufferManager bufferManager;
        #endregion

        #region Constructor
        public StreamReadOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Update(params object[] parameters)
        {
            try
            {
                if (!TryGetParameterAt(parameters, 0, out int count))
                {
                    RaiseFailedWithParam("count");
                    return;
                }

                const int maxBufferSize = 512 * 1024;

                int read = 0;

                int offset = 4;

                // a read may return fewer bytes than requested; the reply carries the actual count.
                if (count > maxBufferSize - offset)
                {
                    count = maxBufferSize - offset;
                }

                int size = count + offset;

                bufferManager = bufferManager ?? System.ServiceModel.Channels.BufferManager.CreateBufferManager(1024 * 1024, maxBufferSize);
                var buffer = bufferManager.TakeBuffer(size);

                if (Handle.IsAsync)
                {
                    read = Handle.FileStream.ReadAsync(buffer, offset, count).GetAwaiter().GetResult();
                }
                else
                {
                    read = Handle.FileStream.Read(buffer, offset, count);
                }

                Buffer.BlockCopy(BitConverter.GetBytes(read), 0, buffer, 0, 4);

                int length = read + offset;

                RaiseOperationUpdate(buffer, 0, length);
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }

        public override void Release()
        {
            bufferManager?.Clear();
            base.Release();
        }
        #endregion
    }

    public class StreamWriteOperation : StreamOperationBase
    {
        #region Constructor
        public StreamWriteOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Update(byte[] data)
        {
            try
            {
                if (Handle.IsAsync)
                {
                    Handle.FileStream.WriteAsync(data, 0, data.Length).GetAwaiter().GetResult();
                }
                else
                {
                    Handle.FileStream.Write(data, 0, data.Length);
                }

                RaiseOperationUpdate();
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class BaseStreamOperation : StreamOperationBase
    {
        #region Constructor
        public BaseStreamOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Update(params object[] parameters)
        {
            try
            {
                if (!TryGetParameterAt(parameters, 0, out StreamOperationTypes type))
                {
                    RaiseInvalidParams("opType");
                    return;
                }

                if (type == StreamOperationTypes.GetLength)
                {
                    try
                    {
                        long length = Handle.FileStream.Length;
                        RaiseOperationUpdate(length);
                    }
                    catch (Exception ex)
                    {
                        RaiseFailed(ex);
                    }
                }
                else if (type == StreamOperationTypes.SetLength)
                {
                    try
                    {
                        if (!TryGetParameterAt(parameters, 1, out long length))
                        {
                            RaiseInvalidParams("length");
                            return;
                        }

                        Handle.FileStream.SetLength(length);

                        RaiseOperationUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseFailed(ex);
                    }
                }
                else if (type == StreamOperationTypes.Seek)
                {
                    try
                    {
                        if (!TryGetParameterAt(parameters, 1, out long offset))
                        {
                            RaiseInvalidParams("position");
                            return;
                        }
                        if (!TryGetParameterAt(parameters, 2, out System.IO.SeekOrigin origin))
                        {
                            RaiseInvalidParams("origin");
                            return;
                        }

                        long pointer = Handle.FileStream.Seek(offset, origin);

                        RaiseOperationUpdate(pointer);
                    }
                    catch (Exception ex)
                    {
                        RaiseFailed(ex);
                    }
                }
                else if (type == StreamOperationTypes.GetPointer)
                {
                    try
                    {
                        long pointer = Handle.FileStream.Position;

                        RaiseOperationUpdate(pointer);
                    }
                    catch (Exception ex)
                    {
                        RaiseFailed(ex);
                    }
                }
                else if (type == StreamOperationTypes.Flush)
                {
                    try
                    {
                        if (!TryGetParameterAt(parameters, 1, out bool flushToDisk))
                        {
                            flushToDisk = false;
                        }

                        if (Handle.IsAsync)
                        {
                            Handle.FileStream.FlushAsync().Wait();
                        }
                        else
                        {
                            Handle.FileStream.Flush(flushToDisk);
                        }

                        RaiseOperationUpdate();
                    }
                    catch (Exception ex)
                    {
                        RaiseFailed(ex);
                    }
                }
                else
                {
                    RaiseInvalidParams("opType");
                }
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }

    public class StreamHashOperation : StreamOperationBase
    {
        #region Constructor
        public StreamHashOperation(IDispatcherCommand cmd)
            : base(cmd)
        {
        }
        #endregion

        #region Methods
        public override void Update(params object[] parameters)
        {
            try
            {
                bool noParams = parameters.Length == 0;

                long offset = 0;
                int count = 0;

                if (!noParams)
                {
                    if (!TryGetParameterAt(parameters, 0, out offset))
                    {
                        RaiseInvalidParams("offset");
                        return;
                    }

                    if (!TryGetParameterAt(parameters, 1, out count))
                    {
                        RaiseInvalidParams("count");
                        return;
                    }

                    if (offset < 0)
                    {
                        RaiseInvalidParams("offset");
                        return;
                    }
                    if (count <= 0)
                    {
                        RaiseInvalidParams("count");
                        return;
                    }
                }

                string hash = string.Empty;

                if (noParams)
                {
                    hash = Transformation.CalculateMD5(Handle.FileStream);
                }
                else
                {
                    hash = Handle.FileStream.GetMD5Hash(offset, count, true);
                }

                RaiseOperationUpdate(hash);
            }
            catch (Exception ex)
            {
                RaiseFailed(ex);
            }
        }
        #endregion
    }
}
