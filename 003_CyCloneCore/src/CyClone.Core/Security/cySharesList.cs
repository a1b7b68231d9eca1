using CoreLib.Diagnostics;
using SharedLib.Dispatcher;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CyClone;
using CyClone.Core;

namespace CyClone.Security
{
    public class cySharesList
    {
        #region Fields
        readonly object OP_LOCK = new object();
        Dictionary<int, string> _shares;
        Dictionary<int, cyAccessList> _mappings;
        int pathInternalId = 1;
        #endregion

        #region Events
        public event VerifyAccessDelegate OnVerifyAccess;
        #endregion

        #region Properties
        public Dictionary<int, string> Shares
        {
            get
            {
                lock (OP_LOCK)
                {
                    return InternalShares.ToDictionary(row => row.Key, row => row.Value);
                }
            }
        }
        Dictionary<int, string> InternalShares
        {
            get
            {
                if (_shares == null)
                {
                    _shares = new Dictionary<int, string>();
                }
                return _shares;
            }
        }
        Dictionary<int, cyAccessList> Mappings
        {
            get
            {
                if (_mappings == null)
                {
                    _mappings = new Dictionary<int, cyAccessList>();
                }
                return _mappings;
            }
        }
        #endregion

        #region Methods
        public int Add(string path, cyAccessList accessList)
        {
            lock (OP_LOCK)
            {
                // get next share id
                int shareId = GetIdForPath();
                // add record
                InternalShares.Add(shareId, path);
                // add mapping
                Mappings.Add(shareId, accessList);
                return shareId;
            }
        }
        public bool Update(int shareId, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }
            lock (OP_LOCK)
            {
                if (InternalShares.ContainsKey(shareId))
                {
                    // update share path
                    InternalShares[shareId] = path;
                }
                else
                {
                    return false;
                }
                return true;
            }
        }
        public void Remove(int shareId)
        {
            lock (OP_LOCK)
            {
                if (HasShareId(shareId))
                {
                    InternalShares.Remove(shareId);
                    Mappings.Remove(shareId);
                }
                else
                {
                    throw new ArgumentException("Specified share id not found", "ShareId");
                }
            }
        }
        public void Remove(string sharePath)
        {
            lock (OP_LOCK)
            {
                //find all path by sharepath
                foreach (var shareId in GetShareIds(sharePath).ToList())
                {
                    this.Remove(shareId);
                }
            }
        }
        public void Clear()
        {
            lock (OP_LOCK)
            {
                InternalShares.Clear();
                Mappings.Clear();
            }
        }
        public void VerifyAccess(string fileName, FileAccess access, IMessageDispatcher dispatcher, FileMode mode = FileMode.Open)
        {
            var verificationResult = false;

            var isWritable = (access & FileAccess.Write) == FileAccess.Write;
            var accessModeIncludesWrite = mode == FileMode.Create || mode == FileMode.CreateNew || mode == FileMode.Append || mode == FileMode.OpenOrCreate || mode == FileMode.Truncate;

            if (isWritable || accessModeIncludesWrite)
            {
                access = FileAccess.ReadWrite;
            }
            else
            {
                access = FileAccess.Read;
            }
            var uncExPath = NormalizePath(Environment.ExpandEnvironmentVariables(cyPath.GetUNCExtendedPath(fileName)));

            if (!Path.IsPathRooted(Environment.ExpandEnvironmentVariables(fileName)) && !uncExPath.StartsWith(@"UNC\", StringComparison.OrdinalIgnoreCase))
            {
                fileName = Path.Combine(Environment.CurrentDirectory, fileName);
                uncExPath = NormalizePath(Environment.ExpandEnvironmentVariables(cyPath.GetUNCExtendedPath(fileName)));
            }
            lock (OP_LOCK)
            {
                foreach (var kv_share in this.InternalShares)
                {
                    var uncExSharePath = NormalizePath(Environment.ExpandEnvironmentVariables(cyPath.GetUNCExtendedPath(kv_share.Value)));
                    var share_access = this.Mappings[kv_share.Key];

                    if (IsWithinShare(uncExPath, uncExSharePath) || kv_share.Value == "*")
                    {
                        if (share_access.AllowAny || share_access.Contains(dispatcher))
                        {
                            if (share_access.Access.HasFlag(access))
                            {
                                verificationResult = true;
                                break;
                            }
                        }
                    }
                }
            }
            RaiseVerifyAccessRequestEvent(fileName, access, mode, dispatcher, verificationResult);
            if (!verificationResult)
            {
                throw new UnauthorizedAccessException("Access denied.", new Win32Exception(5));
            }
        }
        public cyAccessList GetAccessList(int shareId)
        {
            lock (OP_LOCK)
            {
                return Mappings[shareId];
            }
        }
        public void SetAccessList(int shareId, cyAccessList accessList)
        {
            lock (OP_LOCK)
            {
                Mappings[shareId] = accessList;
            }
        }
        public bool HasShareId(int shareId)
        {
            lock (OP_LOCK)
            {
                return InternalShares.ContainsKey(shareId);
            }
        }
        /// <summary>
        /// Get share id for specified path
        /// </summary>
        /// <param name="path">Share path</param>
        public int GetShareId(string path)
        {
            lock (OP_LOCK)
            {
                foreach (var row in InternalShares)
                {
                    if (string.Compare(path, row.Value, true) == 0)
                    {
                        return row.Key;
                    }
                }
                throw new ArgumentException("Specifed share not found", "Path");
            }
        }
        /// <summary>
        /// Checks whether path already mapped.
        /// </summary>
        public bool IsPathPresent(string path)
        {
            lock (OP_LOCK)
            {
                return GetShareIds(path).Count() > 0;
            }
        }
        #endregion

        #region Private Helper Methods
        private int GetIdForPath()
        {
            return this.pathInternalId++;
        }
        private static string NormalizePath(string path)
        {
            var segments = new List<string>();
            var rootLength = 0;
            foreach (var part in path.Split('\\', '/'))
            {
                if (segments.Count == rootLength)
                {
                    var allEmpty = segments.TrueForAll(s => s.Length == 0);
                    var isRoot = (part.Length == 0 && allEmpty)
                        || ((part == "?" || part == ".") && segments.Count > 0 && allEmpty)
                        || part.EndsWith(":", StringComparison.Ordinal)
                        || (part.Equals("UNC", StringComparison.OrdinalIgnoreCase) && segments.Count > 0 && segments[segments.Count - 1] == "?");
                    if (isRoot)
                    {
                        segments.Add(part);
                        rootLength++;
                        continue;
                    }
                }
                if (part.Length == 0 || part == ".")
                {
                    continue;
                }
                if (part == "..")
                {
                    if (segments.Count > rootLength && segments[segments.Count - 1] != "..")
                    {
                        segments.RemoveAt(segments.Count - 1);
                    }
                    else if (rootLength == 0)
                    {
                        segments.Add(part);
                    }
                    continue;
                }
                segments.Add(part);
            }
            return string.Join("\\", segments);
        }
        private static bool IsWithinShare(string path, string sharePath)
        {
            if (string.Equals(path, sharePath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var prefix = sharePath.EndsWith("\\", StringComparison.Ordinal) ? sharePath : sharePath + "\\";
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
        private IEnumerable<int> GetShareIds(string sharePath)
        {
            lock (OP_LOCK)
            {
                return InternalShares.Where((sh) => { return string.Compare(sh.Value, sharePath, true) == 0; }).Select((sh) => { return sh.Key; });
            }
        }
        void RaiseVerifyAccessRequestEvent(string path, FileAccess access, FileMode mode, IMessageDispatcher dispatcher, bool success = true)
        {
            var handler = OnVerifyAccess;
            if (handler != null)
            {
                var eventArgs = new VerifyAccessEventArgs(path, dispatcher, access, mode, success);

                foreach (VerifyAccessDelegate listener in handler.GetInvocationList())
                {
                    Task.Run(() => listener(this, eventArgs)).ContinueWith((t) =>
                    {
                        if (t.IsFaulted)
                        {
                            TraceWriter.WriteLine("cyClone:OnVerifyAccess event handler error", t.Exception);
                        }
                    }, TaskContinuationOptions.OnlyOnFaulted).ConfigureAwait(false);
                }
            }
        }
        #endregion
    }
}
