using System;
using System.IO;
using System.Threading;
using SharedLib;
using CoreLib.Logging;

namespace CyClone.Core
{
    /// <summary>
    /// Provides basic properties for file synchronization operations
    /// </summary>
    public abstract class cyFileSyncBase : PropertyChangedNotificator, IcySync
    {
        #region private fields
        private int readBufferSize = 8192;
        private int writeBufferSize = 8192;
        private int preBufferSize = 1024 * 1024;
        private int retryWait = 5000;
        private long currentOffset;
        private long totalWritten;
        private int retryCount;
        private bool resumeOnFileErrors = true;
        private bool deleteIncomplete = true;
        private bool useAsync;
        protected IcyFileSystemInfo currentFile;

        #endregion
        #region events
        /// <summary>
        /// On change of the current file
        /// </summary>
        public event EventHandler<FileChangedEventArgs> FileChanged;
        /// <summary>
        /// On File process error
        /// </summary>
        public event EventHandler<CoreLib.ExceptionEventArgs> Error;
        /// <summary>
        /// On file processing (event raised as often as <see cref="PreBufferSize"/> indicates).
        /// </summary>
        public event EventHandler<SyncProgressEventArgs> Progress;
        #endregion
        #region events raising methods

        /// <summary>
        /// Raises the file changed event
        /// </summary>
        /// <param name="currentFile">The new current file</param>
        /// <param name="previousFile">The previous current file</param>
        protected void RaiseFileChanged(IcyFileSystemInfo currentFile, IcyFileSystemInfo previousFile)
        {
            FileChanged?.Invoke(this, new FileChangedEventArgs(currentFile, previousFile));
        }

        /// <summary>
        /// Raises the progress event
        /// </summary>
        /// <param name="args"></param>
        protected void RaiseProgressEvent(SyncProgressEventArgs args)
        {
            if (args == null)
                throw new ArgumentNullException("args");
            Progress?.Invoke(this, args);
        }

        /// <summary>
        /// Raises the progress event
        /// </summary>
        protected virtual void RaiseProgressEvent()
        {
            SyncProgressEventArgs args = new SyncProgressEventArgs();
            args.Current = CurrentFile;
            args.CurrentOffset = CurrentOffset;
            args.Progress = ((double)(CurrentOffset) / ((double)CurrentFile.Length)) * 100d;
            RaiseProgressEvent(args);
        }

        /// <summary>
        /// Raises the error event
        /// </summary>
        /// <param name="ex"></param>
        protected void RaiseErrorEvent(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");
            Error?.Invoke(this, new CoreLib.ExceptionEventArgs(ex));
        }

        protected void RaiseOrThrowErrorEvent(Exception ex)
        {
            if (this.ResumeOnFileErrors)
                RaiseErrorEvent(ex);
            else
                throw ex;
        }
        #endregion
        #region properties

        /// <summary>
        /// Gets or sets the value that indicates whether we should remove incomplete files in case of operation has been canceled.
        /// </summary>
        public bool DeleteIncompleteFiles
        {
            get { return deleteIncomplete; }
            set
            {
                deleteIncomplete = value;
                RaisePropertyChanged("DeleteIncompleteFiles");
            }
        }

        /// <summary>
        /// Gets the current file being sync
        /// </summary>
        public IcyFileSystemInfo CurrentFile
        {
            get { return currentFile; }
            protected set {
                IcyFileSystemInfo old = currentFile;
                currentFile = value;
                RaisePropertyChanged("CurrentFile");
                // raise the event
                this.RaiseFileChanged(value, old);
            }
        }

        /// <summary>
        /// Gets or sets the size of the source file buffer that will be used in reading. The minimum value cannot be smaller than 8192.
        /// </summary>
        public int ReadBufferSize
        {
            get { return readBufferSize; }
            set
            {
                if (value < 8192)
                    throw new ArgumentException("ReadBufferSize cannot be smaller than 8192 bytes.");
                readBufferSize = value;
                RaisePropertyChanged("ReadBufferSize");
            }
        }

        /// <summary>
        /// Gets or sets the size of the destination file buffer that will be used in writing. The minimum value cannot be smaller than 8192.
        /// </summary>
        public int WriteBufferSize
        {
            get { return writeBufferSize; }
            set
            {
                if (value < 8192)
                    throw new ArgumentException("WriteBufferSize cannot be smaller than 8192 bytes.");
                writeBufferSize = value;
                RaisePropertyChanged("WriteBufferSize");
            }
        }

        /// <summary>
        /// Gets or sets the total size of the shared memory buffer that is used when reading or writing. The minimum value is 8192
        /// </summary>
        public int PreBufferSize
        {
            get { return preBufferSize; }
            set
            {
                if (value < 8192)
                    throw new ArgumentException("PreBufferSize cannot be smaller than 8192 bytes.");
                preBufferSize = value;
                RaisePropertyChanged("PreBufferSize");
            }
        }

        /// <summary>
        /// Gets the current offset of the Source file being synchronized
        /// </summary>
        public long CurrentOffset
        {
            get { return currentOffset; }
            protected set
            {
                currentOffset = value;
                RaisePropertyChanged("CurrentOffset");
            }
        }

