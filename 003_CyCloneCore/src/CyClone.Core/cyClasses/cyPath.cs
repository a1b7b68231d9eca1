using System;

namespace CyClone.Core
{
    /// <summary>
    /// Path helpers that know Windows extended-length paths and both separators.
    /// </summary>
    public static class cyPath
    {
        private const string ExtendedPrefix = @"\\?\";
        private const string ExtendedUncPrefix = @"\\?\UNC\";
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>
        /// Returns the directory part of the path, or an empty string when it has none.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            var index = path.TrimEnd(Separators).LastIndexOfAny(Separators);
            if (index < 0)
                return string.Empty;

            // keep the separator of a root ("/", "C:\")
            return index == 0 || path[index - 1] == ':' ? path.Substring(0, index + 1) : path.Substring(0, index);
        }

        /// <summary>
        /// Returns whether the path names a network share (\\server\share).
        /// </summary>
        public static bool IsUncPath(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            return path.StartsWith(ExtendedUncPrefix, StringComparison.OrdinalIgnoreCase)
                || (path.StartsWith(@"\\", StringComparison.Ordinal) && !path.StartsWith(ExtendedPrefix, StringComparison.Ordinal));
        }

        /// <summary>
        /// Returns the Windows extended-length form of the path (\\?\C:\… or \\?\UNC\server\share\…).
        /// </summary>
        public static string ToUNCPath(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (path.StartsWith(ExtendedPrefix, StringComparison.Ordinal))
                return path;

            return path.StartsWith(@"\\", StringComparison.Ordinal) ? ExtendedUncPrefix + path.Substring(2) : ExtendedPrefix + path;
        }

        /// <summary>
        /// Returns the extended-length form of the path under Windows; other systems have no such form and get the path as is.
        /// </summary>
        public static string GetUNCExtendedPath(string path)
        {
            return OsHelper.IsUnderWindows ? ToUNCPath(path) : path;
        }

        /// <summary>
        /// Returns the path in the form the local system takes: as is under Windows, elsewhere without the
        /// extended-length prefix and with '/' separators.
        /// </summary>
        public static string PlatformNormalize(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (OsHelper.IsUnderWindows)
                return path;

            if (path.StartsWith(ExtendedUncPrefix, StringComparison.OrdinalIgnoreCase))
                path = @"\\" + path.Substring(ExtendedUncPrefix.Length);
            else if (path.StartsWith(ExtendedPrefix, StringComparison.Ordinal))
                path = path.Substring(ExtendedPrefix.Length);

            return path.Replace('\\', '/');
        }
    }
}
