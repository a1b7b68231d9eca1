using SharedLib.Dispatcher;

namespace CyClone.Core
{
    /// <summary>
    /// An entry on a remote host reached through a message dispatcher.
    /// </summary>
    public interface IcyRemoteFileSystemInfo
    {
        IMessageDispatcher Dispatcher { get; }
    }
}
