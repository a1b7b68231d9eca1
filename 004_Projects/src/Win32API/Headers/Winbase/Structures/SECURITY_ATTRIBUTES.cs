using System;
using System.Runtime.InteropServices;

namespace Win32API.Headers.Winbase.Structures
{
    /// <summary>
    /// Security descriptor and inheritance of a new handle (SECURITY_ATTRIBUTES).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SECURITY_ATTRIBUTES
    {
        public int nLength = Marshal.SizeOf(typeof(SECURITY_ATTRIBUTES));
        public IntPtr lpSecurityDescriptor;
        public bool bInheritHandle;
    }
}
