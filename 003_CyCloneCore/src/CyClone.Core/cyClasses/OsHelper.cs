using System;

namespace CyClone.Core
{
    /// <summary>
    /// Facts about the operating system the library runs on.
    /// </summary>
    public static class OsHelper
    {
        /// <summary>
        /// Gets whether the library runs under Windows.
        /// </summary>
        public static bool IsUnderWindows { get; } = Environment.OSVersion.Platform == PlatformID.Win32NT;
    }
}
