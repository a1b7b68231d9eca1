using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Microsoft.Win32;
using Win32API.Headers.Shlobj.Defenitions;
using ServerService;
using Welvinex;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Settings for a single client host. The class is both binary-serializable and a data
    /// contract. Binary serialization writes the fields, while the data contract carries only the
    /// [DataMember] properties, so DataPath, ManagerPassword, HostId, HostGuid and the directory
    /// paths are not part of the contract. Binary deserialization runs no constructor or field
    /// initializer, so every default below applies only to instances created with new.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ClientSettings : SharedSettings
    {
        #region Fields

        #region After 4.2.0-beta.18.46

        /// <summary>
        /// These initial values hold only for constructed instances; a deserialized instance takes
        /// whatever the stream carries.
        /// </summary>
        private KnownFolderTypes redirectedFolders = KnownFolderTypes.All;

        /// <summary>
        /// Stored as a letter followed by a colon.
        /// </summary>
        private string personalStorageLetter = "U:";

        private uint personalStorageSize = 1000;

        #endregion

        #region Since 4.1.10

        private bool isDesktopEnabled = true;

        #endregion

        #region After 4.1.1-beta.18.33

        private string timeNotificationMessage = string.Empty;

        private bool allocateDiskSpace = true;

        #endregion

        /// <summary>
        /// Not written by binary serialization, so it is null after deserialization; the Connection
        /// getter recreates it on first read.
        /// </summary>
        [NonSerialized]
        private ConnectionSettings connectionSettings;

        /// <summary>
        /// Null after deserialization, like the connection settings, and rebuilt by the FileServer
        /// getter.
        /// </summary>
        [NonSerialized]
        private FileServerSettings fileServerSettings;

        private bool shellEnabled;

        private string skinName;

        private string mstrMounterPath;

        private string mstrMounterOptions;

        private bool mboolCheckLoaderExitCode;

        private bool mboolRebootOnChange;

        private TimeSpan mspanNetworkLockTimeout;

        private bool mboolNetworkLock;

        private string managerPassword;

        private string dataPath;

        private string cachePath;

        private string pluginsPath;

        private string languagePath;

        private string skinsPath;

        private string modulesPath;


        private bool isPersonalStorageEnabled;


        private Dictionary<CSIDL, bool> virtualDesktopItems;

        private int number;


        /// <summary>
        /// Never serialized, so a deserialized instance reports false until Initialize runs.
        /// </summary>
        [NonSerialized]
        private bool isInitialized;
        private bool displayLogoutButton;
        private int turnOffTimeOut;

        private bool confirmLogout;
        
        private FreeSpaceAllocations diskAllocation;
        
        private bool isAgeRatingsEnabled;
        private string driversPath;

        #region Version 3.2.0

        /// <summary>
        /// OptionalField members may be absent from streams written before they existed. In that
        /// case they keep the type default (0, false, null or Guid.Empty). A new field needs the
        /// same attribute with the next VersionAdded number so that older data still loads.
        /// </summary>
        [OptionalField(VersionAdded = 3)]
        private int timeLeftWarning;

        #endregion

        #region Version 3.2.8+

        [OptionalField(VersionAdded = 4)]
        private TimeLeftWarningType timeLeftWarningType;

        #endregion

        #region Version 3.5.8.38+

        [OptionalField(VersionAdded = 5)]
        private bool disableStartMenu;

        [OptionalField(VersionAdded = 5)]
        private bool stickyShell;

        #endregion

        #region Version 3.5.8.39+

        [OptionalField(VersionAdded = 6)]
        private bool turnOffIdleSleepEnable;

        #endregion

        #region 3.5.8.39+

        [OptionalField(VersionAdded = 7)]
        private bool disableDesktopSwitching;

        #endregion

        #region Version 3.6.8.41

        /// <summary>
        /// A value indicating whether ordering is enabled in client application.
        /// </summary>
        [OptionalField(VersionAdded = 8)]
        private bool isOrderingEnabled;

        #endregion

        #region Version 3.6.8.43+

        [OptionalField(VersionAdded = 9)]
        private bool isClientRegistrationEnabled;

        [OptionalField(VersionAdded = 9)]
        private RegistrationVerificationMethod registrationVerificationMethod;

        #endregion

        #region Version 3.6.8.50+

        [OptionalField(VersionAdded = 10)]
        private bool isConcurrentExecutionLimitEnabled;

        #endregion

        #region Version 3.6.8.51+

        [OptionalField(VersionAdded = 11)]
        private string name;

        [OptionalField(VersionAdded = 11)]
        private int? hostGroupId;

        /// <summary>
        /// Gets or sets a host group name assigned to the client/host.
        /// </summary>
        [OptionalField(VersionAdded = 11)]
        private string hostGroupName;

        #endregion

        #region Version 3.6.8.52+

        /// <summary>
        /// A null list means no notifications; nothing here creates an empty list on read.
        /// </summary>
        [OptionalField(VersionAdded = 12)]
        private List<TimeNotification> timeNotifications;

        #endregion

        [OptionalField(VersionAdded = 13)]
        private int? pendingSessionTimeout;

        #region Version 4.2.0-beta.18.46+

        [OptionalField(VersionAdded = 14)]
        private UserRecoveryMethod passwordRecoveryMethod;

        #endregion

        #region Version 4.3.5+

        [OptionalField(VersionAdded = 15)]
        private int hostId;

        #endregion

        #region Version 4.3.5+

        [OptionalField(VersionAdded = 15)]
        private Guid hostGuid;

        #endregion

        #region Version 4.4+

        /// <summary>
        /// Not used, left for backward compatibility.
        /// </summary>

        [OptionalField(VersionAdded = 16)]
        private bool enableLoginBlock;

        [OptionalField(VersionAdded = 16)]
        private int loginBlockTime;

        /// <summary>
        /// Not used, left for backward compatibility.
        /// </summary>
        [OptionalField(VersionAdded = 16)]
        private bool enableLoginUnblock;

        [OptionalField(VersionAdded = 16)]
        private int loginUnblockTime;
        #endregion

        #endregion

        #region Public properties

        /// <summary>
        /// File server settings.
        /// </summary>
        [Obsolete]
        [XmlIgnore]
        public FileServerSettings FileServer
        {
            // Created on first read, so the getter never returns null. Assigning null only makes
            // the next read create a new default instance.
            get
            {
                if (this.fileServerSettings == null)
                {
                    this.fileServerSettings = new FileServerSettings();
                }

                return this.fileServerSettings;
            }

            set
            {
                this.fileServerSettings = value;
                this.RaisePropertyChanged("FileServer");
            }
        }

        /// <summary>
        /// Gets or sets network timeout, used with network lock.
        /// </summary>
        [DataMember]
        [Obsolete]
        [XmlIgnore]
        public TimeSpan NetworkLockTimeout
        {
            get
            {
                return this.mspanNetworkLockTimeout;
            }
            set
            {
                this.mspanNetworkLockTimeout = value;
                this.RaisePropertyChanged("NetworkLockTimeout");
            }
        }

        /// <summary>
        /// Gets or sets whether network lock is enabled.
        /// </summary>
        [DataMember]
        [Obsolete]
        [XmlIgnore]
        public bool NetworkLock
        {
            get
            {
                return this.mboolNetworkLock;
            }
            set
            {
                this.mboolNetworkLock = value;
                this.RaisePropertyChanged("NetworkLock");
            }
        }

        /// <summary>
        /// Stores the value exactly as given, without hashing, so an already hashed password can be
        /// copied. It still raises the notification under the ManagerPassword name, so listeners
        /// see a single property.
        /// </summary>
        [Obsolete]
        private string ManagerPasswordInternal
        {
            get
            {
                return this.managerPassword;
            }
            set
            {
                this.managerPassword = value;
                this.RaisePropertyChanged("ManagerPassword");
            }
        }

        /// <summary>
        /// Gets or sets whether client reboot is enabled.
        /// </summary>
        [Obsolete]
        [XmlIgnore]
        [DataMember]
        public bool RebootOnChange
        {
            get
            {
                return this.mboolRebootOnChange;
            }
            set
            {
                this.mboolRebootOnChange = value;
                this.RaisePropertyChanged("RebootOnChange");
            }
        }

        /// <summary>
        /// Gets or sets whether new client's loader does not terminate without zero exit code.
        /// </summary>
        [DataMember]
        [Obsolete]
        [XmlIgnore]
        public bool CheckLoaderExitCode
        {
            get
            {
                return this.mboolCheckLoaderExitCode;
            }
            set
            {
                this.mboolCheckLoaderExitCode = value;
                this.RaisePropertyChanged("CheckLoaderExitCode");
            }
        }

        /// <summary>
        /// Gets or sets a path to the module directory.
        /// </summary>
        [XmlIgnore]
        public string ModulesPath
        {
            get
            {
                return this.modulesPath;
            }
            // The path properties are derived values, set only by InitializePaths and ExpandPaths.
            // To move them, change DataPath instead. They are ignored by XML serialization and
            // rebuilt from DataPath.
            protected set
            {
                this.modulesPath = value;
                this.RaisePropertyChanged("ModulesPath");
            }
        }

        /// <summary>
        /// Gets or sets a path to the plugins directory.
        /// </summary>
        [XmlIgnore]
        public string PluginsPath
        {
            get
            {
                return this.pluginsPath;
            }
            protected set
            {
                this.pluginsPath = value;
                this.RaisePropertyChanged("PluginsPath");
            }
        }

        /// <summary>
        /// Gets or sets a path to the cache directory.
        /// </summary>
        [XmlIgnore]
        public string CachePath
        {
            get
            {
                return this.cachePath;
            }
            protected set
            {
                this.cachePath = value;
                this.RaisePropertyChanged("CachePath");
            }
        }

        /// <summary>
        /// Gets or sets a path to the skins directory.
        /// </summary>
        [XmlIgnore]
        public string SkinsPath
        {
            get
            {
                return this.skinsPath;
            }
            protected set
            {
                this.skinsPath = value;
                this.RaisePropertyChanged("SkinsPath");
            }
        }

        /// <summary>
        /// Gets or sets a path to the language directory.
        /// </summary>
        [XmlIgnore]
        public string LanguagePath
        {
            get
            {
                return this.languagePath;
            }
            protected set
            {
                this.languagePath = value;
                this.RaisePropertyChanged("LanguagePath");
            }
        }

        /// <summary>
        /// Gets or sets a path to the drivers directory.
        /// </summary>
        [XmlIgnore]
        public string DriversPath
        {
            get { return this.driversPath; }
            protected set { this.driversPath = value; }
        }

        /// <summary>
        /// Gets or sets whether settings have been initialized.
        /// </summary>
        [XmlIgnore]
        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
            protected set
            {
                this.isInitialized = value;
                this.RaisePropertyChanged("IsInitialized");
            }
        }

        /// <summary>
        /// Gets a value indicating whether data path setting is properly set.
        /// </summary>
        [XmlIgnore]
        public bool HasValidDataPath
        {
            get
            {
                // False only while the field has never been set, for example on a new or
                // deserialized instance, since the DataPath setter never stores a blank value.
                return !string.IsNullOrWhiteSpace(this.DataPath);
            }
        }

        /// <summary>
        /// Gets or sets topology applied in the server-client communication.
        /// </summary>
        [XmlIgnore]
        public ConnectionSettings Connection
        {
            // Created on first read, so callers never see null. Assigning null makes the next read
            // create a fresh default instance.
            get
            {
                if (this.connectionSettings == null)
                {
                    this.connectionSettings = new ConnectionSettings();
                }

                return this.connectionSettings;
            }

            set
            {
                this.connectionSettings = value;
                this.RaisePropertyChanged("Connection");
            }
        }

        /// <summary>
        /// Gets or sets the manager password.
        /// </summary>
        public string ManagerPassword
        {
            get
            {
                return this.managerPassword;
            }

            // Non-blank values are stored as a SHA-1 hash in Base64 rather than as the password
            // itself, so the getter never returns what was assigned. Null, empty and
            // whitespace-only values are stored unchanged, because hashing them would produce
            // something that looks like a real hash.
            set
            {
                // Encrypt value.
                // Note: If the value is null or empty, encryption will produce invalid encrypted value.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = TransformLib.Encryption.SHA1.EncodeStringToBase64(value);
                }

                this.managerPassword = value;
                this.RaisePropertyChanged("ManagerPassword");
            }
        }

        /// <summary>
        /// Gets or sets an image mounter path.
        /// </summary>
        [DataMember]
        [Obsolete]
        public string MounterPath
        {
            get
            {
                return this.mstrMounterPath;
            }
            set
            {
                this.mstrMounterPath = value;
                this.RaisePropertyChanged("MounterPath");
            }
        }

        /// <summary>
        /// Gets or sets options for an image mounter.
        /// </summary>
        [DataMember]
        [Obsolete]
        public string MounterOptions
        {
            get
            {
                return this.mstrMounterOptions;
            }
            set
            {
                this.mstrMounterOptions = value;
                this.RaisePropertyChanged("MounterOptions");
            }
        }

        /// <summary>
        /// Gets or sets whether alternative shell can be used by manager.
        /// In order to make alternative shell truly functional, shell should be
        /// specified in group policy.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool ShellEnabled
        {
            get
            {
                return this.shellEnabled;
            }
            set
            {
                this.shellEnabled = value;
                this.RaisePropertyChanged("ShellEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a skin name, which is used as a skin directory name.
        /// </summary>
        [DataMember]
        public string SkinName
        {
            get
            {
                return this.skinName;
            }
            set
            {
                this.skinName = value;
                this.RaisePropertyChanged("SkinName");
            }
        }

        /// <summary>
        /// Gets or sets a path to the root directory for data storage.
        /// </summary>
        public string DataPath
        {
            get
            {
                return this.dataPath;
            }
            set
            {
                // A blank value never reaches the field; it is replaced by the default location.
                // After any set, HasValidDataPath is therefore true and InitializePaths cannot
                // throw from here. The default still contains %ALLUSERSPROFILE% until ExpandPaths
                // runs.
                if (string.IsNullOrWhiteSpace(value))
                {
                    value = @"%ALLUSERSPROFILE%\Application Data\CyreLia\Welvinex Client\";
                }
                this.dataPath = value;
                // Every set rebuilds all derived directories from the new value. Assigning an
                // unexpanded DataPath after ExpandPaths therefore replaces the expanded sub-paths
                // with unexpanded ones.
                this.InitializePaths();
                this.RaisePropertyChanged("DataPath");
            }
        }

        // 4.2.0-beta.18.46

        /// <summary>
        /// Gets or sets a drive letter for personal storage.
        /// </summary>
        [DataMember]
        public string PersonalStorageDriveLetter
        {
            get { return this.personalStorageLetter; }
            set
            {
                this.personalStorageLetter = value;
                this.RaisePropertyChanged("PersonalStorageDriveLetter");
            }
        }

        /// <summary>
        /// Gets or sets whether personal storage is used.
        /// </summary>
        [DataMember]
        public bool IsPersonalStorageEnabled
        {
            get { return this.isPersonalStorageEnabled; }
            set
            {
                this.isPersonalStorageEnabled = value;
                this.RaisePropertyChanged("IsPersonalStorageEnabled");
            }
        }

        /// <summary>
        /// Gets or sets personal storage size.
        /// </summary>
        [DataMember]
        public uint PersonalStorageSize
        {
            get { return this.personalStorageSize; }
            set
            {
                this.personalStorageSize = value;
                this.RaisePropertyChanged("PersonalStorageSize");
            }
        }

        /// <summary>
        /// Gets or sets items that are redirected to targeted folders.
        /// </summary>
        [DataMember]
        public KnownFolderTypes RedirectedFolders
        {
            get { return this.redirectedFolders; }
            set
            {
                this.redirectedFolders = value;
                this.RaisePropertyChanged("RedirectedFolders");
            }
        }

        /// <summary>
        /// Gets or sets whether desktop is present.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool IsDesktopEnabled
        {
            get
            {
                return this.isDesktopEnabled;
            }
            set
            {
                this.isDesktopEnabled = value;
                this.RaisePropertyChanged("IsDesktopEnabled");
            }
        }

        /// <summary>
        /// Gets or sets desktop items which should be present on the desktop.
        /// </summary>
        [DataMember]
        [Obsolete]
        [XmlIgnore]
        public Dictionary<CSIDL, bool> VirtualDesktopItems
        {
            // Created on first read with every listed desktop item switched off. Assigning null
            // makes the next read rebuild this default.
            get
            {
                if (this.virtualDesktopItems == null)
                {
                    this.virtualDesktopItems = new Dictionary<CSIDL, bool>
                    {
                        { CSIDL.CSIDL_DRIVES, false },
                        { CSIDL.CSIDL_PERSONAL, false },
                        { CSIDL.CSIDL_INTERNET, false },
                        { CSIDL.CSIDL_NETWORK, false },
                        { CSIDL.CSIDL_BITBUCKET, false },
                        { CSIDL.CSIDL_CONTROLS, false },
                        { CSIDL.CSIDL_MYMUSIC, false },
                        { CSIDL.CSIDL_MYVIDEO, false },
                        { CSIDL.CSIDL_MYPICTURES, false }
                    };
                }

                return this.virtualDesktopItems;
            }
            set
            {
                this.virtualDesktopItems = value;
                this.RaisePropertyChanged("VirtualDesktopItems");
            }
        }

        /// <summary>
        /// Gets or sets the host number assigned to this computer.
        /// </summary>
        [DataMember]
        public int Number
        {
            get
            {
                return this.number;
            }
            set
            {
                this.number = value;
                this.RaisePropertyChanged("Number");
            }
        }

        /// <summary>
        /// Gets or sets a unique name assigned to the client/host.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the ID of host group assigned to the client/host.
        /// </summary>
        [DataMember]
        public int? HostGroupId
        {
            get { return this.hostGroupId; }
            set
            {
                this.hostGroupId = value;
                this.RaisePropertyChanged("HostGroupId");
            }
        }

        /// <summary>
        /// Gets or sets a host group name assigned to the client/host.
        /// </summary>
        [DataMember]
        public string HostGroupName
        {
            get { return this.hostGroupName; }
            set
            {
                this.hostGroupName = value;
                this.RaisePropertyChanged("HostGroupName");
            }
        }

        /// <summary>
        /// Gets or sets action that should be done if logout option performed in
        /// GUI.
        /// </summary>
        [DataMember]
        public LogoutAction LogoutAction { get; set; }

        /// <summary>
        /// Gets or sets number of minutes to automatically log off/restart
        /// for system when window shell doen't manage this client.
        /// </summary>
        [DataMember]
        public int TurnOffTimeOut
        {
            get
            {
                return this.turnOffTimeOut;
            }
            set
            {
                this.turnOffTimeOut = value;
                this.RaisePropertyChanged("TurnOffTimeOut");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to display or not a Logout Button in Client Gui
        /// </summary>
        [DataMember]
        public bool DisplayLogoutButton
        {
            get
            {
                return this.displayLogoutButton;
            }
            set
            {
                this.displayLogoutButton = value;
                this.RaisePropertyChanged("DisplayLogoutButton");
            }
        }

        /// <summary>
        /// Gets or sets time notification message which will be displayed.
        /// </summary>
        [DataMember]
        [Obsolete]
        public string TimeNotificationMessage
        {
            get
            {
                return this.timeNotificationMessage;
            }
            set
            {
                this.timeNotificationMessage = value;
                this.RaisePropertyChanged("TimeNotificationMessage");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to turn off the computer with a confirmation.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool ConfirmLogout
        {
            get
            {
                return this.confirmLogout;
            }
            set
            {
                this.confirmLogout = value;
                this.RaisePropertyChanged("ConfirmLogout");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the free space allocation is enabled.
        /// </summary>
        [DataMember]
        public bool AllocateDiskSpace
        {
            get
            {
                return this.allocateDiskSpace;
            }

            set
            {
                this.allocateDiskSpace = value;
                this.RaisePropertyChanged("AllocateDiskSpace");
            }
        }

        /// <summary>
        /// Gets or sets an object that contains values for each of the
        /// free space allocation types.
        /// </summary>
        [DataMember]
        public FreeSpaceAllocations DiskAllocation
        {
            get
            {
                return this.diskAllocation;
            }

            set
            {
                this.diskAllocation = value;
                this.RaisePropertyChanged("DiskAllocation");
            }
        }

        /// <summary>
        /// Gets or sets whether age ratings are enabled in the client.
        /// </summary>
        [DataMember]
        public bool IsAgeRatingsEnabled
        {
            get
            {
                return this.isAgeRatingsEnabled;
            }

            set
            {
                this.isAgeRatingsEnabled = value;
                this.RaisePropertyChanged("IsAgeRatingsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets time in minutes for time left warning.
        /// </summary>
        [DataMember]
        [Obsolete]
        public int TimeLeftWarning
        {
            get
            {
                return this.timeLeftWarning;
            }

            set
            {
                this.timeLeftWarning = value;
                this.RaisePropertyChanged("TimeLeftWarning");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the type of the time left warning prompt.
        /// </summary>
        [DataMember]
        [Obsolete]
        public TimeLeftWarningType TimeLeftWarningType
        {
            get
            {
                return this.timeLeftWarningType;
            }

            set
            {
                this.timeLeftWarningType = this.timeLeftWarningType = value;
                this.RaisePropertyChanged("TimeLeftWarningType");
            }
        }

        /// <summary>
        /// Gets or sets whether start menu is disabled.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool DisableStartMenu
        {
            get
            {
                return this.disableStartMenu;
            }

            set
            {
                this.disableStartMenu = value;
                this.RaisePropertyChanged("DisableStartMenu");
            }
        }

        /// <summary>
        /// Gets or sets whether to keep shell always on top. This is effective only if explorer is not used as the shell.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool StickyShell
        {
            get
            {
                return this.stickyShell;
            }

            set
            {
                this.stickyShell = value;
                this.RaisePropertyChanged("StickyShell");
            }
        }

        /// <summary>
        /// Gets or sets whether turn off idle sleep is enabled.
        /// </summary>
        [DataMember]
        public bool TurnOffIdleSleepEnable
        {
            get
            {
                return this.turnOffIdleSleepEnable;
            }

            set
            {
                this.turnOffIdleSleepEnable = value;
                this.RaisePropertyChanged("TurnOffIdleSleepEnable");
            }
        }

        /// <summary>
        /// Gets or sets whether switching to other free desktop is disabled.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool DisableDesktopSwitching
        {
            get
            {
                return this.disableDesktopSwitching;
            }

            set
            {
                this.disableDesktopSwitching = value;
                this.RaisePropertyChanged("disableDesktopSwitching");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ordering is enabled in client application.
        /// </summary>
        [DataMember]
        [Obsolete]
        public bool IsOrderingEnabled
        {
            get
            {
                return this.isOrderingEnabled;
            }

            set
            {
                this.isOrderingEnabled = value;
                this.RaisePropertyChanged("IsOrderingEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the client registration is enabled.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsClientRegistrationEnabled
        {
            get
            {
                return this.isClientRegistrationEnabled;
            }

            set
            {
                this.isClientRegistrationEnabled = value;
                this.RaisePropertyChanged("IsClientRegistrationEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the registration verification method applied by the client when
        /// client registration is enabled.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(RegistrationVerificationMethod.Automatic)]
        public RegistrationVerificationMethod RegistrationVerificationMethod
        {
            // DefaultValue is metadata only and does not assign the field. A new instance, or one
            // deserialized from a stream without this field, holds the enum's zero member.
            get
            {
                return this.registrationVerificationMethod;
            }

            set
            {
                this.registrationVerificationMethod = value;
                this.RaisePropertyChanged("RegistrationVerificationMethod");
            }
        }

        // 4.2.0-beta.18.46

        /// <summary>
        /// Gets or sets the password recovery method applied when
        /// the method is requested for the user from managers.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(UserRecoveryMethod.Default)]
        public UserRecoveryMethod PasswordRecoveryMethod
        {
            get
            {
                return this.passwordRecoveryMethod;
            }

            set
            {
                this.passwordRecoveryMethod = value;
                this.RaisePropertyChanged("PasswordRecoveryMethod");
            }
        }

        /// <summary>
        /// Gets or sets whether the concurrent execution limit is enabled.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsConcurrentExecutionLimitEnabled
        {
            get
            {
                return this.isConcurrentExecutionLimitEnabled;
            }

            set
            {
                this.isConcurrentExecutionLimitEnabled = value;
                this.RaisePropertyChanged("IsConcurrentExecutionLimitEnabled");
            }
        }

        #region Version 3.6.8.52+
        /// <summary>
        /// Gets or sets a list of the notifications, which should be shown when the time elapsed.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public List<TimeNotification> TimeNotifications
        {
            get
            {
                return this.timeNotifications;
            }

            set
            {
                this.timeNotifications = value;
                this.RaisePropertyChanged("TimeNotifications");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets timeout for pending session.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DefaultValue(null)]
        public int? PendingSessionTimeout
        {
            get
            {
                return this.pendingSessionTimeout;
            }
            set
            {
                this.pendingSessionTimeout = value;
                this.RaisePropertyChanged("PendingSessionTimeout");
            }
        }

        /// <summary>
        /// Gets or sets ID of the host, which is used when the client asks's server
        /// for information about the host.
        /// </summary>
        public int HostId
        {
            // HostId and HostGuid carry no [DataMember], so they are not exchanged through the
            // data contract.
            get { return this.hostId; }
            set
            {
                this.hostId = value;
                this.RaisePropertyChanged("HostId");
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the host. The unique identifier is either generated or
        /// assigned explicitly. The assigned identifier becomes effective during application start up.
        /// </summary>
        public Guid HostGuid
        {
            // Guid.Empty when nothing has assigned it or the stream predates the field.
            get
            {
                return this.hostGuid;
            }

            set
            {
                this.hostGuid = value;
                this.RaisePropertyChanged("HostGuid");
            }
        }

        /// <summary>
        /// Not used. Left for backward compatibility.
        /// </summary>
        [Obsolete]
        public bool EnableLoginBlock
        {
            get
            {
                return this.enableLoginBlock;
            }

            set
            {
                this.enableLoginBlock = value;
                this.RaisePropertyChanged("EnableLoginBlock");
            }
        }

        /// <summary>
        /// Not used. Left for backward compatibility.
        /// </summary>
        [Obsolete]
        public int LoginBlockTime
        {
            get
            {
                return this.loginBlockTime;
            }

            set
            {
                this.loginBlockTime = value;
                this.RaisePropertyChanged("LoginBlockTime");
            }
        }

        /// <summary>
        /// Not used. Left for backward compatibility.
        /// </summary>
        [Obsolete]
        public bool EnableLoginUnblock
        {
            get
            {
                return this.enableLoginUnblock;
            }

            set
            {
                this.enableLoginUnblock = value;
                this.RaisePropertyChanged("EnableLoginUnblock");
            }
        }

        /// <summary>
        /// Not used. Left for backward compatibility.
        /// </summary>
        [Obsolete]
        public int LoginUnblockTime
        {
            get
            {
                return this.loginUnblockTime;
            }

            set
            {
                this.loginUnblockTime = value;
                this.RaisePropertyChanged("LoginUnblockTime");
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Initialize paths.
        /// </summary>
        private void InitializePaths()
        {
            // All derived directories are direct children of DataPath. For example, "D:\Data"
            // gives "D:\Data\Skins", "D:\Data\Plugins" and so on. Environment variables in
            // DataPath are carried over unexpanded.
            if (string.IsNullOrEmpty(this.DataPath))
            {
                throw new ArgumentException("Data path is not set.");
            }

            this.SkinsPath = Path.Combine(this.DataPath, "Skins");
            this.PluginsPath = Path.Combine(this.DataPath, "Plugins");
            this.CachePath = Path.Combine(this.DataPath, "Cache");
            this.ModulesPath = Path.Combine(this.DataPath, "Modules");
            this.LanguagePath = Path.Combine(this.DataPath, "Languages");
            this.DriversPath = Path.Combine(this.DataPath, "Drivers");
        }

        /// <summary>
        /// Sets manager password value.
        /// </summary>
        /// <param name="value"></param>
        public void SetManagerPasswordValue(string value)
        {
            // Note: We must not use 'set' since the 'set' implementation encodes the value,
            // and this method is expected to set the value unencoded.
            this.managerPassword = value;
        }

        /// <summary>
        /// Default the settings values.
        /// </summary>
        /// <param name="expandPaths">Expand paths if true.</param>
        public void SetDefaults(bool expandPaths = false)
        {
            // Each assignment goes through its setter and raises a change notification. The
            // DataPath setter already builds the sub-paths, and the InitializePaths call below
            // yields the same values. IsInitialized is left unchanged.
            this.MounterPath = @"C:\Program Files\DAEMON Tools Lite\daemon.exe";
            this.MounterOptions = "-mount";
            this.DataPath = @"%ALLUSERSPROFILE%\Application Data\CyreLia\Welvinex Client\";
            this.SkinName = "default";
            this.LogoutAction = LogoutAction.AskForLog;
            this.TurnOffTimeOut = 0;
            this.DisplayLogoutButton = true;
            this.InitializePaths();
            if (expandPaths)
            {
                this.ExpandPaths();
            }
        }

        /// <summary>
        /// Initialize settings with data from other settings instance.
        /// </summary>
        /// <param name="settings">settings instance containing initialize data.</param>
        /// <param name="expandPaths"></param>
        public void Initialize(ClientSettings settings, bool expandPaths = true)
        {
            // Values are copied one property at a time, and each copy raises its own change
            // notification on this instance. Dictionaries and lists such as VirtualDesktopItems
            // and TimeNotifications are assigned by reference, so both instances share them
            // afterwards. Reading VirtualDesktopItems or FileServer on the source creates default
            // objects there if they were null.
            if (settings == null)
            {
                throw new ArgumentNullException("Settings", "Settings instance may not be null.");
            }

            this.Plugins = settings.Plugins;
            this.Tasks = settings.Tasks;
            this.Variables = settings.Variables;
            this.Mappings = settings.Mappings;

            this.VirtualDesktopItems = settings.VirtualDesktopItems;
            this.FileServer = settings.FileServer;
            this.NetworkLock = settings.NetworkLock;
            this.NetworkLockTimeout = settings.NetworkLockTimeout;
            // The source's ManagerPassword getter returns the value that is already hashed, so it
            // is copied through the private setter. Going through the public setter would hash the
            // hash, and the stored value would no longer match the password.
            this.ManagerPasswordInternal = settings.ManagerPassword;
            this.Integration = settings.Integration;

            this.CheckLoaderExitCode = settings.CheckLoaderExitCode;
            this.RebootOnChange = settings.RebootOnChange;

            this.EnableKeepAlive = settings.EnableKeepAlive;
            this.KeepAlivePeriod = settings.KeepAlivePeriod;
            this.KeepAliveTimeout = settings.KeepAliveTimeout;

            this.MounterOptions = settings.MounterOptions;
            this.MounterPath = settings.MounterPath;
            this.ShellEnabled = settings.ShellEnabled;
            this.SkinName = settings.SkinName;

            this.RedirectedFolders = settings.RedirectedFolders;
            this.IsDesktopEnabled = settings.IsDesktopEnabled;
            this.DisableStartMenu = settings.DisableStartMenu;
            this.StickyShell = settings.StickyShell;
            this.DisableDesktopSwitching = settings.DisableDesktopSwitching;
            this.IsPersonalStorageEnabled = settings.IsPersonalStorageEnabled;
            this.PersonalStorageDriveLetter = settings.PersonalStorageDriveLetter;
            this.PersonalStorageSize = settings.PersonalStorageSize;
            // Assigning DataPath already rebuilds the sub-paths; InitializePaths runs again below
            // once every value has been copied.
            this.DataPath = settings.DataPath;
            this.Number = settings.Number;
            this.TimeNotificationMessage = settings.TimeNotificationMessage;
            this.TimeLeftWarning = settings.TimeLeftWarning;
            this.TimeLeftWarningType = settings.TimeLeftWarningType;
            this.AllocateDiskSpace = settings.AllocateDiskSpace;
            this.DiskAllocation = settings.DiskAllocation;
            this.IsAgeRatingsEnabled = settings.IsAgeRatingsEnabled;
            this.IsOrderingEnabled = settings.IsOrderingEnabled;
            this.IsClientRegistrationEnabled = settings.IsClientRegistrationEnabled;
            this.RegistrationVerificationMethod = settings.RegistrationVerificationMethod;
            this.PasswordRecoveryMethod = settings.PasswordRecoveryMethod;
            this.IsConcurrentExecutionLimitEnabled = settings.IsConcurrentExecutionLimitEnabled;

            this.Language = settings.Language;
            this.LogoutAction = settings.LogoutAction;
            this.DisplayLogoutButton = settings.DisplayLogoutButton;
            this.TurnOffTimeOut = settings.TurnOffTimeOut;
            this.TurnOffIdleSleepEnable = settings.TurnOffIdleSleepEnable;
            this.Name = settings.Name;
            this.HostGroupId = settings.HostGroupId;
            this.HostGroupName = settings.HostGroupName;
            this.TimeNotifications = settings.TimeNotifications;
            this.PendingSessionTimeout = settings.PendingSessionTimeout;
            this.HostGuid = settings.HostGuid;
            this.HostId = settings.HostId;
            this.EnableLoginBlock = settings.EnableLoginBlock;
            this.LoginBlockTime = settings.LoginBlockTime;
            this.EnableLoginUnblock = settings.EnableLoginUnblock;
            this.LoginUnblockTime = settings.LoginUnblockTime;

            // Refresh the paths. 
            this.InitializePaths();

            // expandPaths defaults to true here but to false in SetDefaults.
            if (expandPaths)
            {
                this.ExpandPaths();
            }

            // Set last, so that anything observing IsInitialized finds the copied values and final
            // paths already in place.
            this.IsInitialized = true;
        }

        /// <summary>
        /// Expand paths if they contain environment variables.
        /// </summary>
        public void ExpandPaths()
        {
            // The DataPath setter never stores a blank value, so this check only trips while the
            // field has never been set, as on a new or deserialized instance.
            if (string.IsNullOrEmpty(this.DataPath))
            {
                throw new ArgumentException("Data path is not set.", "DataPath");
            }

            // DataPath must be expanded first. Its setter reruns InitializePaths, and each
            // sub-path below is then built from the expanded root. Example:
            // "%ALLUSERSPROFILE%\Data" could become "C:\ProgramData\Data", giving SkinsPath
            // "C:\ProgramData\Data\Skins".
            this.DataPath = Environment.ExpandEnvironmentVariables(this.DataPath);
            this.SkinsPath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Skins"));
            this.PluginsPath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Plugins"));
            this.CachePath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Cache"));
            this.LanguagePath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Languages"));
            this.ModulesPath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Modules"));
            this.DriversPath = Environment.ExpandEnvironmentVariables(Path.Combine(this.DataPath, "Drivers"));
        }

        /// <summary>
        /// Gets the filename to the settings file in the cache directory.
        /// </summary>
        /// <param name="cacheSettingsFileName"></param>
        /// <returns></returns>
        public static bool TryGetCacheSettingsFileName(out string cacheSettingsFileName)
        {
            cacheSettingsFileName = null;

            try
            {
                // This method is static and uses the data path mirrored in the registry, not an
                // instance's DataPath. Example: "C:\Data" gives "C:\Data\Cache\Settings.gcf". Any
                // exception, such as denied registry access, becomes false with a null file name.
                var dataPath = ClientSettings.GetRegistryDataPath();

                if (!string.IsNullOrWhiteSpace(dataPath))
                {
                    dataPath = Path.Combine(dataPath, "Cache");
                    dataPath = Path.Combine(dataPath, "Settings.gcf");
                    cacheSettingsFileName = dataPath;
                    return true;
                }

                // No path in the registry; cacheSettingsFileName stays null.
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a path stored into the local machine registry. This, of course, may
        /// not roaming like the configured one but can be used as the fallback
        /// when configured data path is not availeable.
        /// </summary>
        /// <returns>A string containing the data path saved in the registry.
        /// The string may be a null reference of there is no data path value stored
        /// in the registry.</returns>
        public static string GetRegistryDataPath()
        {
            // Opened read-only. Returns null when the key is missing, or when the value is absent
            // or not a string.
            using (var subkey = Registry.LocalMachine.OpenSubKey(@"Software\CyreLia\Welvinex\", false))
            {
                return subkey?.GetValue("DataPath") as string;
            }
        }

        /// <summary>
        /// Sets a path to the registry. The path is used as a fallback if the configured data path
        /// is not available.
        /// </summary>
        /// <param name="dataPath"></param>
        public static void SetRegistryDataPath(string dataPath)
        {
            // Blank paths are rejected, so the fallback readers never receive an empty data path.
            if (string.IsNullOrWhiteSpace(dataPath))
            {
                throw new ArgumentNullException("DataPath", "Data path may not be null or empty.");
            }

            // Creating a key under LocalMachine needs write access there. Exceptions from it are
            // not caught here and reach the caller.
            using (var subkey = Registry.LocalMachine.CreateSubKey(@"Software\CyreLia\Welvinex\"))
            {
                // A null key leaves the registry unchanged, and no failure is reported.
                if (subkey == null)
                {
                    return;
                }

                subkey.SetValue("DataPath", dataPath);
            }
        }

        /// <summary>
        /// Tries to read connection data from the registry. This is used
        /// a fallback solution if the process fails to initiate using 
        /// the configured connections.
        /// </summary>
        /// <returns></returns>
        public static bool TryGetRegistryConnectionSettings(
            out string preferredIpOrHostName,
            out string preferredPort,
            out int connectionType,
            bool throwOnFail = false)
        {
            // Outputs are reset first so that every return path leaves defined values. After a
            // false return, preferredIpOrHostName may still hold the value that was read.
            preferredIpOrHostName = null;
            preferredPort = null;
            connectionType = 0;

            try
            {
                // Check machine wide settings.

                using (var subkey = Registry.LocalMachine.OpenSubKey(@"Software\CyreLia\Welvinex\", false))
                {
                    if (subkey != null)
                    {
                        // The machine-wide key wins: when it holds a non-blank host name, the user
                        // key is never read. Values must be stored as strings, because any other
                        // registry kind makes the cast throw InvalidCastException.
                        preferredIpOrHostName = (string)subkey?.GetValue("PreferredIpOrHostName", null, RegistryValueOptions.None);
                        if (!string.IsNullOrWhiteSpace(preferredIpOrHostName))
                        {
                            try
                            {
                                // A missing port value leaves preferredPort null, and the call
                                // still succeeds.
                                preferredPort = (string)subkey?.GetValue("PreferredPort", null, RegistryValueOptions.None);
                            }
                            catch (InvalidCastException)
                            {
                                if (throwOnFail)
                                {
                                    throw;
                                }

                                return false;
                            }

                            try
                            {
                                // Type is stored as a string and parsed. A value that does not
                                // parse leaves connectionType at 0, and a parsed value outside 0
                                // to 2 is reset to 0; for example, "5" yields 0.
                                var connectionTypeString = (string)subkey?.GetValue("Type", null, RegistryValueOptions.None);
                                if (!string.IsNullOrWhiteSpace(connectionTypeString)
                                    && int.TryParse(connectionTypeString, out connectionType))
                                {
                                    if (connectionType < 0 | connectionType > 2)
                                    {
                                        connectionType = 0;
                                    }

                                }
                            }
                            catch(InvalidCastException)
                            {
                                if (throwOnFail)
                                {
                                    throw;
                                }

                                return false;
                            }
                            return true;
                        }
                    }
                }

                // Check user specific settings.
                using (var subkey = Registry.CurrentUser.OpenSubKey(@"Software\CyreLia\Welvinex\", false))
                {
                    if (subkey == null)
                    {
                        return false;
                    }

                    // The user key supplies only the host name and port, so connectionType stays 0
                    // on this path.
                    preferredIpOrHostName = (string)subkey?.GetValue("PreferredIpOrHostName", null, RegistryValueOptions.None);
                    if (string.IsNullOrWhiteSpace(preferredIpOrHostName))
                    {
                        return false;
                    }


                    try
                    {
                        preferredPort = (string)subkey?.GetValue("PreferredPort", null, RegistryValueOptions.None);
                    }
                    catch (InvalidCastException)
                    {
                        if (throwOnFail)
                        {
                            throw;
                        }

                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                // Any other failure, such as denied registry access, returns false unless
                // throwOnFail is set. Exceptions rethrown by the inner handlers also pass through
                // here and are rethrown again.
                if (throwOnFail)
                {
                    throw;
                }

                return false;
            }
        }

        /// <summary>
        /// Tries to set the connection data to the registry. This is used
        /// a fallback solution if the process fails to initiate using 
        /// the configured connections.
        /// </summary>
        /// <param name="preferredIpOrHostName"></param>
        /// <param name="preferredPort"></param>
        /// <param name="connectionType"></param>
        public static bool TrySetRegistryConnectionSettings(
            string preferredIpOrHostName,
            int? preferredPort,
            int? connectionType = null)
        {
            if (string.IsNullOrWhiteSpace(preferredIpOrHostName))
            {
                throw new ArgumentNullException("preferredIpOrHostName");
            }

            if (preferredPort != null && preferredPort <= 0 && preferredPort >= 65536)
            {
                throw new ArgumentOutOfRangeException("preferredPort");
            }

            try
            {
                // Only the machine-wide key is written, which needs write access to LocalMachine.
                // A failure there returns false; only the argument checks above throw.
                using (var subkey = Registry.LocalMachine.CreateSubKey(@"Software\CyreLia\Welvinex\", true))
                {
                    if (subkey == null)
                    {
                        return false;
                    }

                    subkey.SetValue("PreferredIpOrHostName", preferredIpOrHostName);

                    if (preferredPort != null)
                    {
                        // Port and type are written as strings because
                        // TryGetRegistryConnectionSettings casts them to string. Numbers stored
                        // here would make that reader fail.
                        subkey.SetValue("PreferredPort", preferredPort.Value.ToString());
                    }
                    else
                    {
                        // A null argument removes any earlier value. The false flag keeps
                        // DeleteValue from throwing when the value does not exist.
                        subkey.DeleteValue("PreferredPort", false);
                    }

                    if (connectionType != null)
                    {
                        subkey.SetValue("Type", connectionType.Value.ToString());
                    }
                    else
                    {
                        subkey.DeleteValue("Type", false);
                    }
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Stores the flag as a DWORD of 1 or 0, matching the int cast in TryGetFileFilterSettings.
        /// Returns false instead of throwing when the key cannot be created or written.
        /// </summary>
        public static bool TrySetFileFilterSettings(bool disabled)
        {
            try
            {
                using (var subkey = Registry.LocalMachine.CreateSubKey(@"Software\CyreLia\Welvinex\", true))
                {
                    if (subkey == null)
                    {
                        return false;
                    }

                    subkey.SetValue("FileFilterDisabled", disabled ? 1 : 0);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the file filter is disabled.
        /// </summary>
        /// <param name="disabled"></param>
        /// <returns></returns>
        public static bool TryGetFileFilterSettings(out bool disabled)
        {
            disabled = false;

            try
            {
                // Check machine wide settings.

                using (var subkey = Registry.LocalMachine.OpenSubKey(@"Software\CyreLia\Welvinex\", false))
                {
                    if (subkey != null)
                    {
                        // A missing value counts as not disabled, and the method still returns
                        // true. A value stored as anything other than a DWORD makes the cast
                        // throw, so the method returns false.
                        var i = (int)subkey.GetValue("FileFilterDisabled", 0);
                        disabled = i != 0;
                        return true;
                    }

                    // False here means the key itself is missing, not that the filter is enabled.
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same contract as TryGetFileFilterSettings, but for the RegistryFilterDisabled value. It
        /// returns true with disabled false when the key exists but the value does not.
        /// </summary>
        public static bool TryGetRegistryFilterSettings(out bool disabled)
        {
            disabled = false;

            try
            {
                // Check machine wide settings.

                using (var subkey = Registry.LocalMachine.OpenSubKey(@"Software\CyreLia\Welvinex\", false))
                {
                    if (subkey != null)
                    {
                        var i = (int)subkey.GetValue("RegistryFilterDisabled", 0);
                        disabled = i != 0;
                        return true;
                    }

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the whole parent tree under Software, not just this product's key, first in
        /// LocalMachine and then in CurrentUser. Missing trees are ignored. Opening
        /// LocalMachine\Software for writing needs administrative rights; if that fails, the user
        /// hive is left untouched and false is returned.
        /// </summary>
        public static bool TryDeleteRegistrySettings()
        {
            try 
            {
                using(var key = Registry.LocalMachine.OpenSubKey(@"Software", true))
                {
                    key?.DeleteSubKeyTree(@"CyreLia", false);
                }

                using (var key = Registry.CurrentUser.OpenSubKey(@"Software", true))
                {
                    key?.DeleteSubKeyTree(@"CyreLia", false);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public

        #endregion

        override
        void SaveSettings()
        {
            // The data path is mirrored to the registry before the base save, so static readers
            // such as TryGetCacheSettingsFileName can locate the data without loading these
            // settings. A registry failure throws from here, and the base save then does not run.
            if (!string.IsNullOrWhiteSpace(this.DataPath))
            {
                SetRegistryDataPath(this.DataPath);
            }

            base.SaveSettings();
        }

        #region De-serialization handlers

        /// <summary>
        /// Called when de-serialization occurs.
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext sc)
        {
        }

        #endregion

    }
}
