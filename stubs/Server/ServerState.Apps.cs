// Stand-in of the Welvinex server: the application catalogue, and the file operations and registry imports of a deployment
// relayed to the stand-in hosts, each a folder of the settings that stands for the host's disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CyClone;
using CyClone.Core;
using CyClone.Operations;
using CyClone.Security;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Handlers

        private void AddAppHandlers()
        {
            On(ManagerToServiceOpType.AppAdd, (manager, args) => StoreApp((App)args[0]));
            On(ManagerToServiceOpType.AppUpdateEntity, (manager, args) => StoreApp((App)args[0]));
        }

        #endregion

        #region Apps

        /// <summary>
        /// Stores the app with everything it holds, giving the new entities of its graph their ids; a shared deployment,
        /// license or personal file is stored once for all the executables that use it.
        /// </summary>
        private App StoreApp(App app)
        {
            var isNew = app.Id == 0;
            Store(app);
            if (app.Image != null)
            {
                app.Image.Id = app.Id;
            }

            foreach (var link in app.AppLinks)
            {
                link.AppId = app.Id;
                Store(link);
            }

            foreach (var exe in app.AppExes)
            {
                exe.AppId = app.Id;
                Store(exe);
                foreach (var item in exe.MaxUsers.Cast<EntityBase>().Concat(exe.AppExeCdImages).Concat(exe.Tasks))
                {
                    Store(ToExe(item, exe));
                }

                foreach (var link in exe.Deployments)
                {
                    link.DeploymentId = link.Deployment != null ? Store(link.Deployment).Id : link.DeploymentId;
                }

                foreach (var link in exe.PersonalFiles)
                {
                    link.PersonalFileId = link.PersonalFile != null ? Store(link.PersonalFile).Id : link.PersonalFileId;
                }

                foreach (var link in exe.Licenses)
                {
                    if (link.License == null)
                    {
                        continue;
                    }

                    link.LicenseId = Store(link.License).Id;
                    foreach (var key in link.License.LicenseKeys)
                    {
                        key.LicenseId = link.LicenseId;
                        Store(key);
                    }
                }

                foreach (var link in exe.Deployments.Cast<EntityBase>().Concat(exe.PersonalFiles).Concat(exe.Licenses))
                {
                    Store(ToExe(link, exe));
                }

                exe.DefaultDeploymentId = exe.DefaultDeployment != null ? Store(exe.DefaultDeployment).Id : exe.DefaultDeploymentId;
            }

            if (!isNew)
            {
                Changed(typeof(App), EntityEventType.Updated, app);
            }

            return app;
        }

        /// <summary>
        /// Gets the stored app with its links to enterprises, deployments, personal files, licenses and tasks pointed at
        /// the stored entities; a link whose entity was removed is dropped.
        /// </summary>
        private App Graph(int id)
        {
            var app = Get<App>(id);
            app.Publisher = app.PublisherId.HasValue ? Find<AppEnterprise>(app.PublisherId.Value) : null;
            app.PublisherId = app.Publisher?.Id;
            app.Developer = app.DeveloperId.HasValue ? Find<AppEnterprise>(app.DeveloperId.Value) : null;
            app.DeveloperId = app.Developer?.Id;
            foreach (var exe in app.AppExes)
            {
                exe.DefaultDeployment = exe.DefaultDeploymentId.HasValue ? Find<Deployment>(exe.DefaultDeploymentId.Value) : null;
                exe.DefaultDeploymentId = exe.DefaultDeployment?.Id;
                Relink(exe.Deployments, x => x.Deployment = Find<Deployment>(x.DeploymentId));
                Relink(exe.PersonalFiles, x => x.PersonalFile = Find<PersonalFile>(x.PersonalFileId));
                Relink(exe.Licenses, x => x.License = Find<License>(x.LicenseId));
                Relink(exe.Tasks, x => x.TaskBase = Find<TaskBase>(x.TaskBaseId));
            }

            return app;
        }

        private static void Relink<T>(ISet<T> links, Func<T, object> relink)
        {
            foreach (var link in links.Where(x => relink(x) == null).ToList())
            {
                links.Remove(link);
            }
        }

        private static EntityBase ToExe(EntityBase item, AppExe exe)
        {
            item.GetType().GetProperty(nameof(AppExeTask.AppExeId)).SetValue(item, exe.Id);
            return item;
        }

        /// <summary>
        /// Adds the entity when it has no id yet, else replaces the stored one.
        /// </summary>
        private T Store<T>(T entity) where T : EntityBase
        {
            var type = entity.GetType();
            if (entity.Id == 0)
            {
                Add(type, entity);
                Changed(type, EntityEventType.Added, entity);
            }
            else
            {
                Items(type)[entity.Id] = entity;
            }

            return entity;
        }

        #endregion

        #region Host disks

        /// <summary>
        /// Gets the folder that stands for the disk of the connected host reached by the dispatcher id, and gives its
        /// shares to the hosts' file service; a host without a folder in the settings is refused.
        /// </summary>
        private HostDisk DiskOf(int dispatcherId)
        {
            var host = Find<Host>(dispatcherId);
            var connected = host != null && hostStates.TryGetValue(host.Id, out var state) && state.TryGetValue(HostPropertyType.IsConnected, out var value) && (bool)value;
            var disk = connected ? server.Settings.HostDisks.FirstOrDefault(x => string.Equals(x.Host, host.Name, StringComparison.OrdinalIgnoreCase)) : null;
            if (disk == null)
            {
                throw new InvalidOperationException("No host disk is connected with the dispatcher id.");
            }

            foreach (var share in disk.Shares.Select(disk.Map).Where(x => !HandleManager.SharesList.IsPathPresent(x)))
            {
                HandleManager.SharesList.Add(share, new cyAccessList { Access = FileAccess.ReadWrite, AllowAny = true });
            }

            return disk;
        }

        /// <summary>
        /// Hands the file operations addressed to a host's dispatcher to the host file service of CyClone, on the host's
        /// folder: the host paths they name are mapped into it; a registry import is kept in that folder. Multicast is refused,
        /// as it would send packets off the machine.
        /// </summary>
        public sealed class HostFileParser : CommandParserBase
        {
            private readonly ServerState state;

            public HostFileParser(ServerState state)
            {
                this.state = state;
            }

            public override bool TryParse(IDispatcherCommand cmd)
            {
                var args = cmd.ParamsArray;
                if (cmd.DestinationId != 0 && cmd.Type == CommandType.SystemOperation && args.FirstOrDefault() is SystemManagement.RegistryImport)
                {
                    lock (state)
                    {
                        cmd.Operation = new RegistryImportOperation(cmd, state.DiskOf(cmd.DestinationId));
                    }

                    return true;
                }

                var index = args.Length > 1 && args[0] is int ? 1 : 0;
                if (cmd.DestinationId == 0 || args.Length <= index || !(args[index] is FileOperations type))
                {
                    return false;
                }

                HostDisk disk;
                lock (state)
                {
                    disk = state.DiskOf(cmd.DestinationId);
                }

                for (var i = index + 1; i < args.Length && type != FileOperations.Structure; i++)
                {
                    if (args[i] is string path)
                    {
                        args[i] = disk.Map(path);
                    }
                }

                cmd.Operation = Create(type, cmd, disk);
                return cmd.Operation != null;
            }

            private static IOperationBase Create(FileOperations type, IDispatcherCommand cmd, HostDisk disk)
            {
                switch (type)
                {
                    case FileOperations.OpenFile: return new StreamOpenOperation(cmd);
                    case FileOperations.CloseFile: return new StreamCloseOperation(cmd);
                    case FileOperations.ReadFile: return new StreamReadOperation(cmd);
                    case FileOperations.WriteFile: return new StreamWriteOperation(cmd);
                    case FileOperations.StreamOperation: return new BaseStreamOperation(cmd);
                    case FileOperations.HashStream: return new StreamHashOperation(cmd);
                    case FileOperations.SetFileTime: return new SetFileTimeOperation(cmd);
                    case FileOperations.SetFileAttributes: return new SetFileAttributesOperation(cmd);
                    case FileOperations.GetFileAttributesEx: return new GetFileInfoOperation(cmd);
                    case FileOperations.GetDriveInfo: return new GetDriveInfoOperation(cmd);
                    case FileOperations.Structure: return new StructureOperation(cmd, disk);
                    default: return null;
                }
            }
        }

        /// <summary>
        /// The host's import of registry settings: the stand-in host adds the imported text to a .reg file of its folder.
        /// </summary>
        private sealed class RegistryImportOperation : IOperationBase
        {
            private readonly HostDisk disk;

            public RegistryImportOperation(IDispatcherCommand cmd, HostDisk disk) : base(cmd)
            {
                this.disk = disk;
            }

            public override void Execute()
            {
                try
                {
                    Directory.CreateDirectory(disk.Folder);
                    File.AppendAllText(Path.Combine(disk.Folder, "registry.reg"), (string)Command.ParamsArray[1]);
                    RaiseCompleted();
                }
                catch (Exception ex)
                {
                    RaiseFailed(ex);
                }
            }
        }

        /// <summary>
        /// The host's side of a deployment: compares the source structure with its destination on the host's folder and
        /// answers the differences; then, on <see cref="FileOperations.CreateStructure"/>, creates the directories and,
        /// when mirroring, deletes the extra entries.
        /// </summary>
        private sealed class StructureOperation : IOperationBase
        {
            private readonly HostDisk disk;
            private cyStructure structure;
            private cyDiffList<int, FileInfoLevel> difference;
            private string destination;

            public StructureOperation(IDispatcherCommand cmd, HostDisk disk) : base(cmd)
            {
                this.disk = disk;
            }

            public override void Execute()
            {
                try
                {
                    using (var stream = new MemoryStream((byte[])Command.ParamsArray.Last()))
                    {
                        structure = (cyStructure)new BinaryFormatter().Deserialize(stream);
                    }

                    destination = disk.Map(structure.Destination);
                    HandleManager.SharesList.VerifyAccess(destination, FileAccess.Write, Dispatcher, FileMode.OpenOrCreate);
                    difference = structure.Compare(new cyDirectoryInfo(destination, true), structure.InfoLevel);
                    RaiseOperationUpdate(difference);
                }
                catch (Exception ex)
                {
                    RaiseFailed(ex);
                }
            }

            public override void Update(params object[] parameters)
            {
                try
                {
                    if (parameters.Length > 1 && parameters[0] is FileOperations type && type == FileOperations.CreateStructure)
                    {
                        structure.FromDiffList(difference).Create(destination, (bool)parameters[1]);
                        RaiseOperationUpdate();
                    }
                }
                catch (Exception ex)
                {
                    RaiseFailed(ex);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// A stand-in host's disk: the folder that holds it and the host paths that its file service shares.
    /// </summary>
    public class HostDisk
    {
        public string Host { get; set; }

        public string Folder { get; set; }

        public List<string> Shares { get; set; } = new List<string>();

        /// <summary>
        /// Maps a host path (C:\Games\App) into the folder (Folder/C/Games/App).
        /// </summary>
        public string Map(string path)
        {
            if (path.StartsWith(@"\\?\", StringComparison.Ordinal))
            {
                path = path.Substring(4);
            }

            var parts = path.Replace(":", string.Empty).Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return Path.Combine(new[] { Path.GetFullPath(Folder) }.Concat(parts).ToArray());
        }
    }
}
