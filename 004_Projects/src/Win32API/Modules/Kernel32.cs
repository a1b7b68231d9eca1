using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using Win32API.Headers.Winbase;
using Win32API.Headers.Winbase.Structures;

namespace Win32API.Modules
{
    /// <summary>
    /// Functions of kernel32.dll. Where Windows is not available, <see cref="CreateFile"/> and the Find* functions do
    /// their work through the managed framework with the same results and last-error codes.
    /// </summary>
    public static class Kernel32
    {
        #region Constants

        private const int ERROR_FILE_NOT_FOUND = 2;
        private const int ERROR_INVALID_HANDLE = 6;
        private const int ERROR_NO_MORE_FILES = 18;
        private const int ERROR_GEN_FAILURE = 31;

        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        private const FileOptions ManagedFileOptions = FileOptions.WriteThrough | FileOptions.Asynchronous | FileOptions.RandomAccess
            | FileOptions.DeleteOnClose | FileOptions.SequentialScan | FileOptions.Encrypted;

        #endregion

        #region Fields

        private static readonly bool isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        // The runtime's last-error slot: Marshal.SetLastWin32Error is not in the .NET Framework surface, Mono has it.
        private static readonly Action<int> setLastError = CreateSetLastError();

        private static readonly Dictionary<IntPtr, IEnumerator<KeyValuePair<string, FileSystemInfo>>> searches = new Dictionary<IntPtr, IEnumerator<KeyValuePair<string, FileSystemInfo>>>();
        private static int lastSearch;

        #endregion

        #region File

        /// <summary>
        /// Creates or opens a file.
        /// </summary>
        public static SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, FileShare dwShareMode, SECURITY_ATTRIBUTES lpSecurityAttributes, FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile)
        {
            if (isWindows)
            {
                return NativeMethods.CreateFile(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
            }

            try
            {
                var access = (FileAccess)((dwDesiredAccess & (uint)FileAccess.ReadWrite)
                    | ((dwDesiredAccess & 0x80000000u) != 0 ? (uint)FileAccess.Read : 0u)
                    | ((dwDesiredAccess & 0x40000000u) != 0 ? (uint)FileAccess.Write : 0u));

                // The handle is shared freely: under Mono a stream made over a handle does not close it, so the handle
                // stays open until it is finalized and a stricter sharing mode would lock the file out until then.
                var stream = new FileStream(lpFileName, dwCreationDisposition, access == 0 ? FileAccess.Read : access,
                    FileShare.ReadWrite | FileShare.Delete, 1, (FileOptions)dwFlagsAndAttributes & ManagedFileOptions);
                var handle = stream.SafeFileHandle.DangerousGetHandle();
                stream.SafeFileHandle.SetHandleAsInvalid();
                GC.SuppressFinalize(stream);
                return new SafeFileHandle(handle, true);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                setLastError(ToWin32Error(ex));
                return new SafeFileHandle(INVALID_HANDLE_VALUE, true);
            }
        }

        /// <summary>
        /// Sets the creation, last access and last write times of a file.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern unsafe bool SetFileTime(SafeFileHandle hFile, FILE_TIME* lpCreationTime, FILE_TIME* lpLastAccessTime, FILE_TIME* lpLastWriteTime);

        /// <summary>
        /// Sets the attributes of a file or directory.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetFileAttributesW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SetFileAttributes(string lpFileName, int dwFileAttributes);

        /// <summary>
        /// Gets the attributes, times and size of a file or directory.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetFileAttributesExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetFileAttributesEx(string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA lpFileInformation);

        /// <summary>
        /// Moves a file or directory.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "MoveFileExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, Defenitions.MOVE_FILE_FLAGS dwFlags);

        /// <summary>
        /// Sends a control code to a device driver.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, ref NativeOverlapped lpOverlapped);

        /// <summary>
        /// Creates a symbolic link.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateSymbolicLinkW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CreateSymbolicLink(string lpSymlinkFileName, string lpTargetFileName, int dwFlags);

        #endregion

        #region Find

        /// <summary>
        /// Starts a search of the directory entries that match the file name (wildcards allowed).
        /// </summary>
        public static IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData)
        {
            if (isWindows)
            {
                return NativeMethods.FindFirstFile(lpFileName, out lpFindFileData);
            }

            lpFindFileData = default(WIN32_FIND_DATA);
            try
            {
                var directoryName = Path.GetDirectoryName(lpFileName);
                var directory = new DirectoryInfo(directoryName == "" ? "." : directoryName);
                var pattern = Path.GetFileName(lpFileName);
                var entries = directory.EnumerateFileSystemInfos(pattern).Select(info => new KeyValuePair<string, FileSystemInfo>(info.Name, info));

                // as on Windows, a wildcard search lists the directory itself and its parent first
                if (pattern == "*" || pattern == "*.*")
                {
                    entries = new[]
                    {
                        new KeyValuePair<string, FileSystemInfo>(".", directory),
                        new KeyValuePair<string, FileSystemInfo>("..", directory.Parent ?? directory)
                    }.Concat(entries);
                }

                var search = entries.GetEnumerator();
                if (!search.MoveNext())
                {
                    search.Dispose();
                    setLastError(ERROR_FILE_NOT_FOUND);
                    return INVALID_HANDLE_VALUE;
                }

                lpFindFileData = ToFindData(search.Current);
                lock (searches)
                {
                    var handle = new IntPtr(++lastSearch);
                    searches.Add(handle, search);
                    return handle;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                setLastError(ToWin32Error(ex));
                return INVALID_HANDLE_VALUE;
            }
        }

        /// <summary>
        /// Continues a search started by <see cref="FindFirstFile"/>.
        /// </summary>
        public static bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData)
        {
            if (isWindows)
            {
                return NativeMethods.FindNextFile(hFindFile, out lpFindFileData);
            }

            lpFindFileData = default(WIN32_FIND_DATA);
            IEnumerator<KeyValuePair<string, FileSystemInfo>> search;
            lock (searches)
            {
                if (!searches.TryGetValue(hFindFile, out search))
                {
                    setLastError(ERROR_INVALID_HANDLE);
                    return false;
                }
            }

            try
            {
                if (!search.MoveNext())
                {
                    setLastError(ERROR_NO_MORE_FILES);
                    return false;
                }
                lpFindFileData = ToFindData(search.Current);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                setLastError(ToWin32Error(ex));
                return false;
            }
        }

