using System.Runtime.InteropServices;

namespace Win32API.Headers.Winbase.Structures
{
    /// <summary>
    /// A 64-bit number overlaid with its low and high 32-bit words.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct LongUintUnion
    {
        [FieldOffset(0)]
        public long Number;
        [FieldOffset(0)]
        public uint Low;
        [FieldOffset(4)]
        public uint High;
    }
}
