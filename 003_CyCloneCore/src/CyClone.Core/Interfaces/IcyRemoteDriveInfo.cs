namespace CyClone.Core
{
    /// <summary>
    /// A drive on a remote host.
    /// </summary>
    public interface IcyRemoteDriveInfo : IcyDriveInfo
    {
    }
}
