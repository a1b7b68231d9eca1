using CoreLib.Threading;
using CyClone.Core;
using SharedLib;
using System;
using System.IO;

namespace CyClone.Core
{
    public abstract class cySyncBase : PropertyChangedBase, IcySync
    {
        #region Constants

        private const int MinimumBufferSize = 8192;
        private const int BufferedSize = 262144;

        #endregion

        #region Events

        public event EventHandler<FileChangedEventArgs> FileChanged;

        public event EventHandler<CoreLib.ExceptionEventArgs> Error;

        public event EventHandler<SyncProgressEventArgs> Progress;

        #endregion

        #region Fields

        protected IcyFileSystemInfo currentFile;
        private int retryCount;
        private long currentOffset;
        private long totalWritten;
        private int readBufferSize = BufferedSize;
        private int writeBufferSize = BufferedSize;
        private int retryWait = 5000;
        private bool resumeOnFileErrors = true;
        private bool deleteIncomplete = true;

        #endregion

        protected cySyncBase() : base() { }

        #region Properties

        public bool DeleteIncompleteFiles
        {
            get { return deleteIncomplete; }
            set { SetProperty(ref deleteIncomplete, value); }
        }

        public IcyFileSystemInfo CurrentFile
        {
            get { return currentFile; }
            protected set
            {
                var prev = currentFile;
                SetProperty(ref currentFile, value);
                RaiseFileChanged(value, prev);
            }
        }
        public int ReadBufferSize
        {
            get { return readBufferSize; }
            set
            {
                if (value < MinimumBufferSize)
                    throw new ArgumentException($"Buffer size cannot be smaller than {MinimumBufferSize} bytes.", "ReadBufferSize");

                SetProperty(ref readBufferSize, value);
            }
        }
        public int WriteBufferSize
        {
            get { return writeBufferSize; }
            set
            {
                if (value < MinimumBufferSize)
                    throw new ArgumentException($"Buffer size cannot be smaller than {MinimumBufferSize} bytes.", "WriteBufferSize");

                SetProperty(ref writeBufferSize, value);
            }
        }
        public long CurrentOffset
        {
            get { return currentOffset; }
            private set { SetProperty(ref currentOffset, value); }
        }
        public long TotalWritten
        {
            get { return totalWritten; }
            protected set { SetProperty(ref totalWritten, value); }
        }
        public int RetryCount
        {
            get { return retryCount; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("Retry Count must me be greater or equal to zero", "RetryCount");
                SetProperty(ref retryCount, value);
            }
        }
        public int RetryWait
        {
            get { return retryWait; }
            set
            {
                if (value < 0)
                    throw new ArgumentException("Retry wait may not be less than zero", "RetryWait");
                SetProperty(ref retryWait, value);
            }
        }
        public bool ResumeOnFileErrors
        {
            get { return resumeOnFileErrors; }
            set { SetProperty(ref resumeOnFileErrors, value); }
        }
        #endregion

        #region Methods

        protected void RaiseFileChanged(IcyFileSystemInfo currentFile, IcyFileSystemInfo previousFile)
        {
            this.FileChanged?.Invoke(this, new FileChangedEventArgs(currentFile, previousFile));
        }

        protected void RaiseProgressEvent(SyncProgressEventArgs args)
        {
            if (args is null)
                throw new ArgumentNullException(nameof(args));

            this.Progress?.Invoke(this, args);
        }
        protected void RaiseErrorEvent(Exception ex)
        {
            if (ex is null)
                throw new ArgumentNullException(nameof(ex));

            this.Error?.Invoke(this, new CoreLib.ExceptionEventArgs(ex));
        }
        protected void AddWritten(int amount)
        {
            System.Threading.Interlocked.Add(ref totalWritten, amount);
            RaisePropertyChanged(nameof(TotalWritten));
        }

        protected void RemoveWritten(int amount)
        {
            System.Threading.Interlocked.Add(ref totalWritten, amount * -1);
            RaisePropertyChanged(nameof(TotalWritten));
        }

