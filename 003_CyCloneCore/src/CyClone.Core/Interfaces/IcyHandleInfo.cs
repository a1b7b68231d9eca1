using System.IO;

namespace CyClone.Core
{
    /// <summary>
    /// A file opened on behalf of a remote peer.
    /// </summary>
    public interface IcyHandleInfo
    {
        FileStream FileStream { get; }

        bool IsAsync { get; }

        /// <summary>
        /// Gets the number by which the peer names the handle.
        /// </summary>
        int SystemPointer { get; }

        void Close();
    }
}
