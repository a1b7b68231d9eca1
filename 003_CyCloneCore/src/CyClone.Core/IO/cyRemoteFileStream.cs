using CoreLib;
using CyClone.Core;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using System;
using System.IO;

namespace CyClone.Streams
{
    public class cyRemoteFileStream : Stream, IcyRemoteFileStream
    {
        IMessageDispatcher dispatcher;
        int streamHandle;
        ISyncOperation writeOperation;
        ISyncOperation readOperation;
        ISyncOperation baseOperation;
        ISyncOperation hashOperation;
        FileAccess access;
        FileOptions options;
        public IMessageDispatcher Dispatcher
        {
            get { return dispatcher; }
            protected set { dispatcher = value; }
        }
        public FileAccess Access
        {
            get { return access; }
            protected set { access = value; }
        }
        public FileOptions Options
        {
            get { return options; }
            protected set { options = value; }
        }
        public int StreamHandle
        {
            get { return streamHandle; }
            protected set { streamHandle = value; }
        }
        private ISyncOperation WriteOperation
        {
            get
            {
                if (writeOperation == null)
                {
                    writeOperation = Dispatcher.CreateSyncOperation(CommandType.FileOperation, FileOperations.WriteFile, StreamHandle);
                    if (!writeOperation.IsStarted)
                    {
                        writeOperation.Start();
                        writeOperation.WaitUpdateEx();
                    }
                }
                return writeOperation;
            }
            set { writeOperation = value; }
        }
        private ISyncOperation ReadOperation
        {
            get
            {
                if (readOperation == null)
                {
                    readOperation = Dispatcher.CreateSyncOperation(CommandType.FileOperation, FileOperations.ReadFile, StreamHandle);
                    if (!readOperation.IsStarted)
                    {
                        readOperation.Start();
                        readOperation.WaitUpdateEx();
                    }
                }
                return readOperation;
            }
            set { readOperation = value; }
        }
        ISyncOperation BaseOperation
        {
            get
            {
                if (baseOperation == null)
                {
                    baseOperation = Dispatcher.CreateSyncOperation(CommandType.FileOperation, FileOperations.StreamOperation, StreamHandle);
                    if (!baseOperation.IsStarted)
                    {
                        baseOperation.Start();
                        baseOperation.WaitUpdateEx();
                    }
                }
                return baseOperation;
            }
            set { baseOperation = value; }
        }
        ISyncOperation HashOperation
        {
            get
            {
                if (hashOperation == null)
                {
                    hashOperation = Dispatcher.CreateSyncOperation(CommandType.FileOperation, FileOperations.HashStream, StreamHandle);
                    if (!hashOperation.IsStarted)
                    {
                        hashOperation.Start();
                        hashOperation.WaitUpdateEx();
                    }
                }
                return hashOperation;
            }
            set { hashOperation = value; }
        }
        #region Ctor(s)
        cyRemoteFileStream(IMessageDispatcher dispatcher, FileAccess access, FileOptions options)
        {
            dispatcher.ThrowDispatcherNull();
            Dispatcher = dispatcher;
            Access = access;
            Options = options;
        }
        public cyRemoteFileStream(string fileName, FileMode Mode, FileAccess Access, FileShare Share, int BufferSize, FileOptions Options, IMessageDispatcher dispatcher) : this(dispatcher, Access, Options)
        {
            StreamHandle = cyFile.Open(fileName, Mode, Access, Share, BufferSize, Options, this.dispatcher);
        }

