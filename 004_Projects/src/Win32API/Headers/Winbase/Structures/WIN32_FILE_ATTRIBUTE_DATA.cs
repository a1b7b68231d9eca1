using System;
using System.Runtime.InteropServices;

namespace Win32API.Headers.Winbase.Structures
{
    /// <summary>
    /// Attribute information of a file or directory (WIN32_FILE_ATTRIBUTE_DATA).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WIN32_FILE_ATTRIBUTE_DATA
    {
        public uint fileAttributes;
        public uint ftCreationTimeLow;
        public uint ftCreationTimeHigh;
        public uint ftLastAccessTimeLow;
        public uint ftLastAccessTimeHigh;
        public uint ftLastWriteTimeLow;
        public uint ftLastWriteTimeHigh;
        public uint fileSizeHigh;
        public uint fileSizeLow;
    }
}
