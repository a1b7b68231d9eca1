using System;
using System.Runtime.InteropServices;

namespace Win32API.Headers.Winbase.Structures
{
    /// <summary>
    /// A file found by FindFirstFile or FindNextFile (WIN32_FIND_DATA).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WIN32_FIND_DATA
    {
        public uint dwFileAttributes;
        public uint ftCreationTimeLow;
        public uint ftCreationTimeHigh;
        public uint ftLastAccessTimeLow;
        public uint ftLastAccessTimeHigh;
        public uint ftLastWriteTimeLow;
        public uint ftLastWriteTimeHigh;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string cFileName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
        public string cAlternateFileName;

        /// <summary>
        /// Returns the attribute information of the found file.
        /// </summary>
        public WIN32_FILE_ATTRIBUTE_DATA ToAttributeData()
        {
            return new WIN32_FILE_ATTRIBUTE_DATA
            {
                fileAttributes = dwFileAttributes,
                ftCreationTimeLow = ftCreationTimeLow,
                ftCreationTimeHigh = ftCreationTimeHigh,
                ftLastAccessTimeLow = ftLastAccessTimeLow,
                ftLastAccessTimeHigh = ftLastAccessTimeHigh,
                ftLastWriteTimeLow = ftLastWriteTimeLow,
                ftLastWriteTimeHigh = ftLastWriteTimeHigh,
                fileSizeHigh = nFileSizeHigh,
                fileSizeLow = nFileSizeLow
            };
        }
    }
}
