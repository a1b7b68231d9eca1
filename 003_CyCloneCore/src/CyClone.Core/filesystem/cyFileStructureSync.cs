/*
 * Copies a cyStructure's directories and files into a destination directory, mirroring each
 * entry's relative path, with per-file retries, cancellation and progress reporting. The
 * constructor reads the entry count and total size from the structure. Sync first recreates every
 * directory, then copies files in ascending length order through SyncFile, which opens both
 * streams and hands the byte copying to the base class SyncStreams. SyncStreams updates
 * CurrentOffset and TotalWritten, and the overridden RaiseProgressEvent turns them into per-file
 * and overall percentages. Errors go through RaiseOrThrowErrorEvent, so ResumeOnFileErrors decides
 * whether a failing file is reported and skipped or ends the whole run; with substractSource, each
 * finished entry is removed from the source structure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using CyClone.Files;

namespace CyClone.Core
{
    /// <summary>
    /// Represents a file structure synchronization context.
    /// </summary>
    public class cyFileStructureSync : cyFileSyncBase
    {
        /// <summary>
        /// Byte total read from the source structure; it is the denominator of TotalProgress.
        /// </summary>
        long total;
        cyStructure sourceStructure;
        int totalEntries;
        /// <summary>
        /// Decremented atomically by SubstractLeft, which writes this field directly and so
        /// bypasses the EntriesLeft setter and its PropertyChanged notification.
        /// </summary>
        int entriesLeft;

        /// <summary>
        /// Initializes a new instance of the <see cref="cyFileStructureSync" /> class.
        /// </summary>
        public cyFileStructureSync(cyStructure source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // Counts and size are read once here; later changes to the structure, including Remove
            // calls made during Sync, do not update Total or TotalEntries.
            this.SourceStructure = source;
            this.TotalEntries = source.TotalEntries;
            this.EntriesLeft = source.TotalEntries;
            this.Total = source.TotalSize;
        }

        #region RaiseEvent methods
        /// <summary>
        /// Raises the progress event
        /// </summary>
        protected override void RaiseProgressEvent()
        {

            // Progress is the share of the current entry already copied, and TotalProgress is the
            // share of the whole structure: CurrentOffset 512 of a 2048-byte file gives 25, and
            // TotalWritten 300 of Total 1200 also gives 25.
            StructureSyncProgressEventArgs args = new StructureSyncProgressEventArgs
            {
                EntriesLeft = this.EntriesLeft,
                Current = CurrentFile,
                CurrentOffset = CurrentOffset,
                Progress = ((double)(CurrentOffset) / ((double)CurrentFile.Length)) * 100d,
                TotalProgress = ((double)this.TotalWritten / (double)this.Total) * 100d
            };
            this.RaiseProgressEvent(args);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the total structure size
        /// </summary>
        public long Total
        {
            get { return total; }
            protected set { total = value; RaisePropertyChanged("Total"); }
        }

        /// <summary>
        /// Gets the overall number of file entires to transfer.
        /// </summary>
        public int TotalEntries
        {
            get { return totalEntries; }
            protected set { totalEntries = value; RaisePropertyChanged("TotalEntries"); }
        }

        /// <summary>
        /// Gets or sets the number of entries left.
        /// </summary>
        public int EntriesLeft
        {
            get { return entriesLeft; }
            set { entriesLeft = value; RaisePropertyChanged("EntriesLeft"); }
        }

        /// <summary>
        /// Gets the source structure associated with this context.
        /// </summary>
        public cyStructure SourceStructure
        {
            get { return sourceStructure; }
            protected set { sourceStructure = value; RaisePropertyChanged("SourceStructure"); }
        }

        #endregion

        #region Synchronization Methods

        public Task SyncAsync(IcyDirectoryInfo destination, bool substractSource, CancellationToken cToken)
        {
            // The token goes only into Sync, not to StartNew, so the task starts regardless and
            // cancellation is seen by the checks inside Sync; any exception Sync lets escape
            // faults the returned task.
            return Task.Factory.StartNew(() => { this.Sync(destination, substractSource, cToken); });
        }


        public void Sync(IcyDirectoryInfo destination, bool substractSource, CancellationToken cToken)
        {
            if (destination == null)
                throw new ArgumentNullException("Destination", "Destination may not be null");

            // All directory and file enumeration below reads this one structure; with
            // substractSource, its entries are removed while the run proceeds.
            cyStructure _structure = this.SourceStructure;

            // Catches failures from creating the destination and from the directory pass, plus
            // exceptions rethrown by the per-file handlers; it calls RaiseOrThrowErrorEvent again,
            // so with ResumeOnFileErrors false the exception leaves Sync, and otherwise it is
            // reported and Sync returns without further copying.
            try
            {

                // check if dest dir exists
                if (!destination.Exists)
                    destination.Create();

                // sync directories
                foreach (IcyDirectoryInfo entry in _structure.GetDirectories())
                {
                    // Checked once per directory; a cancellation here goes to the outer handler,
                    // so no files are copied.
                    cToken.ThrowIfCancellationRequested();

                    // Setting CurrentFile raises PropertyChanged and also FileChanged, which
                    // carries the previous entry.
                    this.CurrentFile = entry;

                    // The child is resolved from the entry's relative path, so the source tree's
                    // shape is reproduced under destination.
                    IcyDirectoryInfo child = destination.GetChildDirectoryInfo(entry.RelativePath);
                    if (!child.Exists)
                        child.Create();

                    // copy attributes
                    cyFile.CopyAttributes(entry, child);

                    // substract entries left
                    this.SubstractLeft();

                    // raise progress event
                    RaiseProgressEvent();

                    // remove the entry if we should
                    if (substractSource)
                        _structure.Remove(entry);

                }

                // syncronize files
                // copying of 0 byte first in order to keep the RemoveWritten method simple
                IOrderedEnumerable<IcyFileInfo> files = _structure.GetFiles().OrderBy(x => x.Length);

                // Each file has its own try block, so with ResumeOnFileErrors true one failing
                // file does not stop the loop.
                foreach (IcyFileInfo entry in files)
                {
                    try {
                        cToken.ThrowIfCancellationRequested();
                        // A source entry that no longer exists is reported through the per-file
                        // handler as a FileNotFoundException.
                        if (!entry.Exists)
                            throw new FileNotFoundException(entry.FullName);

                        // update current file
                        CurrentFile = entry;

                        IcyFileInfo destinationFile = destination.GetChildFileInfo(entry.RelativePath);
                        long[] offsets = null;
                        // When the structure holds a hash table for this file's id, its keys
                        // become the offsets passed to SyncFile together with the structure's
                        // HashSize; otherwise offsets stays null.
                        int blockSize = _structure.HashSize;
                        int fileId = entry.Id;
                        if (_structure.IsHashTablePresent(fileId))
                            offsets = _structure.HashTable[fileId].Keys.ToArray();

                        // Makes max(RetryCount, 1) attempts. With RetryCount 3 the loop runs i =
                        // 2, 1, 0: the first two failures are reported and retried, and the third
                        // is rethrown. RetryCount 0 gives a single attempt.
                        for (int i = this.RetryCount > 0 ? this.RetryCount - 1 : 0; i >= 0; i--)
                        {
                            try
                            {
                                // A successful copy leaves the retry loop at once.
                                SyncFile(entry, destinationFile, offsets, blockSize, cToken);
                                break;
                            }
                            catch (System.OperationCanceledException)
                            {
                                // Cancellation is never retried: OnDeleteIncomplete handles the
                                // partial destination and the exception goes on to the per-file
                                // handler.
                                this.OnDeleteIncomplete(entry, destinationFile);
                                throw;
                            }
                            catch (Exception ex)
                            {
                                if (i > 0)
                                {
                                    RaiseErrorEvent(ex);

                                    // WaitOne returns false when RetryWait elapses, so the next
                                    // attempt runs; it returns true early if the token is
                                    // cancelled during the wait.
                                    if (!cToken.WaitHandle.WaitOne(RetryWait))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // A cancel during the wait handles the partial file, then
                                        // throws OperationCanceledException out of this catch
                                        // block to the per-file handler.
                                        this.OnDeleteIncomplete(entry, destinationFile);
                                        cToken.ThrowIfCancellationRequested();
                                    }

                                }
                                else
                                {
                                    // On the last attempt, partial output is handled and the
                                    // original exception is rethrown.
                                    this.OnDeleteIncomplete(entry, destinationFile);
                                    throw;
                                }
                            }
                        }

                        // remove the entry if we should
                        if (substractSource)
                            _structure.Remove(entry);

                        // substract entries left
                        SubstractLeft();
                    }
                    catch (System.OperationCanceledException ex)
                    {
                        // After cancellation the remaining files are not attempted; with
                        // ResumeOnFileErrors true the cancellation is only reported and Sync
                        // returns normally.
                        RaiseOrThrowErrorEvent(ex);
                        break;
                    }
                    catch (Exception ex)
                    {
                       // Other file failures are reported and the loop moves on, or are rethrown
                       // to the outer handler when ResumeOnFileErrors is false; either way the
                       // failed entry is neither removed from the structure nor counted off
                       // EntriesLeft.
                       RaiseOrThrowErrorEvent(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseOrThrowErrorEvent(ex);
            }
        }


        /// <summary>
        /// Reads the file specifed in the <paramref name="sourceFile">source</paramref> and writes it to the
        /// <paramref name="destinationFile">destination</paramref> using the streams opened by both files.
        /// </summary>
        /// <param name="sourceFile">The source file to read from.</param>
        /// <param name="destinationFile">The destination file to write to.</param>
        /// <exception cref="FileSyncException">Thrown when the synchronization attempt failed. The InnerException will then contain an exception that describes the actual eeror.</exception>
        protected virtual void SyncFile(IcyFileInfo sourceFile, IcyFileInfo destinationFile, long[] offsets, int blockSize, CancellationToken cToken)
        {
            // Declared outside the try so the final catch can close whichever streams were opened
            // before a failure.
            Stream sourceStream = null;
            Stream destinationStream = null;

            try
            {
                // remove readonly attribute from destination file
                try
                {
                    // A read-only destination is cleared first so the read-write open below is not
                    // refused.
                    if (destinationFile.IsReadOnly)
                    {
                        destinationFile.Attributes &= ~FileAttributes.ReadOnly;
                        destinationFile.SetAtributes();
                    }
                }
                catch (Exception ex)
                {
                    // Each step wraps its failure in a FileSyncException that names the
                    // FileSyncOperation; ThrowFileSyncException always throws, so the later steps
                    // are skipped.
                    ThrowFileSyncException("Destination file readonly attribute could not be cleared", FileSyncOperation.DestinationAttributesClear, sourceFile, destinationFile, ex);
                }


                FileOptions Options = FileOptions.SequentialScan;

                // With UseAsync, FileOptions.Asynchronous is added to both opens.
                if (this.UseAsync)
                    Options = Options | FileOptions.Asynchronous;

                // open streams
                try
                {
                    // FileShare.ReadWrite lets other processes keep reading and writing the source
                    // during the copy.
                    sourceStream = sourceFile.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite, ReadBufferSize, Options);
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Source file could not be opened", FileSyncOperation.SourceOpen, sourceFile, destinationFile, ex);
                }

                try
                {
                    // OpenOrCreate keeps an existing destination's content, and FileShare.None
                    // shuts out other access while it is rewritten.
                    destinationStream = destinationFile.Open(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, WriteBufferSize, Options);
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Destination file could not be opened", FileSyncOperation.DestinationOpen, sourceFile, destinationFile, ex);
                }

                // Compares the source length with the destination's cached Length; when they
                // differ the stream is resized, so a longer existing destination is truncated and
                // a shorter one extended before copying.
                try
                {
                    // set destination steam length
                    if (sourceFile.Length != destinationFile.Length)
                        destinationStream.SetLength(sourceFile.Length);
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Could not set destination file length", FileSyncOperation.Resize, sourceFile, destinationFile, ex);
                }
                try
                {
                        this.SyncStreams(sourceStream, destinationStream, cToken);
                }
                catch (System.OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Streams synchronization failed.", FileSyncOperation.Synchronize, sourceFile, destinationFile, ex);
                }
                // Streams are closed explicitly on success so each close failure gets its own
                // FileSyncOperation; if one throws, the catch below runs SafeCloseStreams on both.
                try
                {
                    if (sourceStream != null)
                        sourceStream.Close();
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Source file stream could not be closed", FileSyncOperation.CloseSource, sourceFile, destinationFile, ex);
                }

                try
                {
                    if (destinationStream != null)
                        destinationStream.Close();
                }
                catch (Exception ex)
                {
                    ThrowFileSyncException("Destination file stream could not be closed", FileSyncOperation.CloseDestination, sourceFile, destinationFile, ex);
                }
            }
            catch
            {
                // SafeCloseStreams reports close failures as error events instead of throwing, so
                // the original exception is the one rethrown.
                SafeCloseStreams(sourceStream, destinationStream);
                throw;
            }
            // set file times and attributes
            try
            {
                // Times and attributes are copied only after both streams are closed, so no later
                // write through them follows the copied values; this step sits outside the try
                // above because there are no streams left to close.
                cyFile.CopyAttributes(sourceFile, destinationFile);   
            }
            catch (Exception ex)
            {
                ThrowFileSyncException("Could not set destination file attributes", FileSyncOperation.DestinationAttributesClear, sourceFile, destinationFile, ex);
            }
        }


        /// <summary>
        /// Returns the decremented count; Interlocked.Add keeps the decrement atomic.
        /// </summary>
        int SubstractLeft()
        {
            return Interlocked.Add(ref entriesLeft, -1);
        }

        #endregion

    }
}
