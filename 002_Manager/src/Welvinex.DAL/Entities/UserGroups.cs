using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A group of users sharing billing, credit and access settings.
    /// </summary>
    [Serializable]
    public class UserGroup : EntityBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDefault { get; set; }
        public UserGroupOptionType Options { get; set; }
        public GroupOverrides Overrides { get; set; }
        public UserInfoTypes RequiredUserInfo { get; set; }
        public int? AppGroupId { get; set; }
        public int? SecurityProfileId { get; set; }
        public int? BillProfileId { get; set; }
        public BillingOption BillingOptions { get; set; }
        public decimal CreditLimit { get; set; }
        public CreditLimitOptionType CreditLimitOptions { get; set; }
        public bool IsNegativeBalanceAllowed { get; set; }
        public bool IsAgeRatingEnabled { get; set; }
        public int? Points { get; set; }
        public TimePointAwardOptionType PointsAwardOptions { get; set; }
        public decimal PointsMoneyRatio { get; set; }
        public int PointsTimeRatio { get; set; }
        public int WaitingLinePriority { get; set; }
        public ISet<UserGroupHostDisallowed> DissalowedHostGroups { get; set; } = new HashSet<UserGroupHostDisallowed>();
    }

    /// <summary>
    /// Whether the users of a group may use the hosts of a host group.
    /// </summary>
    [Serializable]
    public class UserGroupHostDisallowed : EntityBase
    {
        public int UserGroupId { get; set; }
        public int HostGroupId { get; set; }
        public bool IsDisallowed { get; set; }
    }

    /// <summary>
    /// Options of a user group.
    /// </summary>
    [Flags]
    public enum UserGroupOptionType
    {
        None = 0,
        GuestGroup = 1,
        IsGuestGroup = GuestGroup,
        Guest = GuestGroup,
        GuestOnly = 2,
        AllowsGuests = 4,
        IsGuestMembershipRequired = 8,
        ReservedGuestGroup = 16,
        DisabledGuest = 32,
        Admin = 64,
        AdminUsergroup = Admin,
        CanLock = 128,
        NoDeposit = 256,
        NoUsage = 512,
        PersonalStorage = 1024,
        GuestStorage = 2048,
    }

    /// <summary>
    /// Who a user group is used for.
    /// </summary>
    public enum UserGroupUseType
    {
        Mebmbers,
        MembersAndGuets,
        GuestOnly,
    }

    /// <summary>
    /// Group settings a user may override.
    /// </summary>
    [Flags]
    public enum GroupOverrides
    {
        None = 0,
    }

    /// <summary>
    /// Ways users may pay for their time.
    /// </summary>
    [Flags]
    public enum BillingOption
    {
        None = 0,
        Time = 1,
        Fixed = 2,
        Deposit = 4,
        DisallowTimeOffers = 8,
        DisallowFixedTime = 16,
        DisallowDeposit = 32,
    }

    /// <summary>
    /// Credit limit options of a user group.
    /// </summary>
    [Flags]
    public enum CreditLimitOptionType
    {
        None = 0,
        Unknown = 1,
        Limited = 2,
        Unlimited = 4,
        Manual = 8,
        Members = 16,
        Guests = 32,
        LimitSales = 64,
        UnlimitSales = 128,
        LimitTime = 256,
        UnmitTime = 512,
        LoginSystemTimeBelowZero = 1024,
        LoginSessionTimeBelowZero = 2048,
    }

    /// <summary>
    /// How users of a group earn points.
    /// </summary>
    [Flags]
    public enum TimePointAwardOptionType
    {
        NONE = 0,
        Money = 1,
        MoneyPoints = 2,
        TimePoints = 4,
        FixedTime = 8,
    }

    /// <summary>
    /// Whether an operator needs an open shift.
    /// </summary>
    public enum ShiftOption
    {
        Disabled,
        Optional,
        Required,
    }
}
