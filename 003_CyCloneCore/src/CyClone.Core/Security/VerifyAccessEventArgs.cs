using System;
using System.IO;
using SharedLib.Dispatcher;

namespace CyClone.Security
{
    /// <summary>
    /// Handles the result of an access verification.
    /// </summary>
    public delegate void VerifyAccessDelegate(object sender, VerifyAccessEventArgs e);

    /// <summary>
    /// An access verification of a peer to a path, and its result.
    /// </summary>
    public class VerifyAccessEventArgs : EventArgs
    {
        public VerifyAccessEventArgs(string path, IMessageDispatcher dispatcher, FileAccess access, FileMode mode, bool success)
        {
            Path = path;
            Dispatcher = dispatcher;
            Access = access;
            Mode = mode;
            Success = success;
        }

        public string Path { get; }

        /// <summary>
        /// Gets the dispatcher of the peer asking for access.
        /// </summary>
        public IMessageDispatcher Dispatcher { get; }

        public FileAccess Access { get; }

        public FileMode Mode { get; }

        /// <summary>
        /// Gets whether access was granted.
        /// </summary>
        public bool Success { get; }
    }
}
