using System;
using System.Collections.Generic;
using ServerService;
using Welvinex;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Settings of the clients.
    /// </summary>
    [Serializable]
    public class ClientConfig
    {
        public ClientGeneralConfig General { get; set; }

        public ClientShellConfig Shell { get; set; }

        public string MounterPath { get; set; }

        public string MounterOptions { get; set; }

        public bool IsPersonalStorageEnabled { get; set; }

        public string PersonalStorageDriveLetter { get; set; }

        public int PersonalStorageSize { get; set; }

        public KnownFolderTypes RedirectedFolders { get; set; }

        public bool AllocateDiskSpace { get; set; }

        public FreeSpaceAllocations DiskAllocation { get; set; }

        public bool ConfirmLogout { get; set; }

        public bool TurnOffIdleComputers { get; set; }

        public bool TurnOffIdleSleepEnable { get; set; }

        public int TurnOffTimeOut { get; set; }
    }

    /// <summary>
    /// Data path, Manager password, ordering and user registration on the clients.
    /// </summary>
    [Serializable]
    public class ClientGeneralConfig
    {
        public string DataPath { get; set; }

        public string ManagerPassword { get; set; }

        public bool IsAgeRatingsEnabled { get; set; }

        public bool IsOrderingEnabled { get; set; }

        public bool IsClientRegistrationEnabled { get; set; }

        public bool IsWebRegistrationEnabled { get; set; }

        public bool IsConcurrentExecutionLimitEnabled { get; set; }

        public RegistrationVerificationMethod VerificationMethod { get; set; }

        public UserRecoveryMethod RecoveryMethod { get; set; }

        public int ConfirmationCodeLength { get; set; }

        public KeyGenerationCharacters ConfirmationCodeCharacters { get; set; }
    }

    /// <summary>
    /// The shell the clients show.
    /// </summary>
    [Serializable]
    public class ClientShellConfig
    {
        public string SkinName { get; set; }

        public string Language { get; set; }

        public bool IsDesktopEnabled { get; set; }

        public bool DisableStarMenu { get; set; }

        public bool StickyShell { get; set; }

        public bool DisableDesktopSwitching { get; set; }

        public LogoutAction LogoutAction { get; set; }

        /// <summary>
        /// Gets or sets the CSIDL values of the items shown on the virtual desktop.
        /// </summary>
        public List<int> VirtualDesktopItems { get; set; }

        public string TimeNotificationMessage { get; set; }

        public int TimeLeftWarning { get; set; }

        public TimeLeftWarningType TimeLeftWarningType { get; set; }

        public List<TimeNotification> TimeNotifications { get; set; }

        public bool IsGracePeriodEnabled { get; set; }

        public int GracePeriodTime { get; set; }
    }
}
