// Stand-in of the Welvinex server: the hosts, their state and the commands that change it.
using System.Collections.Generic;
using System.Linq;
using ServerService;
using SharedLib.Commands;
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
            On(ManagerToServiceOpType.HostEndpointTurnOff, (manager, args) => SetHostState((int)args[0], HostPropertyType.IsConnected, false));
            // The module restarts on the host and comes back as it was: no state changes.
            On(ManagerToServiceOpType.RestartModule, (manager, args) =>
            {
                Get<Host>((int)args[0]);
                return null;
            });

            // No packet is sent: the answer says whether a host with the address is known.
            On(ManagerToServiceOpType.WakeOnLan, (manager, args) => All<Host>().OfType<HostComputer>()
                .Any(host => NormalizeMac(host.MACAddress) == NormalizeMac(args[0] as string)));

            On(ManagerToServiceOpType.HostLayoutGroupImageGet, (manager, args) => Find<HostLayoutGroupImage>((int)args[0])?.Image);
            On(ManagerToServiceOpType.HostLayoutGroupImageSet, (manager, args) =>
            {
                var layoutGroup = Get<HostLayoutGroup>((int)args[0]);
                Items(typeof(HostLayoutGroupImage))[layoutGroup.Id] = new HostLayoutGroupImage { Id = layoutGroup.Id, Image = args[1] as byte[] };
                return null;
            });
        }

        #endregion

        #region Functions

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
