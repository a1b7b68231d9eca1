/*
 * Wraps a path and a message dispatcher in cyRemoteFileInfo or cyRemoteDirectoryInfo objects, and
 * forwards existence checks to cyFile and cyDirectory with the same dispatcher. The Get...Async
 * methods run the synchronous construction through Task.Run. The Exists...Async methods return the
 * library's own async calls directly.
 */
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using SharedLib.Dispatcher;
using CyClone.Core;
using ServerService;
using DataInterfaces;
using System.Windows;

namespace Manager.Services
{
    [Export(typeof(ICyFileSystemFactory))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CyFileSystemFactory : ICyFileSystemFactory
    {
        public IcyFileInfo GetFile(string path, IMessageDispatcher dispatcher)
        {
            return new cyRemoteFileInfo(path, dispatcher, true);
        }

        /// <summary>
        /// Task.Run keeps whatever work the constructor does off the calling thread. An exception
        /// from that construction surfaces through the returned task.
        /// </summary>
        public Task<IcyFileInfo> GetFileAsync(string path, IMessageDispatcher dispatcher)
        {
            return Task.Run(() => GetFile(path, dispatcher));
        }

        public bool FileExists(string path, IMessageDispatcher dispatcher)
        {
            return cyFile.Exists(path, dispatcher);
        }

        /// <summary>
        /// The returned task comes directly from cyFile.ExistsAsync, with no extra thread hop.
        /// </summary>
        public Task<bool> FileExistsAsync(string path, IMessageDispatcher dispatcher)
        {
            return cyFile.ExistsAsync(path, dispatcher);
        }

        public IcyDirectoryInfo GetDirectory(string path, IMessageDispatcher dispatcher)
        {
            return new cyRemoteDirectoryInfo(path, dispatcher, true);
        }

        /// <summary>
        /// This mirrors GetFileAsync: the directory object is built on a thread-pool thread.
        /// </summary>
        public Task<IcyDirectoryInfo> GetDirectoryAsync(string path, IMessageDispatcher dispatcher)
        {
            return Task.Run(() => GetDirectory(path, dispatcher));
        }

        public bool DirectoryExists(string path, IMessageDispatcher dispatcher)
        {
            return cyDirectory.Exists(path, dispatcher);
        }

        public Task<bool> DirectoryExistsAsync(string path, IMessageDispatcher dispatcher)
        {
            return cyDirectory.ExistsAsync(path, dispatcher);
        }

    }
}
