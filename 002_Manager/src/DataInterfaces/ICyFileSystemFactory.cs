using System.Threading.Tasks;
using CyClone.Core;
using SharedLib.Dispatcher;

namespace DataInterfaces
{
    /// <summary>
    /// Makes file and directory objects of a host's file system, reached through its dispatcher.
    /// </summary>
    public interface ICyFileSystemFactory
    {
        IcyFileInfo GetFile(string path, IMessageDispatcher dispatcher);

        Task<IcyFileInfo> GetFileAsync(string path, IMessageDispatcher dispatcher);

        bool FileExists(string path, IMessageDispatcher dispatcher);

        Task<bool> FileExistsAsync(string path, IMessageDispatcher dispatcher);

        IcyDirectoryInfo GetDirectory(string path, IMessageDispatcher dispatcher);

        Task<IcyDirectoryInfo> GetDirectoryAsync(string path, IMessageDispatcher dispatcher);

        bool DirectoryExists(string path, IMessageDispatcher dispatcher);

        Task<bool> DirectoryExistsAsync(string path, IMessageDispatcher dispatcher);
    }
}