        /// <summary>
        /// Gets the total bytes processed by all streams
        /// </summary>
        public long TotalWritten
        {
            get { return totalWritten; }
            protected set
            {
                totalWritten = value;
                RaisePropertyChanged("TotalWritten");
            }
        }

        /// <summary>
        /// Gets or sets int value of how times synchronization should be retried. 
        /// </summary>
        public int RetryCount
        {
            get
            {
                return retryCount;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentException("Retry count must me be greater or equal to zero", "RetryCount");
                retryCount = value;
                RaisePropertyChanged("RetryCount");
            }
        }

        /// <summary>
        /// Gets or sets the time in milliseconds to wait between retries.
        /// </summary>
        public int RetryWait
        {
            get { return retryWait; }
            set
            {
                retryWait = value;
                RaisePropertyChanged("RetryWait");
            }
        }

        /// <summary>
        /// Gets or sets bool value that indictes whether a file operation Error should break a file opration. If this 
        /// is set to true and any file opration has failed, an error will be raised. This setting may cause file to be copied twise. 
        /// If set to false, a file operation error will cause the whole file operation to break.
        /// </summary>
        public bool ResumeOnFileErrors
        {
            get { return resumeOnFileErrors; }
            set
            {
                resumeOnFileErrors = value;
                RaisePropertyChanged("ResumeOnFileErrors");
            }
        }

        public bool UseAsync
        {
            get { return useAsync; }
            set
            {
                useAsync = value;
                RaisePropertyChanged("UseAsync");
            }
        }

        #endregion
        #region protected methodss

        protected void AddWritten(long amount)
        {
            this.TotalWritten = Interlocked.Add(ref this.totalWritten, amount);
        }

        protected void RemoveWritten(long amount)
        {
            this.TotalWritten = Interlocked.Add(ref this.totalWritten, (amount * -1));
        }



        /// <summary>
        /// Throws FileSyncException
        /// </summary>
        /// <param name="message"></param>
        /// <param name="operation"></param>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <param name="inner"></param>
        protected void ThrowFileSyncException(string message, FileSyncOperation operation, IcyFileInfo source, IcyFileInfo destination, Exception inner)
        {
            throw new FileSyncException(message, operation, source, destination, inner);
        }

        /// <summary>
        /// Closes IO streams without throwing exceptions
        /// </summary>
        /// <param name="sourceStream"></param>
        /// <param name="destinationStream"></param>
        protected virtual void SafeCloseStreams(Stream sourceStream, Stream destinationStream)
        {
            try
            {
                if (sourceStream != null)
                    sourceStream.Close();
            }
            catch (Exception e)
            {
                // the stream could not be closed
                RaiseErrorEvent(new Exception("Source file stream could not be closed.", e));
            }
            try
            {
                if (destinationStream != null)
                    destinationStream.Close();
            }
            catch (Exception e)
            {
                // the stream could not be closed
                RaiseErrorEvent(new Exception("Destination file stream could not be closed.", e));
            }
        }

        /// <summary>
        /// Synchronizes two streams
        /// </summary>
        /// <param name="sourceStream">Source data stream</param>
        /// <param name="destinationStream">Destination data stream</param>
        /// <param name="cToken">Cancellation Token</param>
        protected virtual void SyncStreams(Stream sourceStream, Stream destinationStream, CancellationToken cToken)
        {
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream");
            if (destinationStream == null)
                throw new ArgumentNullException("destinationStream");
            cToken.ThrowIfCancellationRequested();
            int read = 0;
            long written = 0;
            int bufferSize = this.PreBufferSize;

            byte[] bytes = new byte[bufferSize];
            try
            {
                // now, read the source stream by buffer and write to the destination stream
                while ((read = sourceStream.Read(bytes, 0, bufferSize)) > 0)
                {
                        cToken.ThrowIfCancellationRequested();
                        destinationStream.Write(bytes, 0, read);
                        written += read;
                        CurrentOffset = written;
                        //before we raise a progress event, report the buffer to our main progress counter
                        AddWritten(read);
                        RaiseProgressEvent();
                }
            }
            catch
            {
                RemoveWritten(written);
                throw;
            }
            // reset offset to zero
            CurrentOffset = 0;
        }
        /// <summary>
        /// Called when copying of a file has been cancelled or has failed.
        /// </summary>
        /// <param name="sourceEntry">The source file entry.</param>
        /// <param name="destinationEntry">The destination file entry.</param>
        /// <exception cref="System.ArgumentNullException">
        /// sourceEntry
        /// or
        /// destinationEntry
        /// </exception>
        protected virtual void OnDeleteIncomplete(IcyFileInfo sourceEntry, IcyFileSystemInfo destinationEntry)
        {
            if (sourceEntry == null)
                throw new ArgumentNullException("sourceEntry");
            if (destinationEntry == null)
                throw new ArgumentNullException("destinationEntry");
            if (this.DeleteIncompleteFiles)
            {

                try
                {
                    destinationEntry.GetFileInfo();
                    if (destinationEntry.Exists)
                        destinationEntry.Delete();
                }
                catch (Exception ex)
                {
                    RaiseErrorEvent(new FileSyncException("Could not delete incomplete file", FileSyncOperation.DeleteDestination, sourceEntry, destinationEntry, ex));
                }
            }
        }
        #endregion
    }
}
