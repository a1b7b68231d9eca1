using System;
using System.ComponentModel;
using System.IO;
using Win32API.Modules;

namespace CyClone.Core
{
    /// <summary>
    /// Links that make a path stand for another file or directory.
    /// </summary>
    public static class JunctionPoint
    {
        private const int SYMBOLIC_LINK_FLAG_DIRECTORY = 0x1;

        /// <summary>
        /// Creates a link at the junction point to the target, as a symbolic link.
        /// </summary>
        public static void Create(string junctionPoint, string targetDir, bool isDirectory)
        {
            if (!OsHelper.IsUnderWindows)
                throw new PlatformNotSupportedException("Junction points are created only under Windows.");

            if (!Kernel32.CreateSymbolicLink(cyPath.PlatformNormalize(junctionPoint), cyPath.PlatformNormalize(targetDir), isDirectory ? SYMBOLIC_LINK_FLAG_DIRECTORY : 0))
                throw new Win32Exception();
        }

        /// <summary>
        /// Removes the link, leaving its target in place.
        /// </summary>
        public static void Delete(string junctionPoint)
        {
            if (!Exists(junctionPoint))
                throw new IOException("The path is not a junction point.");

            junctionPoint = cyPath.PlatformNormalize(junctionPoint);
            if (Directory.Exists(junctionPoint))
                Directory.Delete(junctionPoint);
            else
                File.Delete(junctionPoint);
        }

        /// <summary>
        /// Returns whether the path is a link.
        /// </summary>
        public static bool Exists(string path)
        {
            path = cyPath.PlatformNormalize(path);
            return (File.Exists(path) || Directory.Exists(path)) && File.GetAttributes(path).HasFlag(FileAttributes.ReparsePoint);
        }
    }
}
