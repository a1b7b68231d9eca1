using System.IO;

namespace CyClone.Core
{
    /// <summary>
    /// A drive, local or remote.
    /// </summary>
    public interface IcyDriveInfo
    {
        bool IsReady { get; }

        DriveType DriveType { get; }

        ulong AvailableFreeSpace { get; }
    }
}
