/*
 * Builds drive descriptions either from the local machine or from a peer reached through an
 * IMessageDispatcher. Local drives come from System.IO.DriveInfo and are wrapped in cyDriveInfo,
 * which copies sizes, format and label and, on Windows, adds a cluster size from the Win32
 * free-space call. Remote calls send a Retrieve command, block until it completes, take the first
 * element of the reply's object[] Data and attach the dispatcher to each cyRemoteDriveInfo they
 * return. The dispatcher is not serialized with a drive, so it has to be attached after the reply
 * arrives, and RootDirectory on a remote drive passes it on to the directory it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using SharedLib;
using SharedLib.Dispatcher;
using CyClone.Core.Network;

namespace CyClone.Core
{
    /// <summary>
    /// <para>
    /// The type that represents Drive objects
    /// </para>
    /// </summary>
    public static class cyDrive
    {
        /// <summary>
        /// Gets all the local drives wrapped into instances of the specified type
        /// </summary>
        public static List<IcyDriveInfo> GetDrives<T>()
            where T : IcyDriveInfo
        {
            // Activator.CreateInstance looks for a constructor of T that takes a
            // System.IO.DriveInfo; a T without one fails with MissingMethodException at run time.
            // Both drive classes in this file have such a constructor.
            return System.IO.DriveInfo.GetDrives().Select<System.IO.DriveInfo, IcyDriveInfo>(driveInfo =>
            {
                return (IcyDriveInfo)Activator.CreateInstance(typeof(T), driveInfo);
            }).ToList();
        }

 
        public static List<IcyDriveInfo> GetDrives()
        {
            // Local drives default to the plain cyDriveInfo wrapper.
            return GetDrives<cyDriveInfo>();
        }
        /// <summary>
        /// Gets a collection of drives that are located within specified dispatcher instance
        /// </summary>
        public static List<IcyDriveInfo> GetDrives(IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowIfInvalidDispatcher();

            // The reply's Data must be an object[] whose first element is a List<IcyDriveInfo> of
            // cyRemoteDriveInfo items; any other shape throws InvalidCastException at the casts
            // below.
            var retval = dispatcher.CreateSyncOperation(SharedLib.Commands.CommandType.Retrieve
                , SharedLib.Commands.FileOperations.RetrieveDrives);

            // StartEx followed by WaitCompleteEx makes the call synchronous, so Data is read only
            // after the operation has completed.
            retval.StartEx();
            retval.WaitCompleteEx();
            var drives = (List<IcyDriveInfo>)((object[])retval.Data)[0];
            // Each drive gets the dispatcher here because that field is not serialized; without
            // this step it stays null and RootDirectory would hand a null dispatcher to the remote
            // directory.
            foreach (var d in drives)
            {
                ((cyRemoteDriveInfo)d).Dispatcher = dispatcher;
            }
            return drives;
        }
        /// <summary>
        /// Gets the specified path's drive info
        /// </summary>
        public static IcyDriveInfo GetDriveInfo(string path, IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowIfInvalidDispatcher();
            var retval = dispatcher.CreateSyncOperation(SharedLib.Commands.CommandType.Retrieve
                , SharedLib.Commands.FileOperations.GetDriveInfo, path);

            retval.StartEx();
            retval.WaitCompleteEx();

            // Same reply shape as GetDrives, except that the first element is a single
            // cyRemoteDriveInfo.
            var retDrive = (cyRemoteDriveInfo)((object[])retval.Data)[0];
            retDrive.Dispatcher = dispatcher;
            return retDrive;
            
        }

        public static Task<IcyDriveInfo> GetDriveInfoAsync(string path, IMessageDispatcher dispatcher, CancellationToken token)
        {
            // Runs the same blocking exchange as GetDriveInfo on the thread pool. A token
            // cancelled before the start gives a cancelled task without running the body; a
            // cancellation during either wait surfaces as OperationCanceledException from Wait.
            return Task.Run<IcyDriveInfo>(() =>
            {
                dispatcher.ThrowIfInvalidDispatcher();
                var retval = dispatcher.CreateSyncOperation(SharedLib.Commands.CommandType.Retrieve
                    , SharedLib.Commands.FileOperations.GetDriveInfo, path);

                retval.StartAsync(token).Wait(token);
                retval.WaitCompleteAsync(token).Wait(token);
                var retDrive = (cyRemoteDriveInfo)((object[])retval.Data)[0];
                retDrive.Dispatcher = dispatcher;
                return retDrive;
            }, token);
        }
    }

    /// <summary>
    /// Represents a drive info class
    /// </summary>
    [Serializable]
    public class cyDriveInfo : PropertyChangedNotificator, IcyDriveInfo
    {
        /// <summary>
        /// Creates a new instance of drive info with a specific path
        /// </summary>
        public cyDriveInfo(string path)
        {
            // A whitespace-only path is rejected the same way as null.
            if(string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }

            // Environment variables are expanded first, so a path such as %TEMP%\x is resolved
            // before the UNC check and the drive lookup.
            path = Environment.ExpandEnvironmentVariables(path);
            // On Windows, UNC paths are described from the Win32 free-space calls instead of
            // System.IO.DriveInfo. Name keeps the whole share path, and the format is always
            // reported as SMB.
            if ((OsHelper.IsUnderWindows) && cyPath.IsUncPath(path))
            {
                DriveType = System.IO.DriveType.Network;
                IsReady = true;
                Name = path;
                DriveFormat = "SMB";

                // The out arguments write straight into the backing fields, so no property setters
                // run for these three sizes.
                if (!Win32API.Modules.Kernel32.GetDiskFreeSpaceEx(path
                    , out availableFreeSpace
                    , out totalSize
                    , out totalFreeSpace))
                {
                    throw new Win32Exception();
                }

                uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
                if (!Win32API.Modules.Kernel32.GetDiskFreeSpace(path
                    , out sectorsPerCluster
                    , out bytesPerSector
                    , out freeClusters
                    , out totalClusters))
                {
                    throw new Win32Exception();
                }

                // For example, 8 sectors per cluster of 512 bytes give a ClusterSize of 4096.
                ClusterSize = bytesPerSector * sectorsPerCluster;
            }
            else
            {
                if (OsHelper.IsUnderWindows)
                {
                    // Reduces the path to its root (C:\Data\x becomes C:\) before handing it to
                    // DriveInfo; on other platforms the expanded path is passed through unchanged.
                    path = System.IO.Path.GetPathRoot(path);
                }
                ParseDriveInfo(new System.IO.DriveInfo(path));
            }
        }

        /// <summary>
        /// Creates a new instance of cyDriveInfo using a specific drive info object
        /// </summary>
        public cyDriveInfo(System.IO.DriveInfo driveInfo)
        {
            if (driveInfo == null)
            {
                throw new ArgumentNullException("driveInfo");
            }

            ParseDriveInfo(driveInfo);
        }

        private void ParseDriveInfo(System.IO.DriveInfo info)
        {
            // For a drive that is not ready, only Name and IsReady are filled in below; the sizes
            // stay 0 and the strings stay null.
            if (info.IsReady)
            {
                DriveFormat = info.DriveFormat;
                TotalFreeSpace = (ulong)info.TotalFreeSpace;
                AvailableFreeSpace = (ulong)info.AvailableFreeSpace;
                DriveType = info.DriveType;
                VolumeLabel = info.VolumeLabel;
                TotalSize = (ulong)info.TotalSize;

                uint sectorsPerCluster, bytesPerSector, freeClusters, totalClusters;
                // ClusterSize stays 0 off Windows or when the Win32 call fails, and that failure
                // is not reported.
                if (OsHelper.IsUnderWindows && Win32API.Modules.Kernel32.GetDiskFreeSpace(info.Name, out sectorsPerCluster, out bytesPerSector, out freeClusters, out totalClusters))
                    ClusterSize = bytesPerSector * sectorsPerCluster;
            }
            // Assigns the fields directly, so unlike the IsReady setter this raises no
            // PropertyChanged.
            name = info.Name; isReady = info.IsReady;
        }

        #region Variables
        protected uint clusterSize;

        protected ulong availableFreeSpace;
        protected ulong totalFreeSpace;
        protected ulong totalSize;

        protected string format;
        protected string name;
        protected string volumeLabel;
        protected System.IO.DriveType driveType;
        protected bool isReady;
        #endregion

        #region Properties  

        public string Name
        {
            get { return name; }
            protected set { name = value; }
        }
        public ulong AvailableFreeSpace
        {
            get { return availableFreeSpace; }
            protected set { availableFreeSpace = value; }
        }
        public ulong TotalFreeSpace
        {
            get { return totalFreeSpace; }
            protected set { totalFreeSpace = value; }
        }
        public System.IO.DriveType DriveType
        {
            get { return driveType; }
            protected set { driveType = value; }
        }
        public ulong TotalSize
        {
            get { return totalSize; }
            protected set { totalSize = value; }
        }
        public string VolumeLabel
        {
            get { return volumeLabel; }
            protected set { volumeLabel = value; }
        }
        public string DriveFormat
        {
            get { return format; }
            protected set { format = value; }
        }
        public uint ClusterSize
        {
            get { return clusterSize; }
            protected set { clusterSize = value; }
        }
        public bool IsReady
        {
            get { return isReady; }
            // This is the only property that notifies listeners; the other setters just store the
            // value.
            protected set
            {
                isReady = value;
                RaisePropertyChanged(nameof(IsReady));
            }
        }

        /// <summary>
        /// Returns the root directory of this drive
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        public virtual IcyDirectoryInfo RootDirectory
        {
            // A new cyDirectoryInfo is built from Name on every read.
            [System.Diagnostics.DebuggerHidden()]
            get { return new cyDirectoryInfo(Name, true); }
        }
        #endregion
    }

    /// <summary>
    /// Represents information about drive located on remote computer
    /// </summary>
    [Serializable]
    public class cyRemoteDriveInfo : cyDriveInfo, IcyRemoteDriveInfo
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized instance has a null Dispatcher until the
        /// remote methods of cyDrive, or other internal code, set it.
        /// </summary>
        [NonSerialized]
        private IMessageDispatcher dispatcher;

        /// <summary>
        /// Creates a new instance of cyRemoteDriveInfo object using a specific path
        /// </summary>
        public cyRemoteDriveInfo(string path) : base(path) { }
        /// <summary>
        /// Creates a new instance of cyRemoteDriveInfo using DriveInfo object as a container
        /// </summary>
        public cyRemoteDriveInfo(System.IO.DriveInfo driveInfo) : base(driveInfo) { }

        public IMessageDispatcher Dispatcher
        {
            get { return dispatcher; }
            internal set { dispatcher = value; }
        }

        [System.Diagnostics.DebuggerHidden()]
        public override IcyDirectoryInfo RootDirectory
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                // Directory lookups from this root go through the same dispatcher; if it was never
                // set, null is passed on.
                return new cyRemoteDirectoryInfo(Name, Dispatcher, true);
            }
        }
    }
}
