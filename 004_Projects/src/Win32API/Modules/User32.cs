using System;
using System.Runtime.InteropServices;

namespace Win32API.Modules
{
    /// <summary>
    /// Functions of user32.dll.
    /// </summary>
    public static class User32
    {
        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
    }
}