        protected void ThrowFileSyncException(string message, FileSyncOperation operation, IcyFileInfo source, IcyFileInfo destination, Exception inner)
        {
            throw new FileSyncException(message, operation, source, destination, inner);
        }
        protected void RaiseOrThrow(Exception ex)
        {
            if (this.ResumeOnFileErrors)
            {
                this.RaiseErrorEvent(ex);
            }
            else
                throw ex;
        }
        protected virtual void SyncFile(IcyFileInfo sourceFile, IcyFileInfo destinationFile, long[] offsets, int blockSize, IAbortHandle abortHandle)
        {
            Stream sourceStream = null, destinationStream = null;
            try
            {
                sourceStream = sourceFile.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite, this.ReadBufferSize, System.IO.FileOptions.SequentialScan);
            }
            catch (Exception ex)
            {
                this.SafeCloseStreams(sourceStream, destinationStream);
                this.ThrowFileSyncException($"Source file could not be opened", FileSyncOperation.OpenSourceStream, sourceFile, destinationFile, ex);
            }
            try
            {
                if (destinationFile.IsReadOnly)
                {
                    destinationFile.Attributes &= ~System.IO.FileAttributes.ReadOnly;
                    destinationFile.SetAtributes();
                }
                destinationStream = destinationFile.Open(System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, this.WriteBufferSize, System.IO.FileOptions.SequentialScan);
            }
            catch (Exception ex)
            {
                this.SafeCloseStreams(sourceStream, destinationStream);
                this.ThrowFileSyncException($"Destination file could not be opened", FileSyncOperation.OpenDestinationStream, sourceFile, destinationFile, ex);
            }
            try
            {
                if (sourceFile.Length != destinationFile.Length)
                {
                    destinationStream.SetLength(sourceFile.Length);
                }
            }
            catch (Exception ex)
            {
                this.SafeCloseStreams(sourceStream, destinationStream);
                this.ThrowFileSyncException($"Could not set destination file length", FileSyncOperation.SetLength, sourceFile, destinationFile, ex);
            }
            try
            {
                this.SyncStreams(sourceStream, destinationStream, offsets, blockSize, abortHandle);
            }
            catch (Exception ex)
            {
                this.SafeCloseStreams(sourceStream, destinationStream);
                this.ThrowFileSyncException("Streams synchronization failed.", FileSyncOperation.Synchronization, sourceFile, destinationFile, ex);
            }
            try
            {
                if (sourceStream != null)
                    sourceStream.Close();
            }
            catch (Exception ex)
            {
                this.ThrowFileSyncException($"Source file stream could not be closed", FileSyncOperation.CloseSourceStrem, sourceFile, destinationFile, ex);
            }
            try
            {
                if (destinationStream != null)
                    destinationStream.Close();
            }
            catch (Exception ex)
            {
                this.ThrowFileSyncException($"Destination file stream could not be closed", FileSyncOperation.CloseDestinationStream, sourceFile, destinationFile, ex);
            }
            if (!abortHandle.IsAborted)
                try
                {
                    cyFile.CopyAttributes(sourceFile, destinationFile);
                }
                catch (Exception ex)
                {
                    this.ThrowFileSyncException($"Could not set destination file attributes", FileSyncOperation.SetAttributes, sourceFile, destinationFile, ex);
                }
        }
        protected void SafeCloseStreams(Stream sourceStream, Stream destinationStream)
        {
            try
            {
                if (sourceStream != null)
                    sourceStream.Close();
            }
            catch (Exception ex) { this.RaiseErrorEvent(new Exception("Source file stream could not be closed.", ex)); }
            try
            {
                if (destinationStream != null)
                    destinationStream.Close();
            }
            catch (Exception ex) { this.RaiseErrorEvent(new Exception("Destination file stream could not be closed.", ex)); }
        }
        protected void SyncStreams(Stream source, Stream destination, long[] offsets, int blockSize, IAbortHandle abortHandle)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            if (offsets != null)
            {
                // offsets, blocksize loop

                foreach (var offset in offsets)
                {
                    var size = source.Length;
                    var blockTotal = blockSize;
                    var remainingBytes = size;

                    source.Seek(offset, SeekOrigin.Begin);
                    destination.Seek(offset, SeekOrigin.Begin);
                    CurrentOffset = offset;
                    byte[] buffer = new byte[blockSize];
                    int read = source.Read(buffer, 0, buffer.Length);
                    remainingBytes = blockTotal - read;
                    destination.Write(buffer, 0, read);
                    AddWritten(read);
                    while (remainingBytes > 0)
                    {
                        if (abortHandle != null && abortHandle.IsAborted)
                            return;

                        read = source.Read(buffer, 0, (int)remainingBytes);
                        if (read == 0)
                            break;
                        remainingBytes -= read;
                        destination.Write(buffer, 0, read);
                        AddWritten(read);
                    }
                }
            }
            else
            {
                // sync all

                source.Seek(0, SeekOrigin.Begin);
                destination.Seek(0, SeekOrigin.Begin);
                var size = source.Length;
                var remainingBytes = size;
                byte[] buffer = new byte[this.ReadBufferSize];
                int read = source.Read(buffer, 0, buffer.Length);
                destination.Write(buffer, 0, read);
                this.AddWritten(read);
                remainingBytes = size - read;
                this.CurrentOffset = size - remainingBytes;

                while (remainingBytes > 0)
                {
                    if (abortHandle != null && abortHandle.IsAborted)
                        return;

                    read = source.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        break;
                    remainingBytes -= read;
                    destination.Write(buffer, 0, read);
                    AddWritten(read);
                    this.CurrentOffset = size - remainingBytes;
                }
            }
        }

        #endregion

    }
}
