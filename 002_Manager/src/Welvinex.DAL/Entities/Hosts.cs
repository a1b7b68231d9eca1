using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A host: a place users work at, either a computer or an endpoint.
    /// </summary>
    [Serializable]
    public class Host : EntityBase
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public int? HostGroupId { get; set; }
        public int? IconId { get; set; }
        public HostState State { get; set; }
        public bool IsDeleted { get; set; }
        public ISet<DeviceHost> Devices { get; set; } = new HashSet<DeviceHost>();
    }

    /// <summary>
    /// A host that is a computer running the client.
    /// </summary>
    [Serializable]
    public class HostComputer : Host
    {
        public string Hostname { get; set; }
        public string MACAddress { get; set; }
    }

    /// <summary>
    /// A host without a computer of its own (a console, a table) that one or more users share.
    /// </summary>
    [Serializable]
    public class HostEndpoint : Host
    {
        public int MaximumUsers { get; set; }
    }

    /// <summary>
    /// A device attached to a host.
    /// </summary>
    [Serializable]
    public class DeviceHost : EntityBase
    {
        public int HostId { get; set; }
        public int DeviceId { get; set; }
    }

    /// <summary>
    /// An HDMI video device hosts can be attached to.
    /// </summary>
    [Serializable]
    public class DeviceHdmi : EntityBase
    {
        public string Name { get; set; }
        public string UniqueId { get; set; }
    }

    /// <summary>
    /// An icon hosts can show.
    /// </summary>
    [Serializable]
    public class Icon : EntityBase
    {
        public byte[] Image { get; set; }
    }

    /// <summary>
    /// Kind of host.
    /// </summary>
    public enum HostType
    {
        [Localized("HOST_TYPE_COMPUTER")]
        HostComputer,
        [Localized("HOST_TYPE_ENDPOINT")]
        HostEndpoint,
    }

    /// <summary>
    /// State flags of a host.
    /// </summary>
    [Flags]
    public enum HostState
    {
        None = 0,
        Locked = 1,
        OutOfOrder = 2,
    }

    /// <summary>
    /// Host properties a host property change reports.
    /// </summary>
    public enum HostPropertyType
    {
        Id,
        Number,
        Name,
        HostGroupId,
        IconId,
        HostName,
        MacAddress,
        Address,
        Port,
        DispatcherId,
        MaximumUsers,
        IsConnected,
        IsLocked,
        IsOutOfOrder,
        IsMaintenanceMode,
        IsSecurityEnabled,
        Module,
        OsInfo,
    }

    /// <summary>
    /// Way the hosts module shows its hosts.
    /// </summary>
    public enum HostsViewType
    {
        Overview,
        Graphical,
    }
}
