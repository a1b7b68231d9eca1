namespace CyClone.Core
{
    /// <summary>
    /// A file on a remote host.
    /// </summary>
    public interface IcyRemoteFileInfo : IcyFileInfo, IcyRemoteFileSystemInfo
    {
    }
}
