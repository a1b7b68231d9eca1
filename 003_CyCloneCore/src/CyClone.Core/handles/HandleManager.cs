using System;
using System.Collections.Generic;
using System.IO;
using CyClone.Security;
using SharedLib.Dispatcher;

namespace CyClone.Core
{
    /// <summary>
    /// Files opened on behalf of remote peers, named by their system pointer, and the shares that peers may reach.
    /// </summary>
    public static class HandleManager
    {
        private static readonly Dictionary<int, cyHandleInfo> handles = new Dictionary<int, cyHandleInfo>();

        /// <summary>
        /// Gets the shares that remote peers may access.
        /// </summary>
        public static cySharesList SharesList { get; } = new cySharesList();

        /// <summary>
        /// Opens a file for the peer of the dispatcher once the shares allow it.
        /// </summary>
        public static IcyHandleInfo Open(string fileName, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options, IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();
            SharesList.VerifyAccess(fileName, access, dispatcher, mode);

            var info = new cyHandleInfo(fileName, cyFile.Open(fileName, mode, access, share, options, bufferSize), (uint)access, options, dispatcher);
            lock (handles)
            {
                handles.Add(info.SystemPointer, info);
            }
            return info;
        }

        /// <summary>
        /// Returns a file that the peer of the dispatcher has opened.
        /// </summary>
        public static IcyHandleInfo Open(int pointer, IMessageDispatcher dispatcher)
        {
            lock (handles)
            {
                if (handles.TryGetValue(pointer, out cyHandleInfo info) && info.Dispatcher == dispatcher)
                    return info;
            }
            throw new ArgumentException("The handle is not open for this peer.", nameof(pointer));
        }

        /// <summary>
        /// Closes a file that the peer of the dispatcher has opened.
        /// </summary>
        public static void Close(int pointer, IMessageDispatcher dispatcher)
        {
            IcyHandleInfo info = Open(pointer, dispatcher);
            lock (handles)
            {
                handles.Remove(pointer);
            }
            info.Close();
        }
    }
}
