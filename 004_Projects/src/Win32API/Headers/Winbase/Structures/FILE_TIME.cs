using System.Runtime.InteropServices;

namespace Win32API.Headers.Winbase.Structures
{
    /// <summary>
    /// A 64-bit file time split into two 32-bit words (FILETIME).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FILE_TIME
    {
        public uint ftTimeLow;
        public uint ftTimeHigh;

        /// <summary>
        /// Creates the structure from a file time value.
        /// </summary>
        public FILE_TIME(long fileTime)
        {
            ftTimeLow = (uint)(fileTime & 0xFFFFFFFF);
            ftTimeHigh = (uint)(fileTime >> 32);
        }
    }
}
