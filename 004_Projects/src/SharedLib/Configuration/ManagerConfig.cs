using System;
using System.Collections.Generic;
using Manager;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Settings of the Manager, kept in its own file.
    /// </summary>
    [Serializable]
    public class ManagerConfig
    {
        /// <summary>
        /// Gets or sets the services the Manager connects to, in the order shown.
        /// </summary>
        public List<ServiceConnectionConfig> Services { get; set; } = new List<ServiceConnectionConfig>();

        public DevicesConfig Devices { get; set; }

        public List<ManagerModuleConfig> Modules { get; set; }

        public ManagerNotificationsConfig Notifications { get; set; }

        public ManagerFinancialConfig Financial { get; set; }

        public UserSearchFields ExtendedUserSearchFields { get; set; }

        public bool PreferUserSearch { get; set; }

        public NewUserAction NewUserAction { get; set; }

        public bool IsUserInfoRequestedByDefault { get; set; }
    }

    /// <summary>
    /// Settings of one Manager module.
    /// </summary>
    [Serializable]
    public class ManagerModuleConfig
    {
        /// <summary>
        /// Gets or sets the full type name of the module.
        /// </summary>
        public string ModuleType { get; set; }

        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// Sounds the Manager plays on events; an empty file name plays the default sound.
    /// </summary>
    [Serializable]
    public class ManagerNotificationsConfig
    {
        public bool NewOrderSoundEnabled { get; set; }

        public string NewOrderSoundFile { get; set; }

        public bool GuestLogoutSoundEnabled { get; set; }

        public string GuestLogoutSoundFile { get; set; }

        public SoundNotificationBalanceOptions GuestLogoutSoundBalance { get; set; }

        public bool MemberLogoutSoundEnabled { get; set; }

        public string MemberLogoutSoundFile { get; set; }

        public SoundNotificationBalanceOptions MemberLogoutSoundBalance { get; set; }

        public bool ClientDisconnectSoundEnabled { get; set; }

        public string ClientDisconnectSoundFile { get; set; }

        public bool NewAssistanceRequestSoundEnabled { get; set; }

        public string NewAssistanceRequestSoundFile { get; set; }
    }

    /// <summary>
    /// Financial settings of the Manager.
    /// </summary>
    [Serializable]
    public class ManagerFinancialConfig
    {
        /// <summary>
        /// Gets or sets whether a user's deposits pay first when a sale is closed.
        /// </summary>
        public bool AlwaysUseDeposits { get; set; }
    }
}
