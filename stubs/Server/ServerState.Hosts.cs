// Stand-in of the Welvinex server: the hosts, their state and the commands that change it; and a plain stand-in of the hosts
// themselves, answering the operations the Managers address to a host: its processes, its screen and remote-desktop sessions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreLib.Diagnostics;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Fields

        /// <summary>
        /// The state of the hosts that is not stored with them: connection, maintenance and security, by host id.
        /// </summary>
        private readonly Dictionary<int, Dictionary<HostPropertyType, object>> hostStates = new Dictionary<int, Dictionary<HostPropertyType, object>>();

        /// <summary>
        /// The processes running on the connected hosts, by host id; the first is the host's client.
        /// </summary>
        private readonly Dictionary<int, List<CoreProcess>> hostProcesses = new Dictionary<int, List<CoreProcess>>();

        private readonly Dictionary<int, RemoteDesktopSession> remoteSessions = new Dictionary<int, RemoteDesktopSession>();
        private int lastHostObjectId;

        #endregion

        #region Types

        /// <summary>
        /// A remote-desktop session a host has open for a Manager: view-only, or in control.
        /// </summary>
        public sealed class RemoteDesktopSession
        {
            public int Id { get; set; }

            public int HostId { get; set; }

            public bool IsViewOnly { get; set; }
        }

        /// <summary>
        /// Hands the system operations addressed to a host's dispatcher to the stand-in host.
        /// </summary>
        public sealed class HostOperationParser : CommandParserBase
        {
            private readonly ServerState state;

            public HostOperationParser(ServerState state)
            {
                this.state = state;
            }

            public override bool TryParse(IDispatcherCommand cmd)
            {
                if (cmd.DestinationId == 0 || cmd.Type != CommandType.SystemOperation || cmd.ParamsArray.Length == 0 || !(cmd.ParamsArray[0] is SystemOperations))
                {
                    return false;
                }

                cmd.Operation = new HostOperation(cmd, state);
                return true;
            }
        }

        private sealed class HostOperation : IOperationBase
        {
            private readonly ServerState state;

            public HostOperation(IDispatcherCommand cmd, ServerState state) : base(cmd)
            {
                this.state = state;
            }

            public override void Execute()
            {
                object result;
                lock (state)
                {
                    result = state.RunOnHost(Command.DestinationId, (SystemOperations)Command.ParamsArray[0], Command.ParamsArray.Skip(1).ToArray());
                }

                RaiseCompleted(result);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the remote-desktop sessions the hosts have open.
        /// </summary>
        public IEnumerable<RemoteDesktopSession> RemoteDesktopSessions => remoteSessions.Values.ToList();

        #endregion

        #region Handlers

        private void AddHostHandlers()
        {
            On(ManagerToServiceOpType.HostAdd, (manager, args) =>
            {
                var host = (Host)GenericAdd(typeof(Host), args[0], false, false);
                server.Push(new HostIdEventArgs { HostId = host.Id, Type = HostEventType.CreateHost, ParametersArray = new object[] { host } });
                return host;
            });
            On(ManagerToServiceOpType.HostGetProperties, (manager, args) => args.Length > 0
                ? HostProperties(Get<Host>((int)args[0]))
                : (object)All<Host>().ToDictionary(host => host.Id, HostProperties));

            On(ManagerToServiceOpType.SetHostLockState, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsLocked, args[1]));
            On(ManagerToServiceOpType.SetHostOutOfOrderState, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsOutOfOrder, args[1]));
            On(ManagerToServiceOpType.SetHostSecurityState, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsSecurityEnabled, args[1]));
            On(ManagerToServiceOpType.SetHostMaintenanceMode, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsMaintenanceMode, args[1]));
            On(ManagerToServiceOpType.Power, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsConnected, args[1].ToString() != "Off"));
            On(ManagerToServiceOpType.HostEndpointTurnOn, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsConnected, true));
            // A PC is switched off by the power operation: turning an endpoint off leaves a PC as it is.
            On(ManagerToServiceOpType.HostEndpointTurnOff, (manager, args) => Get<Host>((int)args[0]) is HostEndpoint ? SetHostState((int)args[0], HostPropertyType.IsConnected, false) : null);
            // The client module restarts as a new process, or is terminated.
            On(ManagerToServiceOpType.RestartModule, (manager, args) =>
            {
                Get<Host>((int)args[0]);
                if (hostProcesses.TryGetValue((int)args[0], out var processes))
                {
                    processes.RemoveAll(x => x.ProcessName == CLIENT_PROCESS);
                    if ((ModuleManagement)args[1] == ModuleManagement.Restart)
                    {
                        processes.Insert(0, NewProcess(CLIENT_PROCESS + ".exe"));
                    }
                }
                return null;
            });

            // No packet is sent: the answer says whether a host with the address is known.
            On(ManagerToServiceOpType.WakeOnLan, (manager, args) => All<Host>().OfType<HostComputer>()
                .Any(host => NormalizeMac(host.MACAddress) == NormalizeMac(args[0] as string)));

            On(ManagerToServiceOpType.HostLayoutGroupImageGet, (manager, args) => Find<HostLayoutGroupImage>((int)args[0])?.Image);
            On(ManagerToServiceOpType.HostLayoutGroupImageSet, (manager, args) =>
            {
                var layoutGroup = Get<HostLayoutGroup>((int)args[0]);
                var image = new HostLayoutGroupImage { Id = layoutGroup.Id, Image = args[1] as byte[] };
                Items(typeof(HostLayoutGroupImage))[layoutGroup.Id] = image;
                Changed(typeof(HostLayoutGroupImage), EntityEventType.Updated, image);
                return null;
            });
        }

        #endregion

        #region Functions

        private const string CLIENT_PROCESS = "Client";

        /// <summary>
        /// Runs an operation of the stand-in host reached by the dispatcher id; a connected host's dispatcher id is its id.
        /// </summary>
        private object RunOnHost(int dispatcherId, SystemOperations type, object[] args)
        {
            if (!hostProcesses.TryGetValue(dispatcherId, out var processes))
            {
                throw new InvalidOperationException("No host is connected with the dispatcher id.");
            }

            switch (type)
            {
                case SystemOperations.ProcessGetList:
                    return processes.ToList();
                case SystemOperations.ScreenCapture:
                    return Screen(dispatcherId, (int)args[0]);
                case SystemOperations.RemoteDesktopStart:
                    var session = new RemoteDesktopSession { Id = ++lastHostObjectId, HostId = dispatcherId, IsViewOnly = (bool)args[0] };
                    remoteSessions.Add(session.Id, session);
                    return session.Id;
                case SystemOperations.RemoteDesktopStop:
                    remoteSessions.Remove((int)args[0]);
                    return null;
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        private CoreProcess NewProcess(string fileName)
        {
            return new CoreProcess
            {
                Id = ++lastHostObjectId,
                ProcessName = Path.GetFileNameWithoutExtension(fileName),
                CommandLine = fileName,
                StartTime = DateTime.Now,
                MainModule = new CoreProcessModule { FileName = fileName },
            };
        }

        /// <summary>
        /// The host's screen as a 24-bit bitmap, sized by the quality, in the colour of its state: locked, out of order, in
        /// use by a user, or free.
        /// </summary>
        private byte[] Screen(int hostId, int quality)
        {
            var host = Get<Host>(hostId);
            var color = host.State.HasFlag(HostState.Locked) ? new byte[] { 128, 0, 0 }
                : host.State.HasFlag(HostState.OutOfOrder) ? new byte[] { 96, 96, 96 }
                : sessions.Any(x => x.HostId == hostId && !x.End.HasValue) ? new byte[] { 0, 128, 0 }
                : new byte[] { 0, 64, 160 };

            int width = 16 * (1 + Math.Max(1, Math.Min(quality, 100)) / 10), height = width * 9 / 16, stride = (width * 3 + 3) & ~3;
            var data = new byte[54 + stride * height];
            void Put(int offset, int value) => BitConverter.GetBytes(value).CopyTo(data, offset);
            data[0] = (byte)'B';
            data[1] = (byte)'M';
            Put(2, data.Length);
            Put(10, 54);
            Put(14, 40);
            Put(18, width);
            Put(22, height);
            data[26] = 1;
            data[28] = 24;
            Put(34, stride * height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = 54 + y * stride + x * 3;
                    data[i] = color[2];
                    data[i + 1] = color[1];
                    data[i + 2] = color[0];
                }
            }

            return data;
        }

        /// <summary>
        /// The properties of the host as the Managers see them.
        /// </summary>
        private IDictionary<HostPropertyType, object> HostProperties(Host host)
        {
            var properties = new Dictionary<HostPropertyType, object>
            {
                [HostPropertyType.Id] = host.Id,
                [HostPropertyType.Number] = host.Number,
                [HostPropertyType.Name] = host.Name,
                [HostPropertyType.HostGroupId] = host.HostGroupId,
                [HostPropertyType.IconId] = host.IconId,
                [HostPropertyType.IsLocked] = host.State.HasFlag(HostState.Locked),
                [HostPropertyType.IsOutOfOrder] = host.State.HasFlag(HostState.OutOfOrder),
                [HostPropertyType.IsConnected] = false,
                [HostPropertyType.IsMaintenanceMode] = false,
                [HostPropertyType.IsSecurityEnabled] = true,
            };

            if (host is HostComputer computer)
            {
                properties[HostPropertyType.HostName] = computer.Hostname;
                properties[HostPropertyType.MacAddress] = computer.MACAddress;
            }
            else if (host is HostEndpoint endpoint)
            {
                properties[HostPropertyType.MaximumUsers] = endpoint.MaximumUsers;
            }

            if (hostStates.TryGetValue(host.Id, out var state))
            {
                foreach (var pair in state)
                {
                    properties[pair.Key] = pair.Value;
                }
            }

            return properties;
        }

        /// <summary>
        /// Sets a state of the host, keeping the lock and out-of-order states in the stored host, and tells the Managers.
        /// </summary>
        private object SetHostState(int hostId, HostPropertyType property, object value)
        {
            var host = Get<Host>(hostId);
            var flag = property == HostPropertyType.IsLocked ? HostState.Locked : property == HostPropertyType.IsOutOfOrder ? HostState.OutOfOrder : HostState.None;
            if (flag != HostState.None)
            {
                host.State = (bool)value ? host.State | flag : host.State & ~flag;
                Changed(typeof(Host), EntityEventType.Updated, host);
                if (flag == HostState.OutOfOrder && host.HostGroupId is int hostGroupId)
                {
                    // The hosts the first users of the group's line can take change.
                    WaitingLineChanged(new[] { hostGroupId });
                }
            }
            else
            {
                if (!hostStates.TryGetValue(hostId, out var state))
                {
                    hostStates[hostId] = state = new Dictionary<HostPropertyType, object>();
                }

                state[property] = value;
            }

            var changed = new Dictionary<HostPropertyType, object> { [property] = value };
            if (property == HostPropertyType.IsConnected)
            {
                // A connected host has a dispatcher the Managers reach it by, and its client running.
                changed[HostPropertyType.DispatcherId] = hostStates[hostId][HostPropertyType.DispatcherId] = (bool)value ? (int?)hostId : null;
                if (!(bool)value)
                {
                    hostProcesses.Remove(hostId);
                    foreach (var session in remoteSessions.Values.Where(x => x.HostId == hostId).ToList())
                    {
                        remoteSessions.Remove(session.Id);
                    }
                }
                else if (!hostProcesses.ContainsKey(hostId))
                {
                    hostProcesses[hostId] = new List<CoreProcess> { NewProcess(CLIENT_PROCESS + ".exe") };
                }
            }

            server.Push(new HostIdEventArgs { HostId = hostId, Type = HostEventType.PropertiesChanged, ParametersArray = new object[] { host, changed } });
            return null;
        }

        private static string NormalizeMac(string mac)
        {
            return mac?.Replace("-", string.Empty).Replace(":", string.Empty).ToUpperInvariant();
        }

        #endregion
    }
}
