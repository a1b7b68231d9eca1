namespace CyClone.Core
{
    /// <summary>
    /// A stream over a file on a remote host.
    /// </summary>
    public interface IcyRemoteFileStream
    {
    }
}