        public cyRemoteFileStream(int handle, FileAccess access, FileOptions options, IMessageDispatcher dispatcher) : this(dispatcher, access, options)
        {
            dispatcher.ThrowDispatcherNull();
            Dispatcher = dispatcher;
            StreamHandle = handle;
        }
        #endregion
        void OnWrite(byte[] buffer, int offset, int count)
        {
            buffer.ThrowIfInvalid(offset, count);
            WriteOperation.SendUpdate(buffer, offset, count);
            WriteOperation.WaitUpdateEx();
        }
        int OnRead(byte[] buffer, int offset, int count)
        {
            buffer.ThrowIfInvalid(offset, count);

            ReadOperation.SendUpdate(count);
            ReadOperation.WaitUpdateEx();
            // get block size returned
            var bytesRead = 0;
            var srcOffset = 0;
            var data = ReadOperation.DataObject as byte[];
            var isExtended = data != null;

            if (isExtended)
            {
                // extented operation type used
                bytesRead = BitConverter.ToInt32(data, 0);
                srcOffset = sizeof(int);
            }
            else
            {
                // normal operation type used
                bytesRead = (int)((object[])ReadOperation.Data)[0];
                data = (byte[])((object[])ReadOperation.Data)[1];
            }

            if (bytesRead > 0)
            {
                var sourceEnd = offset + count;

                var BytesToCopy = bytesRead >= sourceEnd ? sourceEnd : bytesRead;

                Buffer.BlockCopy(data, srcOffset, buffer, offset, BytesToCopy);
            }

            return bytesRead;
        }
        void OnFlush(bool flushToDisk)
        {
            BaseOperation.SendUpdate(StreamOperationTypes.Flush, flushToDisk);
            BaseOperation.WaitUpdateEx();
        }
        long OnSeek(long position, SeekOrigin origin)
        {
            BaseOperation.SendUpdate(StreamOperationTypes.Seek, position, origin);
            BaseOperation.WaitUpdateEx();
            return (long)((object[])BaseOperation.Data)[0];
        }
        void OnSetLength(long value)
        {
            BaseOperation.SendUpdate(StreamOperationTypes.SetLength, value);
            BaseOperation.WaitUpdateEx();
        }
        long OnGetLength()
        {
            BaseOperation.SendUpdate(StreamOperationTypes.GetLength);
            BaseOperation.WaitUpdateEx();
            return (long)((object[])BaseOperation.Data)[0];
        }
        long OnGetPosition()
        {
            BaseOperation.SendUpdate(StreamOperationTypes.GetPosition);
            BaseOperation.WaitUpdateEx();
            return (long)((object[])BaseOperation.Data)[0];
        }

        public string GetMD5Hash(long offset, int length)
        {
            HashOperation.SendUpdate(offset, length);
            HashOperation.WaitUpdateEx();
            return (string)((object[])HashOperation.Data)[0];
        }
        public string GetMD5Hash()
        {
            HashOperation.SendUpdate();
            HashOperation.WaitUpdateEx();
            return (string)((object[])HashOperation.Data)[0];
        }
        #region Extented Stream Methods
        public override long Position
        {
            get
            {
                return OnGetPosition();
            }
            set
            {
                OnSeek(value, SeekOrigin.Begin);
            }
        }
        public override bool CanTimeout
        {
            get
            {
                return true;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return true;
            }
        }
        public override bool CanRead
        {
            get
            {
                return Access.HasFlag(FileAccess.Read);
            }
        }
        public override bool CanWrite
        {
            get
            {
                return Access.HasFlag(FileAccess.Write);
            }
        }
        public override void Flush()
        {
            OnFlush(false);
        }
        public override long Length
        {
            get
            {
                return OnGetLength();
            }
        }
        public override int WriteTimeout
        {
            get
            {
                return WriteOperation.Timeout;
            }
            set
            {
                WriteOperation.Timeout = value;
            }
        }
        public override int ReadTimeout
        {
            get
            {
                return ReadOperation.Timeout;
            }
            set
            {
                ReadOperation.Timeout = value;
            }
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            return OnRead(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            OnWrite(buffer, offset, count);
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            return OnSeek(offset, origin);
        }
        public override void SetLength(long value)
        {
            OnSetLength(value);
        }
        #endregion
        #region IDisposable Support
        private bool isDisposed;
        protected override void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                try
                {
                    BaseOperation.Release();
                    WriteOperation.Release();
                    ReadOperation.Release();
                    HashOperation.Release();
                    cyFile.Close(StreamHandle, Dispatcher);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    isDisposed = true;
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