        /// <summary>
        /// Closes a search started by <see cref="FindFirstFile"/>.
        /// </summary>
        public static bool FindClose(IntPtr hFindFile)
        {
            if (isWindows)
            {
                return NativeMethods.FindClose(hFindFile);
            }

            IEnumerator<KeyValuePair<string, FileSystemInfo>> search;
            lock (searches)
            {
                if (!searches.TryGetValue(hFindFile, out search))
                {
                    setLastError(ERROR_INVALID_HANDLE);
                    return false;
                }
                searches.Remove(hFindFile);
            }
            search.Dispose();
            return true;
        }

        #endregion

        #region Disk

        /// <summary>
        /// Gets the free and total space of the disk holding the directory.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceExW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDiskFreeSpaceEx(string lpDirectoryName, out ulong lpFreeBytesAvailable, out ulong lpTotalNumberOfBytes, out ulong lpTotalNumberOfFreeBytes);

        /// <summary>
        /// Gets the cluster geometry and free clusters of the disk holding the directory.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetDiskFreeSpaceW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool GetDiskFreeSpace(string lpRootPathName, out uint lpSectorsPerCluster, out uint lpBytesPerSector, out uint lpNumberOfFreeClusters, out uint lpTotalNumberOfClusters);

        #endregion

        #region Helpers

        private static WIN32_FIND_DATA ToFindData(KeyValuePair<string, FileSystemInfo> entry)
        {
            var info = entry.Value;
            var creation = new FILE_TIME(info.CreationTimeUtc.ToFileTimeUtc());
            var lastAccess = new FILE_TIME(info.LastAccessTimeUtc.ToFileTimeUtc());
            var lastWrite = new FILE_TIME(info.LastWriteTimeUtc.ToFileTimeUtc());
            var size = new LongUintUnion { Number = info is FileInfo file ? file.Length : 0 };

            return new WIN32_FIND_DATA
            {
                dwFileAttributes = (uint)info.Attributes,
                ftCreationTimeLow = creation.ftTimeLow,
                ftCreationTimeHigh = creation.ftTimeHigh,
                ftLastAccessTimeLow = lastAccess.ftTimeLow,
                ftLastAccessTimeHigh = lastAccess.ftTimeHigh,
                ftLastWriteTimeLow = lastWrite.ftTimeLow,
                ftLastWriteTimeHigh = lastWrite.ftTimeHigh,
                nFileSizeHigh = size.High,
                nFileSizeLow = size.Low,
                cFileName = entry.Key
            };
        }

        private static int ToWin32Error(Exception ex)
        {
            // I/O exceptions carry the Win32 error code in an HRESULT of facility Win32.
            return (ex.HResult & 0xFFFF0000) == 0x80070000 ? ex.HResult & 0xFFFF : ERROR_GEN_FAILURE;
        }

        private static Action<int> CreateSetLastError()
        {
            var method = typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(int) }, null);
            return method == null ? (error => { }) : (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), method);
        }

        #endregion

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, FileShare dwShareMode, SECURITY_ATTRIBUTES lpSecurityAttributes, FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

            [DllImport("kernel32.dll", EntryPoint = "FindFirstFileW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);

            [DllImport("kernel32.dll", EntryPoint = "FindNextFileW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FindClose(IntPtr hFindFile);
        }
    }
}
