using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A group of hosts sharing settings.
    /// </summary>
    [Serializable]
    public class HostGroup : EntityBase
    {
        public string Name { get; set; }
        public int? AppGroupId { get; set; }
        public int? SecurityProfileId { get; set; }
        public int? DefaultGuestGroupId { get; set; }
        public string SkinName { get; set; }
        public HostGroupOptionType Options { get; set; }
        public ISet<HostGroupUserBillProfile> UserBillProfiles { get; set; } = new HashSet<HostGroupUserBillProfile>();
    }

    /// <summary>
    /// The bill profile a user group uses on the hosts of a host group.
    /// </summary>
    [Serializable]
    public class HostGroupUserBillProfile : EntityBase
    {
        public int HostGroupId { get; set; }
        public int UserGroupId { get; set; }
        public int BillProfileId { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Options of a host group.
    /// </summary>
    [Flags]
    public enum HostGroupOptionType
    {
        None = 0,
    }

    /// <summary>
    /// The waiting line of a host group; its id is the host group's id.
    /// </summary>
    [Serializable]
    public class HostGroupWaitingLine : EntityBase
    {
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// A user waiting in the waiting line of a host group.
    /// </summary>
    [Serializable]
    public class HostGroupWaitingLineEntry : EntityBase
    {
        public int HostGroupId { get; set; }
        public int UserId { get; set; }
        public int Position { get; set; }
        public bool IsManualPosition { get; set; }
        public DateTime CreatedTime { get; set; }
        public double TimeInLine { get; set; }
        public double ReadyTime { get; set; }
        public bool IsReadyTimedOut { get; set; }
        public WaitingLineState State { get; set; }
    }

    /// <summary>
    /// State of a waiting line entry.
    /// </summary>
    public enum WaitingLineState
    {
        Idle,
        Ready,
    }
}
