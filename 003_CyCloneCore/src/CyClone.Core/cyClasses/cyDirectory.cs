using System;
using System.IO;
using System.Threading.Tasks;
using CoreLib.Threading;
using SharedLib.Commands;
using SharedLib.Dispatcher;

namespace CyClone.Core
{
    /// <summary>
    /// Directory operations, local and remote.
    /// </summary>
    public static class cyDirectory
    {
        private const int RetryWait = 500;

        /// <summary>
        /// Creates the directory and its missing parents.
        /// </summary>
        public static void Create(string path)
        {
            Directory.CreateDirectory(cyPath.PlatformNormalize(path));
        }

        /// <summary>
        /// Removes the directory, retrying while it is in use.
        /// </summary>
        /// <param name="path">Directory to remove.</param>
        /// <param name="recursive">Whether to remove its contents too.</param>
        /// <param name="retries">How many times to retry after a failed attempt.</param>
        /// <param name="abortHandle">Stops the retries when aborted, may be null.</param>
        public static void RemoveDirectory(string path, bool recursive, int retries, IAbortHandle abortHandle)
        {
            path = cyPath.PlatformNormalize(path);
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    Directory.Delete(path, recursive);
                    return;
                }
                catch (IOException) when (attempt < retries && !AbortHandle.AbortWait(RetryWait, RetryWait / 5, abortHandle))
                {
                }
            }
        }

        /// <summary>
        /// Returns the paths of the files and directories in the directory that match the search pattern.
        /// </summary>
        public static string[] GetFileSystemEntries(string path, string searchPattern)
        {
            return Directory.GetFileSystemEntries(cyPath.PlatformNormalize(path), searchPattern);
        }

        #region Remote variants

        /// <summary>
        /// Creates the directory and its missing parents on the host of the dispatcher.
        /// </summary>
        public static void Create(string path, IMessageDispatcher dispatcher)
        {
            var operation = dispatcher.CreateSyncOperation(CommandType.Retrieve, FileOperations.CreateDirectory, path);
            operation.StartEx();
            operation.WaitCompleteEx();
        }

        /// <summary>
        /// Removes the directory on the host of the dispatcher.
        /// </summary>
        public static void RemoveDirectory(string path, bool recursive, IMessageDispatcher dispatcher)
        {
            var operation = dispatcher.CreateSyncOperation(CommandType.Retrieve, FileOperations.DeleteDirectory, path, recursive);
            operation.StartEx();
            operation.WaitCompleteEx();
        }

        /// <summary>
        /// Returns whether the directory exists on the host of the dispatcher.
        /// </summary>
        public static bool Exists(string path, IMessageDispatcher dispatcher)
        {
            return new cyRemoteDirectoryInfo(path, dispatcher, true).Exists;
        }

        public static Task<bool> ExistsAsync(string path, IMessageDispatcher dispatcher)
        {
            return Task.Run(() => Exists(path, dispatcher));
        }

        #endregion
    }
}
