using System;
using SharedLib;
using Welvinex.DAL.Entities;

namespace ServerService
{
    /// <summary>
    /// A change of a user's profile.
    /// </summary>
    [Serializable]
    public class UserProfileChangeEventArgs : EventArgs
    {
        public int UserId { get; set; }
        public UserChangeType Type { get; set; }
    }

    /// <summary>
    /// A user created or whose profile was reset; carries the new profile.
    /// </summary>
    [Serializable]
    public class UserProfileEventArgs : UserProfileChangeEventArgs
    {
        public UserBase UserProfile { get; set; }
    }

    /// <summary>
    /// A user renamed.
    /// </summary>
    [Serializable]
    public class UserRenamedEventArgs : UserProfileChangeEventArgs
    {
        public string NewUserName { get; set; }
    }

    /// <summary>
    /// A user's email changed.
    /// </summary>
    [Serializable]
    public class UserEmailChangedEventArgs : UserProfileChangeEventArgs
    {
        public string NewEmail { get; set; }
    }

    /// <summary>
    /// A user moved to another group.
    /// </summary>
    [Serializable]
    public class UserGroupChangedEventArgs : UserProfileChangeEventArgs
    {
        public int NewGroupId { get; set; }
    }

    /// <summary>
    /// A user enabled or disabled.
    /// </summary>
    [Serializable]
    public class UserEnabledChangedEventArgs : UserProfileChangeEventArgs
    {
        public bool Disabled { get; set; }
        public DateTime? EnableDate { get; set; }
        public DateTime? DisabledDate { get; set; }
    }

    /// <summary>
    /// A user allowed or refused a negative balance.
    /// </summary>
    [Serializable]
    public class UserEnableNegativeBalanceEventArgs : UserProfileChangeEventArgs
    {
        public bool? Enabled { get; set; }
    }

    /// <summary>
    /// A smart card assigned to a user.
    /// </summary>
    [Serializable]
    public class UserSmartCardChangedEventArgs : UserProfileChangeEventArgs
    {
        public string SmartCardUID { get; set; }
    }

    /// <summary>
    /// A user's billing options changed.
    /// </summary>
    [Serializable]
    public class BillingOptionsChangedEventArgs : UserProfileChangeEventArgs
    {
        public BillingOption? Options { get; set; }
    }

    /// <summary>
    /// A user's picture changed.
    /// </summary>
    [Serializable]
    public class UserPictureChangedEventArgs : UserProfileChangeEventArgs
    {
        public byte[] NewPicture { get; set; }
    }

    /// <summary>
    /// Kind of user profile change.
    /// </summary>
    public enum UserChangeType
    {
        Created,
        InfoResset,
        Renamed,
        EmailChanged,
        GroupChanged,
        Enabled,
        Deleted,
        Delete = Deleted,
        Undeleted,
        Removed,
        NegativeBalanceEnabled,
        NegativeBalanceState = NegativeBalanceEnabled,
        SmartCardAssigned,
        BillingOptionsChanged,
        PictureChanged,
        UserPictureChanged = PictureChanged,
        UserStateChanged = Enabled,
    }

    /// <summary>
    /// A user logged in or out of a host.
    /// </summary>
    [Serializable]
    public class UserStateChangeEventArgs : EventArgs
    {
        public int UserId { get; set; }
        public int HostId { get; set; }
        public LoginState NewState { get; set; }
    }

    /// <summary>
    /// Login state of a user.
    /// </summary>
    [Flags]
    public enum LoginState
    {
        None = 0,
        LoggedOut = 1,
        LoggedIn = 2,
        In = LoggedIn,
    }

    /// <summary>
    /// A user session changed state.
    /// </summary>
    [Serializable]
    public class UserSessionChangedEventArgs : EventArgs
    {
        public int UserId { get; set; }
        public int HostId { get; set; }
        public int Slot { get; set; }
        public SessionState State { get; set; }
        public double Span { get; set; }
    }

    /// <summary>
    /// A user's balance changed.
    /// </summary>
    [Serializable]
    public class UserBalanceEventArgs : EventArgs
    {
        public int UserId { get; set; }
        public UserBalance Balance { get; set; }
    }

    /// <summary>
    /// A user's balance closed.
    /// </summary>
    [Serializable]
    public class UserBalanceCloseEventArgs : EventArgs
    {
        public int UserId { get; set; }
    }

    /// <summary>
    /// A user's usage changed (what the user's time is billed from).
    /// </summary>
    [Serializable]
    public class UsageSessionChangedEventArgs : EventArgs
    {
        public int UserId { get; set; }
        public UsageType CurrentUsageType { get; set; }
        public string CurrentTimeProduct { get; set; }
    }

    /// <summary>
    /// What a user's time is billed from.
    /// </summary>
    public enum UsageType
    {
        None,
    }

    /// <summary>
    /// The balance of a user.
    /// </summary>
    [Serializable]
    public class UserBalance
    {
        public decimal Balance { get; set; }
        public decimal Deposits { get; set; }
        public int Points { get; set; }
        public decimal OnInvoices { get; set; }
        public decimal OnUninvoicedUsage { get; set; }
        public decimal UsageBalance { get; set; }
        public double? AvailableTime { get; set; }
        public double? AvailableCreditedTime { get; set; }
    }

    /// <summary>
    /// The result of reserving a guest.
    /// </summary>
    [Serializable]
    public class GuestReserveResult
    {
        public UserReserveResult Result { get; set; }
        public int? UserId { get; set; }
        public bool IsNewGuest { get; set; }
        public UserBase Entity { get; set; }
    }
}
