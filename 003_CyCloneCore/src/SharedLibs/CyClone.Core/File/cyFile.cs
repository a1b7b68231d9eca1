/*
 * Gives callers the same file operations on Windows, through Kernel32 calls, and elsewhere,
 * through System.IO. Local methods that take a path pass it through cyPath.PlatformNormalize, and
 * a failed native call becomes a Win32Exception. The remote variants send a Retrieve command with
 * the operation and its arguments through an IMessageDispatcher, block on StartEx and
 * WaitCompleteEx, and read any result from the first element of the reply's object[] Data.
 * cyFileInfo builds on cyFileSystemInfo and routes its stream, create and delete calls to the
 * local cyFile methods using its UNCFileName.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Win32.SafeHandles;
using SharedLib;
using Win32API.Modules;
using Win32API;
using Win32API.Headers;
using Win32API.Headers.Winbase;
using Win32API.Headers.Winbase.Structures;
using SharedLib.Dispatcher;
using SharedLib.Commands;
using CyClone.IO.Native;

namespace CyClone.Core
{
    /// <summary>
    /// Several local operations have overloads of the same name that take an IMessageDispatcher and
    /// run the operation on the remote side instead.
    /// </summary>
    public static class cyFile
    {
        // FILE_WRITE_ATTRIBUTES access right
        private const FileAccess FileWriteAttributes = (FileAccess)0x100;
        // FILE_FLAG_BACKUP_SEMANTICS
        private const FileOptions BackupSemantics = (FileOptions)0x02000000;

        /// <summary>
        /// Opens a file stream over a natively opened file handle
        /// </summary>
        /// <param name="fileName">The file to open</param>
        /// <param name="mode">File mode</param>
        /// <param name="access">File access</param>
        /// <param name="share">File sharing</param>
        /// <param name="bufferSize">Buffer size of the stream</param>
        /// <param name="options">File options passed as flags to the OS</param>
        public static FileStream Open(string fileName, FileMode mode, FileAccess access, FileShare share, FileOptions options, int bufferSize)
        {
            // The handle is opened natively and then wrapped. The stream's access becomes
            // ReadWrite whenever Write is requested, so FileAccess.Write gives a ReadWrite stream
            // while Read stays Read. isAsync follows FileOptions.Asynchronous so the stream
            // matches how the handle was opened.
            var handle = OpenHandle(fileName, mode, access, share, options, bufferSize);
            return new FileStream(handle
                , access.HasFlag(FileAccess.Write) ? FileAccess.ReadWrite : FileAccess.Read
                , bufferSize
                , options.HasFlag(FileOptions.Asynchronous));
        }

        public static async Task<FileStream> OpenAsync(string fileName, FileMode mode, FileAccess access, FileShare share, FileOptions options, int bufferSize, CancellationToken token = default)
        {
            // Moves the blocking open to the thread pool; the token only prevents a task that has
            // not started yet.
            return await Task.Run(()=>Open(fileName, mode, access, share, options, bufferSize), token).ConfigureAwait(false);
        }

        public static SafeFileHandle OpenHandle(string fileName, FileMode mode, FileAccess access, FileShare share, FileOptions options, int preAllocationSize)
        {
            fileName = cyPath.PlatformNormalize(fileName);
            // Access, share, mode and options are passed to CreateFile as raw numbers, with no
            // security attributes and no template handle.
            var retval = Kernel32.CreateFile(fileName, (uint)access, share, null, mode, (int)options, IntPtr.Zero);
            if (retval.IsInvalid)
            {
                // GetLastWin32Error is read right after the call so that the error code belongs to
                // this CreateFile.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return retval;
        }

        /// <summary>
        /// Sets the extended time info regardless of OS platform
        /// </summary>
        /// <param name="fileName">The file for which </param>
        public static void SetFileTime(string fileName, DateTime lpCreationTime, DateTime lpLastAccessTime, DateTime lpLastWriteTime)
        {
            fileName = cyPath.PlatformNormalize(fileName);
            if (OsHelper.IsUnderWindows)
            {
                // The handle needs only write-attributes access, and the backup-semantics flag
                // lets CreateFile open a directory as well as a file, so this branch serves both.
                using (var handle = OpenHandle(fileName, FileMode.Open, FileWriteAttributes, FileShare.ReadWrite, BackupSemantics, 0))
                {
                    SetFileTime(handle, lpCreationTime, lpLastAccessTime, lpLastWriteTime);
                }
            }
            else
            {
                // Off Windows the three values are applied as UTC through File, one call per
                // timestamp.
                File.SetCreationTimeUtc(fileName, lpCreationTime);
                File.SetLastAccessTimeUtc(fileName, lpLastAccessTime);
                File.SetLastWriteTimeUtc(fileName, lpLastWriteTime);
            }
        }

        public unsafe static void SetFileTime(SafeFileHandle handle, DateTime lpCreationTime, DateTime lpLastAccessTime, DateTime lpLastWriteTime)
        {
            // A default DateTime becomes an all-zero FILE_TIME; see DateTimeToFileTime.
            FILE_TIME lpcreateFTime = DateTimeToFileTime(lpCreationTime);
            FILE_TIME lpLastAccessFTime = DateTimeToFileTime(lpLastAccessTime);
            FILE_TIME lpLastWriteFTime = DateTimeToFileTime(lpLastWriteTime);

            if (!Kernel32.SetFileTime(handle, &lpcreateFTime, &lpLastAccessFTime, &lpLastWriteFTime))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        public static void SetFileAttributes(string fileName, FileAttributes fileAttributes)
        {
            fileName = cyPath.PlatformNormalize(fileName);
            if (OsHelper.IsUnderWindows)
            {
                // The attribute set is applied first; a requested SparseFile flag is then set by
                // the separate control call in SetSparse.
                if (!Kernel32.SetFileAttributes(fileName, (int)fileAttributes))
                {
                    throw new Win32Exception();
                }

                if (fileAttributes.HasFlag(FileAttributes.SparseFile))
                {
                    SetSparse(fileName);
                }
            }
            else
            {
                File.SetAttributes(fileName, fileAttributes);
            }
        }

        public static void SetSparse(string fileName)
        {
            // Sparse files are handled only through the Windows control call; other platforms get
            // NotSupportedException.
            if (!OsHelper.IsUnderWindows)
            {
                throw new NotSupportedException();
            }
            // The path is turned into the extended UNC form from cyPath before opening, and
            // OpenHandle normalizes it once more.
            fileName = cyPath.GetUNCExtendedPath(fileName);
            using (var file = OpenHandle(fileName, FileMode.Open, FileWriteAttributes, FileShare.ReadWrite, BackupSemantics, 0))
            {
                var overlapped = new NativeOverlapped();
                int bytesReturned;
                // FSCTL_SET_SPARSE is sent with no input or output buffer, so both pointers are
                // null with size 0.
                if (!Kernel32.DeviceIoControl(file.DangerousGetHandle(), (uint)Win32API.Headers.Winbase.Defenitions.FSC.FSCTL_SET_SPARSE, IntPtr.Zero, 0, IntPtr.Zero, 0, out bytesReturned, ref overlapped))
                {
                    throw new Win32Exception();
                }
            }
        }

        #region Conversions

        /// <summary>
        /// Returns DateTime that represents passed in file time value
        /// </summary>
        public static DateTime FileTimeToDateTime(uint HighTime, uint LowTime)
        {
            // Joins the two 32-bit halves into one 64-bit count of 100-ns units in UTC; for
            // example, High 1 and Low 0 give 4294967296.
            return DateTime.FromFileTimeUtc(Convert.ToInt64(HighTime) << 32 | Convert.ToInt64(LowTime));
        }
        /// <summary>
        /// Returns File time equivalent to the passed in DateTime object
        /// </summary>
        public static FILE_TIME DateTimeToFileTime(DateTime dateTime)
        {
            // DateTime.MinValue, the default, maps to a zeroed FILE_TIME because ToFileTimeUtc
            // throws for dates before 1601.
            if (dateTime == default(DateTime))
            {
                return default;
            }
            return new FILE_TIME(dateTime.ToFileTimeUtc());
        }

        /// <summary>
        /// Returns file size as a long long integer calculated from high and low 32 bit words
        /// </summary>
        public static long GetFileSize(ref uint iFileSizeHigh, ref uint iFileSizeLow)
        {
            if ((iFileSizeLow == 0) && (iFileSizeHigh == 0))
            {
                return 0L;
            }
            // For example, High 1 and Low 5 give 4294967301; the mask keeps the low word to its 32
            // bits.
            return ((long)iFileSizeHigh << 32) | (iFileSizeLow & 0xffff_ffffL);
        }

        #endregion

        #region Wrappers

        /// <summary>
        /// Copies attributes of the source entry to the destination
        /// </summary>
        public static void CopyAttributes(IcyFileSystemInfo source, IcyFileSystemInfo destination)
        {
            if(source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // The source values are copied onto the destination object first, and SetFileInfo is
            // called once after all four are set.
            destination.Attributes = source.Attributes;
            destination.LastAccessTime = source.LastAccessTime;
            destination.LastWriteTime = source.LastWriteTime;
            destination.CreationTime = source.CreationTime;

            destination.SetFileInfo();
        }

        public static void Delete(string fileName)
        {
            fileName = cyPath.PlatformNormalize(fileName);
            File.Delete(fileName);
        }

        public static FileInfoLevel Compare(IcyFileSystemInfo sourceEntry, IcyFileSystemInfo destinationEntry, FileInfoLevel comparsionLevel)
        {
            if (sourceEntry == null)
            {
                throw new ArgumentNullException(nameof(sourceEntry));
            }
            if(destinationEntry == null)
            {
                throw new ArgumentNullException(nameof(destinationEntry));
            }

            // Starts with no flags. Each check below can toggle only its own distinct flag, and at
            // most once, so the XOR acts as setting it.
            FileInfoLevel retval = 0;
            if (!destinationEntry.Exists)
            {
                // A missing destination short-circuits: only ChangeSyncState is returned and no
                // other property is compared.
                retval ^= FileInfoLevel.ChangeSyncState;
                return retval;
            }

            // Size, last write and last access are compared only for files, while creation time
            // and attributes are compared for directories too. Only flags requested in
            // comparsionLevel can appear; asking for Size|Attributes when only the sizes differ
            // returns Size.
            if (comparsionLevel.HasFlag(FileInfoLevel.Size) && !sourceEntry.IsDirectory && (destinationEntry.Length != sourceEntry.Length))
            {
                retval ^= FileInfoLevel.Size;
            }

            if (comparsionLevel.HasFlag(FileInfoLevel.Modification) && !sourceEntry.IsDirectory && (destinationEntry.LastWriteTime != sourceEntry.LastWriteTime))
            {
                retval ^= FileInfoLevel.Modification;
            }

            if (comparsionLevel.HasFlag(FileInfoLevel.Access) && !sourceEntry.IsDirectory && (destinationEntry.LastAccessTime != sourceEntry.LastAccessTime))
            {
                retval ^= FileInfoLevel.Access;
            }

            if (comparsionLevel.HasFlag(FileInfoLevel.Creation) && (destinationEntry.CreationTime != sourceEntry.CreationTime))
            {
                retval ^= FileInfoLevel.Creation;
            }

            if (comparsionLevel.HasFlag(FileInfoLevel.Attributes) && (destinationEntry.Attributes != sourceEntry.Attributes))
            {
                retval ^= FileInfoLevel.Attributes;
            }

            return retval;
        }

        public static void SyncFile(IcyFileInfo sourceFile, IcyFileInfo destinationFile, FileInfoLevel syncMode)
        {
            Stream srcStream = null, destStream = null;
            try
            {
                // The source is opened read-only with a sequential-scan hint; the destination is
                // opened or created for read and write.
                srcStream = sourceFile.Open(FileMode.Open, FileAccess.Read, FileShare.Read, 512 * 1024, FileOptions.SequentialScan);
                destStream = destinationFile.Open(FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, FileShare.ReadWrite, 512 * 1024, FileOptions.None);

                long srcSz = sourceFile.Length;
                // Setting the length to the source size first truncates a longer existing
                // destination and reserves room for the copy.
                destStream.SetLength(srcSz);
                long totalWritten = 0;
                byte[] buffer = new byte[512 * 1024];
                // Copies in 512 KB chunks until Read returns 0.
                int read = srcStream.Read(buffer, 0, buffer.Length);
                while (read > 0)
                {
                    totalWritten += read;
                    destStream.Write(buffer, 0, read);

                    read = srcStream.Read(buffer, 0, buffer.Length);
                }
                // The streams are closed before timestamps and attributes are set, so all buffered
                // writes reach the file before the new times are applied.
                if (srcStream != null)
                {
                    srcStream.Close();
                }

                if (destStream != null)
                {
                    destStream.Close();
                }
                if ((syncMode & FileInfoLevel.Modification) == FileInfoLevel.Modification)
                {
                    destinationFile.LastWriteTime = sourceFile.LastWriteTime;
                }

                if ((syncMode & FileInfoLevel.Access) == FileInfoLevel.Access)
                {
                    destinationFile.LastAccessTime = sourceFile.LastAccessTime;
                }

                if ((syncMode & FileInfoLevel.Creation) == FileInfoLevel.Creation)
                {
                    destinationFile.CreationTime = sourceFile.CreationTime;
                }

                if ((syncMode & FileInfoLevel.Attributes) == FileInfoLevel.Attributes)
                {
                    destinationFile.Attributes = sourceFile.Attributes;
                }

                // FileReplacement is rejected with NotImplementedException after the values above
                // have been assigned but before SetFileInfo runs.
                if (syncMode.HasFlag(FileInfoLevel.FileReplacement))
                {
                    throw new NotImplementedException();
                }

                destinationFile.SetFileInfo();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closes the streams on every path, including exceptions from the open or copy
                // steps.
                if (srcStream != null)
                {
                    srcStream.Close();
                }

                if (destStream != null)
                {
                    destStream.Close();
                }
            }
        }

        public static bool TryGetAttributeData(string fileName, out WIN32_FILE_ATTRIBUTE_DATA foundData, bool throwOnError)
        {
            fileName = cyPath.PlatformNormalize(fileName);
            if (OsHelper.IsUnderWindows)
            {
                // On Windows the standard attribute data comes straight from GetFileAttributesEx;
                // with throwOnError false, a failure just returns false.
                bool retval = Kernel32.GetFileAttributesEx(fileName, GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out foundData);
                if (!retval & throwOnError)
                {
                    throw new Win32Exception();
                }
                return retval;
            }

            foundData = default(WIN32_FILE_ATTRIBUTE_DATA);
            try
            {
                var fileInfo = new FileInfo(fileName);
                // FileInfo reports attributes of -1 for a path that does not exist, and that case
                // returns false.
                if (fileInfo.Attributes == (FileAttributes)(-1))
                {
                    return false;
                }
                else
                {
                    // Times are converted to FILE_TIME and split into high and low words to fill
                    // the same structure that Windows returns.
                    var creationTime = DateTimeToFileTime(fileInfo.CreationTimeUtc);
                    var lastAccessTime = DateTimeToFileTime(fileInfo.LastAccessTimeUtc);
                    var lastWriteTime = DateTimeToFileTime(fileInfo.LastWriteTimeUtc);

                    // Directories get a zero size; for files, Length is split into the High and
                    // Low fields.
                    var file_size = (fileInfo.Attributes & FileAttributes.Directory) != FileAttributes.Directory
                             ? new LongUintUnion { Number = fileInfo.Length }
                             : new LongUintUnion { };

                    foundData.fileAttributes = (uint)fileInfo.Attributes;
                    foundData.ftCreationTimeHigh = creationTime.ftTimeHigh;
                    foundData.ftCreationTimeLow = creationTime.ftTimeLow;
                    foundData.ftLastAccessTimeHigh = lastAccessTime.ftTimeHigh;
                    foundData.ftLastAccessTimeLow = lastAccessTime.ftTimeLow;
                    foundData.ftLastWriteTimeHigh = lastWriteTime.ftTimeHigh;
                    foundData.ftLastWriteTimeLow = lastWriteTime.ftTimeLow;
                    foundData.fileSizeHigh = file_size.High;
                    foundData.fileSizeLow = file_size.Low;
                }
                return true;
            }
            catch
            {
                // Any exception returns false unless throwOnError asks for it to be rethrown.
                if (throwOnError)
                {
                    throw;
                }
            }
            return false;
        }

        public static void MoveFile(string sourceFileName, string destinationFileName)
        {
             // The two-argument move replaces an existing destination.
             MoveFile(sourceFileName, destinationFileName, Win32API.Headers.Winbase.Defenitions.MOVE_FILE_FLAGS.MOVEFILE_REPLACE_EXISTING);
        }
        
        public static void MoveFile(string sourceFileName, string destinationFileName, Win32API.Headers.Winbase.Defenitions.MOVE_FILE_FLAGS flags)
        {
            if (string.IsNullOrWhiteSpace(sourceFileName))
            {
                throw new ArgumentNullException(nameof(sourceFileName));
            }

            if (string.IsNullOrWhiteSpace(destinationFileName))
            {
                throw new ArgumentNullException(nameof(destinationFileName));
            }

            sourceFileName = cyPath.PlatformNormalize(sourceFileName);
            destinationFileName = cyPath.PlatformNormalize(destinationFileName);

            if ((OsHelper.IsUnderWindows))
            {
                if (!Kernel32.MoveFileEx(sourceFileName, destinationFileName, flags))
                {
                    throw new Win32Exception();
                }
            }
            else
            {
                // Off Windows only the replace-existing flag is checked: the destination is
                // deleted first, then File.Move runs.
                if (flags.HasFlag(Win32API.Headers.Winbase.Defenitions.MOVE_FILE_FLAGS.MOVEFILE_REPLACE_EXISTING) && File.Exists(destinationFileName))
                {
                    File.Delete(destinationFileName);
                }
                File.Move(sourceFileName, destinationFileName);
            }
        }

        public static bool Exists(string fullPath)
        {
            fullPath = cyPath.PlatformNormalize(fullPath);
            return File.Exists(fullPath);
        }

        #endregion

        #region Remote variants

        /// <summary>
        /// Asks the remote side to open the file and returns the int handle from the reply, or 0
        /// when the reply array is empty. Close takes such a handle together with a dispatcher.
        /// </summary>
        public static int Open(string fileName,FileMode Mode,FileAccess Access, FileShare Share, int BufferSize, FileOptions Options, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.OpenFile,
                fileName, Mode, Access, Share, BufferSize, Options);
            retval.StartEx();
            retval.WaitCompleteEx();

            if (((object[])retval.Data).Length > 0)
            {
                return (int)((object[])retval.Data)[0];
            }
            return 0;
        }

        public static Task<int> OpenAsync(string fileName, FileMode Mode, FileAccess Access, FileShare Share, int BufferSize, FileOptions Options, IMessageDispatcher dispatcher, CancellationToken token)
        {
            return Task.Run(() => Open(fileName, Mode, Access, Share, BufferSize, Options, dispatcher), token);
        }

        public static void Close(int handle, IMessageDispatcher dispatcher)
        {
           var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
               , FileOperations.CloseFile,
               handle);

            retval.StartEx();
            retval.WaitCompleteEx();
        }

        public static void SetFileTime(string fileName, DateTime lpCreationTime, DateTime lpLastAccessTime, DateTime lpLastWriteTime, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.SetFileTime,
                fileName, lpCreationTime, lpLastAccessTime, lpLastWriteTime);

            retval.StartEx();
            retval.WaitCompleteEx();
        }

        public static void SetFileAttributes(string fileName, FileAttributes fileAttributes, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.SetFileAttributes,
                fileName, fileAttributes);

            retval.StartEx();
            retval.WaitCompleteEx();
        }

        public static void Delete(string fileName, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.DeleteFile,
                fileName);

            retval.StartEx();
            retval.WaitCompleteEx();
        }

        public static Task DeleteAsync(string fileName, IMessageDispatcher dispatcher)
        {
            // Runs the blocking Delete as a task on the default scheduler.
            return Task.Factory.StartNew(() => Delete(fileName, dispatcher));
        }

        public static void MoveFile(string sourceFileName,string destinationFileName, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.MoveFile,
                sourceFileName, destinationFileName);

            retval.StartEx();
            retval.WaitCompleteEx();
        }

        public static bool Exists(string fullPath, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.FileExists, fullPath);

            retval.StartEx();
            retval.WaitCompleteEx();

            // The reply's first element must be a bool, or the cast throws.
            return (bool)(((object[])retval.Data)[0]);
        }

        public static Task<bool> ExistsAsync(string fullPath, IMessageDispatcher dispatcher)
        {
            return Task.Run(() => Exists(fullPath, dispatcher));
        }

        public static WIN32_FILE_ATTRIBUTE_DATA GetRemoteFileAttributes(string filename, IMessageDispatcher dispatcher)
        {
            var retval = dispatcher.CreateSyncOperation(CommandType.Retrieve
                , FileOperations.GetFileAttributesEx, filename);

            retval.StartEx();
            retval.WaitCompleteEx();

            // The reply's first element must be a WIN32_FILE_ATTRIBUTE_DATA value.
            return (WIN32_FILE_ATTRIBUTE_DATA)(((object[])retval.Data)[0]);
        }
        #endregion
    }

    /// <summary>
    /// Handles basic file operations
    /// </summary>
    [Serializable]
    public class cyFileInfo : cyFileSystemInfo, IcyFileInfo
    {
        protected cyFileInfo()
        {
        }
        /// <summary>
        /// Creates new instance of cyFileInfo and optionally gets the file attributes
        /// </summary>
        public cyFileInfo(string fileName, bool getInfo = true) : base(fileName, getInfo)
        {
        }

        /// <summary>
        /// Creates new cyFileInfo instance and fills in the structure using WIN32_FILE_ATTRIBUTE_DATA structure returned from the OS API
        /// </summary>
        public cyFileInfo(WIN32_FILE_ATTRIBUTE_DATA data, string fileName) : base(data, fileName)
        {
        }

        /// <summary>
        /// Buffer size used by the parameterless Create.
        /// </summary>
        internal static int default_buffer_size = 65536;

        /// <summary>
        /// Stored as it is given; nothing in this class computes it.
        /// </summary>
        private string hashString;

        public string Hash
        {
            get
            {
                return hashString; 
            }
            set
            {
                hashString = value;
            }
        }

        /// <summary>
        /// Opens a new instance of FileStream object with a specific mode and with default parameters
        /// </summary>
        public Stream Open(FileMode Mode)
        {
            // Opens with exclusive sharing and a 4 KB buffer.
            return Open(Mode, FileAccess.ReadWrite, FileShare.None, 4 * 1024, FileOptions.None);
        }
        /// <summary>
        /// Opens a new instance of FileStream object with a specific mode and with a specific file access instance
        /// </summary>
        public Stream Open(FileMode Mode, FileAccess Access)
        {
            return Open(Mode, Access, FileShare.ReadWrite, 4 * 1024, FileOptions.None);
        }

        /// <summary>
        /// Opens a read only FileStream object with default parameters
        /// </summary>
        public Stream OpenRead()
        {
            // Uses a 256 KB buffer and sequential scan for streaming reads, while still letting
            // others read and write.
            return Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 256 * 1024, FileOptions.SequentialScan);
        }

        /// <summary>
        /// Shows if the file or directory actually exists
        /// </summary>
        public override bool Exists
        {
            get
            {
                // A value of -1 means there is no attribute data. A value of 0 means the data was
                // loaded, and the entry counts as existing only when the Directory bit is clear.
                // Any other value gives false.
                if(_dataInitialised == -1)
                {
                    return false;
                }
                else if (_dataInitialised == 0)
                {
                    return (_data.fileAttributes & (uint)FileAttributes.Directory) == 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Removes the file with resetting the readonly flag beforehand
        /// </summary>
        public override void Delete()
        {
            // Deleting a read-only file fails, so the flag is cleared first. Because IsReadOnly
            // means the bit is set, subtracting ReadOnly removes only that bit.
            if (IsReadOnly)
            {
                Attributes -= FileAttributes.ReadOnly;
                SetAtributes();
            }

            // Derived classes override OnDelete and still get the read-only handling.
            OnDelete();
        }

        /// <summary>
        /// Creates (opens) a FileStream instance with a default buffer size
        /// </summary>
        public virtual Stream Create()
        {
            return Create(default_buffer_size);
        }
        /// <summary>
        /// Creates (opens) a FileStream instance with a specifid buffer size
        /// </summary>
        public virtual Stream Create(int bufferSize)
        {
            // CreateNew makes the call fail when the file already exists.
            return cyFile.Open(this.UNCFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, FileOptions.None, bufferSize);
        }

        /// <summary>
        /// Opens a specific once instance of FileStream object
        /// </summary>
        public virtual Stream Open(FileMode Mode, FileAccess Access, FileShare Share, int BufferSize, FileOptions Options)
        {
            // cyFile.Open takes options before buffer size, the reverse of this method's order.
            return cyFile.Open(this.UNCFileName, Mode, Access, Share, Options, BufferSize);
        }

        protected virtual void OnDelete()
        {
            cyFile.Delete(this.UNCFileName);
        }
    }

}
