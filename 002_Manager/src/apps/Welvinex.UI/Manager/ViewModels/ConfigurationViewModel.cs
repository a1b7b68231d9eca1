/*
 * Holds the editable state of the configuration screen: network, web, SMTP, backup, session,
 * client shell, registration and waiting-line settings, plus one imported child view model per
 * editable section. SetConfiguration copies a ConfigurationRoot into the properties through small
 * Set* helpers and then clears modification tracking, so loaded values do not count as user edits.
 * GetConfiguration walks the matching Get* helpers to build a new ConfigurationRoot from the
 * current property values. Validity and modification state combine this object's own tracking with
 * every model in ChildModels. The AfterValidatePropery and OnPropertyChanged overrides add
 * cross-field rules for the two service ports, the PFX certificate fields and the SMTP fields.
 * OnImportsSatisfied runs after MEF has set the imports; it wires child error and collection
 * events to re-evaluate the Accept and Cancel commands and fills ChildModels.
 */
using CoreLib;
using Welvinex;
using Manager.Services;
using Manager.Views;
using ServerService;
using ServerService.Reporting;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.ViewModels;
using SharedLib.Views;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Input;
using Win32API.Headers.Shlobj.Defenitions;

namespace Manager.ViewModels
{

    /// <summary>
    /// Exported to MEF under its own type, with the view supplied through the importing
    /// constructor. Every section view model below is a property import, so all of them are still
    /// null inside the constructor and can only be used once OnImportsSatisfied has run.
    /// </summary>
    [Export(typeof(ConfigurationViewModel))]
    public class ConfigurationViewModel : SelectViewModelBaseOfType<SectionSeletionViewModel, IView>, IPartImportsSatisfiedNotification
    {

        /// <summary>
        /// Value shown before any configuration is loaded; SetServiceNetworkConfig overwrites it
        /// from the service network section, and GetServiceNetworkConfig writes it back as
        /// BindIpAddress.
        /// </summary>
        private string bindAddress = "0.0.0.0";

        /// <summary>
        /// Starting multicast address before loading; it is replaced by the service network
        /// section's MulticastIpAddress and validated by IPV4Validation through the
        /// MulticastAddress setter.
        /// </summary>
        private string multicastAddress = "244.0.0.0";

        /// <summary>
        /// Starting bind port. It differs from managerBindPort because AfterValidatePropery reports
        /// VE_INVALID_PORT whenever the bind port and the manager port hold the same number.
        /// </summary>
        private int bindPort = 44966;

        /// <summary>
        /// Backing field for ManagerPort, which maps to ServiceNetworkConfig.ManagerBindPort on
        /// load and save.
        /// </summary>
        private int managerBindPort = 44967;

        private int multicastPort = 47874;

        /// <summary>
        /// Starting multicast time-to-live; the MulticastTimeToLive property declares Range(0,
        /// 255).
        /// </summary>
        private int multicastTimeToLive = 1;

        /// <summary>
        /// Token path kept as plain text; nothing in this class expands it. It is written back
        /// unchanged as ServiceFileSystemConfig.UsersDataPath.
        /// </summary>
        private string usersDataPath = "@APPDATA@";

        /// <summary>
        /// Same token as usersDataPath; SetServiceFileSystemConfig replaces both from the loaded
        /// file system section.
        /// </summary>
        private string defaultsUserDataPath = "@APPDATA@";

        /// <summary>
        /// Starts at Nothing, which is one of the six entries offered by LogoutActions.
        /// </summary>
        private SharedLib.LogoutAction logoutAction = SharedLib.LogoutAction.Nothing;

        /// <summary>
        /// Uses the letter-plus-colon form that DriveLetters generates, so the default matches one
        /// of its 26 entries.
        /// </summary>
        private string personalStorageDriveLetter = "U:";

        /// <summary>
        /// Environment-variable path stored as text and not expanded here; ClientDataPath limits it
        /// to 255 characters and marks it Required.
        /// </summary>
        private string clientDataPath = "%ALLUSERSPROFILE%\\Application Data\\CyreLia\\Welvinex Client\\";

        private ConfigurationSection currentSection;

        private object currentView;

        /// <summary>
        /// Created on first read of ChildModels; OnImportsSatisfied clears and refills it with the
        /// imported section models.
        /// </summary>
        private HashSet<ISelectViewModelBase> childModels;

        private string subscriptionUserName;

        private string subscriptionPassword;

        private ServerService.ILicenseV2 license;

        private bool registerdOnly;

        private bool restoreHostnames;

        private bool autoDiscoverClients;

        private bool enableWebPortal;

        private int webPortalPort;

        private int sslPort;

        private bool enableSsl;

        private string pfxPath;

        private string pfxPassword;

        private string tokenSecret;

        private string _externalHost;

        private string smtpHost;

        private string smtpUsername;

        private string smtpPassword;

        private string smtpReplyToAddress;

        private int smtpPort;

        private bool smtpEnableTLS;

        private bool smtpEnableAuthentication;

        private bool smtpEnable;

        private SharedLib.SMTPSecurity smtpSecurity;

        /// <summary>
        /// Holds the deferred LINQ query built on first read of SMTPSecurityOptions, not a
        /// materialized list.
        /// </summary>
        private IEnumerable<SelectDisplayViewModel<SharedLib.SMTPSecurity>> smtpSecurityOptions;

        private bool loginBlockEnable;

        private bool loginUnblockEnable;

        private int loginBlockTime;

        private int loginUnblockTime;

        private string shellSkin;

        private string timeNotificationMessage;

        private string clientLanguage;

        /// <summary>
        /// Backing field for ClientLanguages; the getter swaps a null value for a new empty
        /// dictionary.
        /// </summary>
        private Dictionary<string, string> clientLanguages;

        private bool isDesktopEnabled;

        private Dictionary<LogoutAction, string> logoutActions;

        /// <summary>
        /// Flag set built from the CSIDL integers in the client shell section and turned back into
        /// integers by GetClientShellConfig.
        /// </summary>
        private CSIDLFlag virtualDesktopItems;

        private TimeNotificationsViewModel timeNotifications;

        private int timeLeftWarning;

        private TimeLeftWarningType timeLeftWarningType;

        private bool disableStartMenu;

        private bool stickyShell;

        private bool disableDesktopSwitching;

        private bool isGracePeriodEnabled;

        private int gracePeriodTime;

        /// <summary>
        /// Filled on first read of DriveLetters and reused afterwards.
        /// </summary>
        private List<string> driveLetters;

        /// <summary>
        /// Filled on first read of FreeSpaceAllocations with seven fixed percentage labels.
        /// </summary>
        private Dictionary<FreeSpaceAllocations, string> freeSpaceAllocations;

        private string mounterPath;

        private string mounterOptions;

        private int personalStorageSize;

        private int pendingSessionTimeout;

        private bool isPersonalStorageEnabled;

        private bool allocateDiskSpace;

        private bool terminatePendingSessions;

        private bool logoutDisconnectedClients;

        private bool withholdUnpaidSessionDeposits;

        private bool autoLoginGuestsAfterDepositOrTimeSale;

        private bool autoUpdateClient;

        private bool autoDowngradeClient;

        private bool confirmLogout;

        private int turnOffTimeOut;

        private FreeSpaceAllocations diskAllocation;

        private KnownFolderTypes redirectedFolders;

        /// <summary>
        /// Single source for two ClientConfig booleans, TurnOffIdleComputers and
        /// TurnOffIdleSleepEnable; SetClientConfig and GetClientConfig convert between them.
        /// </summary>
        private PowerSaveMode powerSaveMode;

        private bool automaticReloginMembers;

        private bool automaticReloginGuests;

        private bool forceUserBalanceReprocess;

        private bool isOrderingEnabled;

        private bool executeBatchFilesOnComputers;

        private bool isClientRegistrationEnabled;

        private bool isWebRegistrationEnabled;

        private RegistrationVerificationMethod verificationMethod;

        private Welvinex.UserRecoveryMethod recoveryMethod;

        private bool isAgeRatingsEnabled;

        private string managerPassword;

        private bool autoInvoiceGuest;

        private bool autoInvoiceMembers;

        private bool autoPayGuests;

        private bool autoPayMembers;

        private bool isConcurrentExecutionLimitEnabled;

        /// <summary>
        /// Backing field for InvoiceGuestsAfter; SetServiceGeneralConfig sets it to 30 when the
        /// guest auto-invoice section is missing.
        /// </summary>
        private int invoiceGuetsAfter;

        private int invoiceMembersAfter;

        private int confirmationCodeLength;

        private Welvinex.KeyGenerationCharacters confirmationCodeCharacters;

        /// <summary>
        /// The three lookup dictionaries below are built on first read of their properties and
        /// cached for the life of the view model.
        /// </summary>
        private Dictionary<RegistrationVerificationMethod, string> verificationMethods;

        private Dictionary<Welvinex.UserRecoveryMethod, string> recoveryMethods;

        private Dictionary<Welvinex.KeyGenerationCharacters, string> confirmationCodeCharactersAvailable;

        private DayOfWeek firstDayOfWeek;

        /// <summary>
        /// Nullable, so a business day bound can stay unset; null passes through the property
        /// unchanged.
        /// </summary>
        private TimeSpan? businessDayStart;

        private TimeSpan? businessDayEnd;

        private string businessName;

        private string businessEmail;

        private string businessWebSite;

        private bool enableLogoutGreacePeriod;

        private bool removeFromAllOnLogin;

        private int logoutGracePeriod;

        private int nextInLineTime;

        private int removeTime;

        private string backupFolder;

        private int maxBackupFiles;

        /// <summary>
        /// Nullable backup time copied to and from ServiceBackupConfig.Time.
        /// </summary>
        private TimeSpan? backupTime;

        private bool isBackupEnabled;

        /// <summary>
        /// Raised by OnPreviewMouseDown, which forwards the view's preview mouse events to
        /// subscribers.
        /// </summary>
        public event MouseEventHandler SelectionMouseEvent;

        /// <summary>
        /// Raised by OnPreviewKeyDown with the view's preview key events.
        /// </summary>
        public event KeyboardEventHandler SelectionKeyboardEvent;

        /// <summary>
        /// Needed by the lazy lookups (LogoutActions, VerificationMethods, RecoveryMethods,
        /// ConfirmationCodeCharactersAvailable, SMTPSecurityOptions), by DaysOfWeek and by the port
        /// validation message, so none of these may be read before imports are satisfied.
        /// </summary>
        [Import]
        public LocalizationService LocalizationService
        {
            get;
            set;
        }

        [Import]
        public IEntityDependencyLocator EntityLocator
        {
            get;
            protected set;
        }

        /// <summary>
        /// Used while loading to get a fresh exported instance for each report schedule, recipient,
        /// report task and time notification.
        /// </summary>
        [Import]
        public CompositionService CompositionService
        {
            get;
            protected set;
        }

        /// <summary>
        /// Like the other section imports, its validity and pending edits reach IsValid and
        /// HasModifications only through ChildModels, which OnImportsSatisfied fills.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public HostsEditViewModel Hosts
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public MappingsViewModel Mapping
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public EnvironmentViewModel Environment
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public PluginLibsViewModel PluginLib
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public TasksViewModel Task
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public HostGroupsViewModel HostGroup
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public UserGroupsViewModel UserGroup
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public AppGroupsViewModel AppGroup
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public OperatorsViewModel Operator
        {
            get;
            private set;
        }
        [IgnorePropertyModification]
        [Import]
        public HostLayoutGroupsViewModel LayoutGroups { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public SecurityProfilesViewModel SecurityProfile { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public MonetaryUnitsViewModel MonetaryUnits { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public TaxesViewModel Taxes { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public BillProfilesViewModel BillingProfiles { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public ProductsViewModel Products { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public ProductGroupsViewModel ProductGroups { get; protected set; }

        /// <summary>
        /// Besides joining ChildModels, its error and collection changes are hooked in
        /// OnImportsSatisfied so the Accept and Cancel commands re-evaluate.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public AttributesViewModel Attributes { get; set; }

        [IgnorePropertyModification]
        [Import]
        public PresetsViewModel Presets { get; set; }

        [IgnorePropertyModification]
        [Import]
        public PriorityViewModel Priority { get; set; }

        [IgnorePropertyModification]
        [Import]
        public RegistersViewModel Registers { get; protected set; }
        [IgnorePropertyModification]
        [Import]
        public AssetTypesViewModel AssetTypes { get; protected set; }

        [IgnorePropertyModification]
        [Import]
        public WaitingLinesEditViewModel WaitingLines { get; protected set; }

        /// <summary>
        /// OnImportsSatisfied also sets its Parent to this view model after hooking its error and
        /// collection events.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public PaymentMethodsEditViewModel PaymentMethods { get; set; }

        /// <summary>
        /// Rebuilt from the scheduler section by SetReportMailingSchedulerConfig and read back item
        /// by item by GetReportMailingSchedulerConfig.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public ReportsMailScheduleViewModel ReportMailSchedule { get; set; }

        /// <summary>
        /// Its SelectedChanged event re-evaluates ResetUserAgreementStatesCommand.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public UserAgreementsViewModel UserAgreements { get; set; }

        [IgnorePropertyModification]
        [Import]
        public HdmiDevicesViewModel HdmiDevices { get; private set; }

        [IgnorePropertyModification]
        [Import]
        public AssistanceRequestTypesViewModel AssistanceRequestTypes { get; private set; }

        /// <summary>
        /// Receives the scalar payment provider settings in SetPaymentProvidersConfig; it is one of
        /// the four models whose modifications SetConfiguration resets.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public PaymentProvidersConfigViewModel PaymentProvidersConfig { get; private set; }

        /// <summary>
        /// Holds the preset amounts as items; load fills it sorted ascending and save reads the
        /// items in their current order.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public PaymentProviderPresetsViewModel PaymentProviderPresets { get; private set; }

        /// <summary>
        /// Never returns null: the set is created on first read. Being a HashSet, adding the same
        /// instance twice keeps a single entry.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<ISelectViewModelBase> ChildModels
        {
            get
            {
                if (this.childModels == null)
                {
                    this.childModels = new HashSet<ISelectViewModelBase>();
                }
                return this.childModels;
            }
        }

        /// <summary>
        /// Assigned from outside this class; OnResetCommands raises CanExecuteChanged with a null
        /// check, so it may stay unset.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand AcceptCommand { get; set; }

        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand CancelCommand { get; set; }

        /// <summary>
        /// UserAgreements_SelectedChanged calls RaiseCanExecuteChanged on it without a null check,
        /// so it must be assigned before the user agreement selection changes.
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand ResetUserAgreementStatesCommand { get; set; }

        /// <summary>
        /// Plain notifying property; the Set* and Get* helpers never read it.
        /// </summary>
        [IgnorePropertyModification]
        public ConfigurationSection CurrentSection
        {
            get
            {
                return this.currentSection;
            }
            set
            {
                this.SetProperty<ConfigurationSection>(ref this.currentSection, value, "CurrentSection");
            }
        }

        /// <summary>
        /// Only code inside this assembly can set it, through the internal setter; it raises a
        /// change notification like CurrentSection.
        /// </summary>
        [IgnorePropertyModification]
        public object CurrentView
        {
            get
            {
                return this.currentView;
            }
            internal set
            {
                this.SetProperty<object>(ref this.currentView, value, "CurrentView");
            }
        }

        /// <summary>
        /// Required, at most 25 characters. When the subscription section is missing,
        /// SetGlobalSubscriptionConfig returns early and the previous value stays.
        /// </summary>
        [RequiredAttribute]
        [StringLengthAttribute(25)]
        public string SubscriptionUsername
        {
            get
            {
                return this.subscriptionUserName;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.subscriptionUserName, value, "SubscriptionUsername");
            }
        }

        [RequiredAttribute]
        [StringLengthAttribute(25)]
        public string SubscriptionPassword
        {
            get
            {
                return this.subscriptionPassword;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.subscriptionPassword, value, "SubscriptionPassword");
            }
        }

        /// <summary>
        /// Raises a change notification on set; the configuration helpers never read or write it.
        /// </summary>
        [IgnorePropertyModification]
        public ServerService.ILicenseV2 License
        {
            get
            {
                return this.license;
            }
            set
            {
                this.SetProperty<ServerService.ILicenseV2>(ref this.license, value, "License");
            }
        }
        #region Database Config
        /// <summary>
        /// These three are plain auto-properties with no change notification or validation call.
        /// SetServiceDatabaseConfig and GetSercviceDatabaseConfig copy them directly.
        /// </summary>
        public SharedLib.DatabaseType DbType { get; set; }

        [Required]
        public string DbConnectionString { get; set; }

        /// <summary>
        /// Nullable, and null is carried through to ServiceDatabaseConfig.CommandTimeout unchanged.
        /// </summary>
        public int? CommandTimeout { get; set; }

        #endregion

        #region Service config

        /// <summary>
        /// Checked against IPV4Validation and Required when set through the validating setter.
        /// </summary>
        [IPV4Validation]
        [Required]
        public string BindAddress
        {
            get
            {
                return this.bindAddress;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.bindAddress, value, "BindAddress");
            }
        }

        [IPV4Validation]
        [Required]
        public string MulticastAddress
        {
            get
            {
                return this.multicastAddress;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.multicastAddress, value, "MulticastAddress");
            }
        }

        /// <summary>
        /// AfterValidatePropery compares a new value with the current ManagerPort; for example,
        /// setting 44967 while ManagerPort is 44967 puts VE_INVALID_PORT on BindPort.
        /// </summary>
        [Required]
        [RangeAttribute(1, 65536)]

        public int BindPort
        {
            get
            {
                return this.bindPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.bindPort, value, "BindPort");
            }
        }

        /// <summary>
        /// Mirror of the BindPort rule: an error is attached to ManagerPort when its new value
        /// equals the current BindPort.
        /// </summary>
        [Required]
        [RangeAttribute(1, 65536)]
        public int ManagerPort
        {
            get
            {
                return this.managerBindPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.managerBindPort, value, "ManagerPort");
            }
        }

        [Required]
        [Range(1, 65536)]
        public int MulticastPort
        {
            get
            {
                return this.multicastPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.multicastPort, value, "MulticastPort");
            }
        }

        /// <summary>
        /// The time-to-live must stay within 0 to 255 by its Range attribute; the value is stored
        /// as ServiceNetworkConfig.MulticastTtl.
        /// </summary>
        [Required]
        [Range(0, 255)]
        public int MulticastTimeToLive
        {
            get
            {
                return this.multicastTimeToLive;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.multicastTimeToLive, value, "MulticastTimeToLive");
            }
        }

        /// <summary>
        /// Uses SetProperty rather than SetPropertyAndValidate, like the other network booleans.
        /// </summary>
        [Required]
        public bool RegisteredOnly
        {
            get
            {
                return this.registerdOnly;
            }
            set
            {
                this.SetProperty<bool>(ref this.registerdOnly, value, "RegisteredOnly");
            }
        }

        [Required]
        public bool RestoreHostnames
        {
            get
            {
                return this.restoreHostnames;
            }
            set
            {
                this.SetProperty<bool>(ref this.restoreHostnames, value, "RestoreHostnames");
            }
        }

        [Required]
        public bool AutoDiscoverClients
        {
            get
            {
                return this.autoDiscoverClients;
            }
            set
            {
                this.SetProperty<bool>(ref this.autoDiscoverClients, value, "AutoDiscoverClients");
            }
        }

        /// <summary>
        /// Limited to 255 characters and required; it maps to
        /// ServiceFileSystemConfig.UsersDataPath.
        /// </summary>
        [Required]
        [StringLengthAttribute(255)]
        public string UsersDataPath
        {
            get
            {
                return this.usersDataPath;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.usersDataPath, value, "UsersDataPath");
            }
        }

        [Required]
        [StringLengthAttribute(255)]

        public string DefaultsUserDataPath
        {
            get
            {
                return this.defaultsUserDataPath;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.defaultsUserDataPath, value, "DefaultsUserDataPath");
            }
        }

        /// <summary>
        /// A change here re-runs the PFX rules in AfterValidatePropery: PFX errors are cleared
        /// unless both this and EnableSSL are true.
        /// </summary>
        public bool EnableWebPortal
        {
            get
            {
                return this.enableWebPortal;
            }
            set
            {
                this.SetPropertyAndValidate<bool>(ref this.enableWebPortal, value, "EnableWebPortal");
            }
        }

        /// <summary>
        /// Set to 80 when the loaded service has no web section.
        /// </summary>
        [Required]
        [RangeAttribute(1, 65536)]
        public int WebPortalPort
        {
            get
            {
                return this.webPortalPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.webPortalPort, value, "WebPortalPort");
            }
        }

        /// <summary>
        /// Set to 443 when the loaded service has no web section.
        /// </summary>
        [Required]
        [RangeAttribute(1, 65536)]
        public int SSLPort
        {
            get
            {
                return this.sslPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.sslPort, value, "SSLPort");
            }
        }

        /// <summary>
        /// Together with EnableWebPortal, it decides whether PFXPath and PFXPassword errors are
        /// kept or cleared.
        /// </summary>
        public bool EnableSSL
        {
            get
            {
                return this.enableSsl;
            }
            set
            {
                this.SetPropertyAndValidate<bool>(ref this.enableSsl, value, "EnableSSL");
            }
        }

        /// <summary>
        /// Errors on this field only survive while both EnableWebPortal and EnableSSL are true;
        /// otherwise AfterValidatePropery removes them right after validation.
        /// </summary>
        [MaxLengthAttribute(255)]
        public string PFXPath
        {
            get
            {
                return this.pfxPath;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.pfxPath, value, "PFXPath");
            }
        }

        /// <summary>
        /// Shares the PFXPath rule: validation errors are dropped whenever the web portal or SSL is
        /// off.
        /// </summary>
        [MaxLengthAttribute(255)]
        public string PFXPassword
        {
            get
            {
                return this.pfxPassword;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.pfxPassword, value, "PFXPassword");
            }
        }

        /// <summary>
        /// Copied to and from the web section unchanged. When the web section is missing, the
        /// previously held value is left as it was.
        /// </summary>
        public string TokenSecret
        {
            get
            {
                return tokenSecret;
            }
            set
            {
                SetPropertyAndValidate(ref tokenSecret, value, nameof(TokenSecret));
            }
        }

        /// <summary>
        /// Limited to 255 characters. Like TokenSecret, it keeps its earlier value when no web
        /// section is loaded.
        /// </summary>
        [MaxLengthAttribute(255)]
        public string ExternalHost
        {
            get { return _externalHost; }
            set { SetPropertyAndValidate(ref _externalHost, value, nameof(ExternalHost)); }
        }

        #endregion

        #region SMTP config
        /// <summary>
        /// The DefaultValue attribute is metadata only; nothing in this class applies it. A missing
        /// SMTP section gets its values from SMTPConfig.SetDefaults instead.
        /// </summary>
        [DefaultValue("smtp.yourservername.com")]
        [Required]
        public string SMTPHost
        {
            get
            {
                return this.smtpHost;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.smtpHost, value, "SMTPHost");
            }
        }

        /// <summary>
        /// Required, but errors on it are removed while SMTPEnable is false, and also when
        /// authentication is switched off while SMTP is enabled.
        /// </summary>
        [Required]
        [StringLengthAttribute(255)]
        public string SMTPUsername
        {
            get
            {
                return this.smtpUsername;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.smtpUsername, value, "SMTPUsername");
            }
        }

        /// <summary>
        /// Follows the same clearing rules as SMTPUsername, both on validation and when SMTPEnable
        /// or SMTPEnableAuthentication changes.
        /// </summary>
        [Required]
        [StringLengthAttribute(255)]
        public string SMTPPassword
        {
            get
            {
                return this.smtpPassword;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.smtpPassword, value, "SMTPPassword");
            }
        }

        /// <summary>
        /// Validated with EmailNullEmptyValidationAttribute. AfterValidatePropery clears its errors
        /// while SMTP is disabled, but the SMTPEnable toggle handler does not touch them.
        /// </summary>
        [EmailNullEmptyValidationAttribute]
        public string SMTPReplyToAddress
        {
            get
            {
                return this.smtpReplyToAddress;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.smtpReplyToAddress, value, "SMTPReplyToAddress");
            }
        }

        /// <summary>
        /// Range 1 to 65536. Errors on it are dropped while SMTP is disabled and re-checked when
        /// SMTP is switched on.
        /// </summary>
        [DefaultValue(465)]
        [Range(1, 65536)]
        public int SMTPPort
        {
            get
            {
                return this.smtpPort;
            }
            set
            {
                this.SetPropertyAndValidate<int>(ref this.smtpPort, value, "SMTPPort");
            }
        }

        /// <summary>
        /// Maps to SMTPConfig.UseSSL in both directions, so the name differs from the stored field.
        /// </summary>
        public bool SMTPEnableTLS
        {
            get
            {
                return this.smtpEnableTLS;
            }
            set
            {
                this.SetPropertyAndValidate<bool>(ref this.smtpEnableTLS, value, "SMTPEnableTLS");
            }
        }

        /// <summary>
        /// The stored value is a deferred query, so each enumeration runs Loc again and creates new
        /// SelectDisplayViewModel instances, one per SMTPSecurity enum value. Because the query is
        /// built on first read, LocalizationService must already be imported.
        /// </summary>
        public IEnumerable<SelectDisplayViewModel<SharedLib.SMTPSecurity>> SMTPSecurityOptions
        {
            get
            {
                if (this.smtpSecurityOptions == null)
                {
                    this.smtpSecurityOptions = from x in Enum.GetValues(typeof(SharedLib.SMTPSecurity)).OfType<SharedLib.SMTPSecurity>()
                                               select new SelectDisplayViewModel<SharedLib.SMTPSecurity>()
                                               {
                                                   DisplayValue = this.LocalizationService.Loc(x),
                                                   Value = x
                                               };
                }
                return this.smtpSecurityOptions;
            }
        }

        /// <summary>
        /// Bound against the Value of the SMTPSecurityOptions entries and copied to and from
        /// SMTPConfig.SMTPSecurity.
        /// </summary>
        public SharedLib.SMTPSecurity SMTPSecurity
        {
            get
            {
                return this.smtpSecurity;
            }
            set
            {
                this.SetPropertyAndValidate<SharedLib.SMTPSecurity>(ref this.smtpSecurity, value, "SMTPSecurity");
            }
        }

        /// <summary>
        /// OnPropertyChanged reacts to a change here only while SMTP is enabled, clearing or
        /// re-validating the username and password.
        /// </summary>
        public bool SMTPEnableAuthentication
        {
            get
            {
                return this.smtpEnableAuthentication;
            }
            set
            {
                this.SetPropertyAndValidate<bool>(ref this.smtpEnableAuthentication, value, "SMTPEnableAuthentication");
            }
        }

        /// <summary>
        /// Set through SetProperty. OnPropertyChanged watches this name to clear the SMTP field
        /// errors or to validate them again.
        /// </summary>
        public bool SMTPEnable
        {
            get
            {
                return this.smtpEnable;
            }
            set
            {
                this.SetProperty<bool>(ref this.smtpEnable, value, "SMTPEnable");
            }
        }
        #endregion

        #region SMSGateWay Config

        /// <summary>
        /// Only IsSMSGateWayEnabled and Current are carried to and from SMSGatewayConfig; its
        /// SelectedChanged and ErrorsChanged events re-evaluate commands.
        /// </summary>
        [IgnorePropertyModification]
        [Import]
        public SmsProvidersViewModel SMSGateWayProviders { get; set; }

        #endregion

        #region Common Config

        /// <summary>
        /// This and the three properties that follow belong to the global reservation section.
        /// SetReservationConfig fills them, using SetDefaults values when that section is missing.
        /// </summary>
        public bool LoginBlockEnable
        {
            get
            {
                return loginBlockEnable;
            }
            set
            {
                SetProperty(ref loginBlockEnable, value, nameof(LoginBlockEnable));
            }
        }

        public int LoginBlockTime
        {
            get
            {
                return loginBlockTime;
            }
            set
            {
                SetProperty(ref loginBlockTime, value, nameof(LoginBlockTime));
            }
        }
       
        public bool LoginUnblockEnable
        {
            get
            {
                return loginUnblockEnable;
            }
            set
            {
                SetProperty(ref loginUnblockEnable, value, nameof(LoginUnblockEnable));
            }
        }
       
        public int LoginUnblockTime
        {
            get
            {
                return loginUnblockTime;
            }
            set
            {
                SetProperty(ref loginUnblockTime, value, nameof(LoginUnblockTime));
            }
        }

        /// <summary>
        /// Mapped directly to ClientShellConfig.IsDesktopEnabled on load and save.
        /// </summary>
        public bool IsDesktopEnabled
        {
            get
            {
                return isDesktopEnabled;
            }
            set
            {
                SetProperty(ref isDesktopEnabled, value, nameof(IsDesktopEnabled));
            }
        }

        /// <summary>
        /// Stored as ClientShellConfig.SkinName.
        /// </summary>
        public string ShellSkin
        {
            get
            {
                return this.shellSkin;
            }
            set
            {
                this.SetPropertyAndValidate<string>(ref this.shellSkin, value, "ShellSkin");
            }
        }

        public string TimeNotificationMessage
        {
            get { return timeNotificationMessage; }
            set { SetPropertyAndValidate(ref timeNotificationMessage, value, nameof(TimeNotificationMessage)); }
        }

        /// <summary>
        /// One of the keys offered by LogoutActions; it is copied straight to and from the client
        /// shell section.
        /// </summary>
        public LogoutAction LogoutAction
        {
            get
            {
                return logoutAction;
            }
            set
            {
                SetProperty(ref logoutAction, value, nameof(LogoutAction));
            }
        }

        /// <summary>
        /// Built once on first read with six entries, each labelled through the enum overload of
        /// Loc, and then cached.
        /// </summary>
        public Dictionary<LogoutAction, string> LogoutActions
        {
            get
            {
                if (logoutActions == null)
                {
                    logoutActions = new Dictionary<LogoutAction, string>()
                    {
                        { LogoutAction.Nothing, LocalizationService.Loc(LogoutAction.Nothing) },
                        { LogoutAction.ShellDown, LocalizationService.Loc(LogoutAction.ShellDown) },
                        { LogoutAction.ShutDown, LocalizationService.Loc(LogoutAction.ShutDown) },
                        { LogoutAction.Hibernate, LocalizationService.Loc(LogoutAction.Hibernate) },
                        { LogoutAction.Reboot, LocalizationService.Loc(LogoutAction.Reboot) },
                        { LogoutAction.Standby, LocalizationService.Loc(LogoutAction.Standby) },
                    };
                }
                return logoutActions;
            }
        }

        /// <summary>
        /// Flag value rebuilt from the shell section's CSIDL list; GetClientShellConfig turns it
        /// back into a list of integers.
        /// </summary>
        public CSIDLFlag VirtualDesktopItems
        {
            get
            {
                return virtualDesktopItems;
            }
            set
            {
                SetProperty(ref virtualDesktopItems, value, nameof(VirtualDesktopItems));
            }
        }

        /// <summary>
        /// Never returns null. Setting null stores null, and the next read replaces it with a new
        /// empty dictionary. The Set* helpers never fill it.
        /// </summary>
        public Dictionary<string, string> ClientLanguages
        {
            get
            {
                if (clientLanguages == null)
                {
                    clientLanguages = new Dictionary<string, string>();
                }
                return clientLanguages;
            }
            set
            {
                SetProperty(ref clientLanguages, value, nameof(ClientLanguages));
            }
        }

        /// <summary>
        /// Imported but also settable. SetClientShellConfig refills its items from the loaded
        /// notifications, and GetClientShellConfig converts them back with ToSource.
        /// </summary>
        [Import]
        [IgnorePropertyModification]
        public TimeNotificationsViewModel TimeNotifications
        {
            get
            {
                return timeNotifications;
            }
            set
            {
                SetProperty(ref timeNotifications, value, nameof(TimeNotifications));
            }
        }

        /// <summary>
        /// Copied to and from ClientShellConfig.TimeLeftWarning; TimeLeftWarningType travels next
        /// to it.
        /// </summary>
        public int TimeLeftWarning
        {
            get { return timeLeftWarning; }
            set { SetProperty(ref timeLeftWarning, value, nameof(TimeLeftWarning)); }
        }

        public TimeLeftWarningType TimeLeftWarningType
        {
            get { return timeLeftWarningType; }
            set { SetProperty(ref timeLeftWarningType, value, nameof(TimeLeftWarningType)); }
        }

        /// <summary>
        /// Maps to the shell section's DisableStarMenu field.
        /// </summary>
        public bool DisableStartMenu
        {
            get
            {
                return disableStartMenu;
            }
            set
            {
                SetProperty(ref disableStartMenu, value, nameof(DisableStartMenu));
            }
        }

        public bool StickyShell
        {
            get
            {
                return stickyShell;
            }
            set
            {
                SetProperty(ref stickyShell, value, nameof(StickyShell));
            }
        }

        public bool DisableDesktopSwitching
        {
            get
            {
                return disableDesktopSwitching;
            }
            set
            {
                SetProperty(ref disableDesktopSwitching, value, nameof(DisableDesktopSwitching));
            }
        }

        /// <summary>
        /// Client shell grace period, kept in ClientShellConfig. It is separate from
        /// EnableLogoutGreacePeriod, which belongs to the waiting-line section.
        /// </summary>
        public bool IsGracePeriodEnabled
        {
            get
            {
                return isGracePeriodEnabled;
            }
            set
            {
                SetProperty(ref isGracePeriodEnabled, value, nameof(IsGracePeriodEnabled));
            }
        }

        public int GracePeriodTime
        {
            get
            {
                return gracePeriodTime;
            }
            set
            {
                SetProperty(ref gracePeriodTime, value, nameof(GracePeriodTime));
            }
        }

        /// <summary>
        /// Built once with 26 entries from "A:" to "Z:" and reused afterwards.
        /// </summary>
        public List<string> DriveLetters
        {
            get
            {
                if (driveLetters == null)
                {
                    driveLetters = new List<string>();
                    // 65 to 90 are the character codes of 'A' to 'Z'; for example i = 67 gives
                    // 'C', and appending ":" gives "C:".
                    for (int i = 65; i <= 90; i++)
                    {
                        driveLetters.Add(System.Convert.ToChar(i) + ":");
                    }
                }
                return driveLetters;
            }
        }

        /// <summary>
        /// Copied to and from ClientShellConfig.Language.
        /// </summary>
        public string ClientLanguage
        {
            get { return this.clientLanguage; }
            set { this.SetProperty<string>(ref this.clientLanguage, value, nameof(ClientLanguage)); }
        }

        /// <summary>
        /// Also raises a change for TerminatePendingSessionsOrLogoutDisconnectedClients, because
        /// that property is computed from this one.
        /// </summary>
        public bool TerminatePendingSessions
        {
            get
            {
                return terminatePendingSessions;
            }
            set
            {
                SetProperty(ref terminatePendingSessions, value, nameof(TerminatePendingSessions));
                RaisePropertyChanged(nameof(TerminatePendingSessionsOrLogoutDisconnectedClients));
            }
        }

        /// <summary>
        /// Like TerminatePendingSessions, it notifies the combined property after its own change.
        /// </summary>
        public bool LogoutDisconnectedClients
        {
            get { return logoutDisconnectedClients; }
            set
            {
                SetProperty(ref logoutDisconnectedClients, value, nameof(LogoutDisconnectedClients));
                RaisePropertyChanged(nameof(TerminatePendingSessionsOrLogoutDisconnectedClients));
            }
        }

        public bool WithholdUnpaidSessionDeposits
        {
            get
            {
                return withholdUnpaidSessionDeposits;
            }
            set
            {
                SetProperty(ref withholdUnpaidSessionDeposits, value, nameof(WithholdUnpaidSessionDeposits));
            }
        }
        
        public bool AutoLoginGuestsAfterDepositOrTimeSale
        {
            get
            {
                return autoLoginGuestsAfterDepositOrTimeSale;
            }
            set
            {
                SetProperty(ref autoLoginGuestsAfterDepositOrTimeSale, value, nameof(AutoLoginGuestsAfterDepositOrTimeSale));
            }
        }

        /// <summary>
        /// Computed on each read, with no backing field; it depends on its two setters raising the
        /// notification.
        /// </summary>
        public bool TerminatePendingSessionsOrLogoutDisconnectedClients
        {
            get { return this.TerminatePendingSessions || this.LogoutDisconnectedClients; }
        }

        public bool AutomaticReloginMembers
        {
            get { return automaticReloginMembers; }
            set { SetProperty(ref automaticReloginMembers, value, nameof(AutomaticReloginMembers)); }
        }

        public bool AutomaticReloginGuests
        {
            get { return automaticReloginGuests; }
            set { SetProperty(ref automaticReloginGuests, value, nameof(AutomaticReloginGuests)); }
        }

        public bool ForceUserBalanceReprocess
        {
            get { return forceUserBalanceReprocess; }
            set { SetProperty(ref forceUserBalanceReprocess, value, nameof(ForceUserBalanceReprocess)); }
        }

        public bool AutoUpdateClient
        {
            get
            {
                return autoUpdateClient;
            }
            set
            {
                SetProperty(ref autoUpdateClient, value, nameof(AutoUpdateClient));
            }
        }

        public bool AutoDowngradeClient
        {
            get
            {
                return autoDowngradeClient;
            }
            set
            {
                SetProperty(ref autoDowngradeClient, value, nameof(AutoDowngradeClient));
            }
        }

        /// <summary>
        /// Declares Range(0, int.MaxValue) but is set through SetProperty; it maps to
        /// ServiceGeneralConfig.PendingSessionTimeout.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int PendingSessionTimeout
        {
            get
            {
                return pendingSessionTimeout;
            }
            set
            {
                SetProperty(ref pendingSessionTimeout, value, nameof(PendingSessionTimeout));
            }
        }

        public bool ConfirmLogout
        {
            get
            {
                return this.confirmLogout;
            }
            set
            {
                SetProperty(ref confirmLogout, value, nameof(ConfirmLogout));
            }
        }

        /// <summary>
        /// Computed from PowerSaveMode; the PowerSaveMode setter raises its change notification.
        /// </summary>
        public bool TurnOffIdleComputers
        {
            get { return PowerSaveMode != PowerSaveMode.NoAction; }
        }

        /// <summary>
        /// Loaded from two ClientConfig booleans in SetClientConfig and split back into them in
        /// GetClientConfig.
        /// </summary>
        public PowerSaveMode PowerSaveMode
        {
            get { return powerSaveMode; }
            set
            {
                SetProperty(ref powerSaveMode, value, nameof(PowerSaveMode));
                RaisePropertyChanged(nameof(TurnOffIdleComputers));
            }
        }

        /// <summary>
        /// Declares a minimum of 1 and is stored as ClientConfig.TurnOffTimeOut.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int TurnOffTimeout
        {
            get
            {
                return turnOffTimeOut;
            }
            set
            {
                SetProperty(ref turnOffTimeOut, value, nameof(TurnOffTimeout));
            }
        }

        /// <summary>
        /// Seven fixed entries, 0% to 30% in steps of five. The labels are literal text, not
        /// localized.
        /// </summary>
        public Dictionary<FreeSpaceAllocations, string> FreeSpaceAllocations
        {
            get
            {
                if (freeSpaceAllocations == null)
                {
                    freeSpaceAllocations = new Dictionary<FreeSpaceAllocations, string>();
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Zero, "0%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Five, "5%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Ten, "10%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Fifteen, "15%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Twenty, "20%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.TwentyFive, "25%");
                    freeSpaceAllocations.Add(SharedLib.FreeSpaceAllocations.Thirty, "30%");
                }
                return freeSpaceAllocations;
            }
        }

        /// <summary>
        /// Expected to hold one of the DriveLetters values, such as "U:".
        /// </summary>
        public string PersonalStorageDriveLetter
        {
            get
            {
                return personalStorageDriveLetter;
            }
            set
            {
                SetProperty(ref personalStorageDriveLetter, value, nameof(PersonalStorageDriveLetter));
            }
        }

        /// <summary>
        /// Set through the validating setter, with a minimum of 1.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int PersonalStorageSize
        {
            get { return personalStorageSize; }
            set { SetPropertyAndValidate(ref personalStorageSize, value, nameof(PersonalStorageSize)); }
        }

        public bool IsPersonalStorageEnabled
        {
            get { return isPersonalStorageEnabled; }
            set { SetProperty(ref isPersonalStorageEnabled, value, nameof(IsPersonalStorageEnabled)); }
        }

        public bool AllocateDiskSpace
        {
            get { return allocateDiskSpace; }
            set { SetProperty(ref allocateDiskSpace, value, nameof(AllocateDiskSpace)); }
        }

        /// <summary>
        /// Holds a FreeSpaceAllocations key; its label comes from the FreeSpaceAllocations
        /// dictionary.
        /// </summary>
        public FreeSpaceAllocations DiskAllocation
        {
            get { return diskAllocation; }
            set { SetProperty(ref diskAllocation, value, nameof(DiskAllocation)); }
        }

        /// <summary>
        /// MounterPath and MounterOptions are both limited to 255 characters and copied directly to
        /// and from ClientConfig.
        /// </summary>
        [StringLengthAttribute(255)]
        public string MounterPath
        {
            get { return this.mounterPath; }
            set { this.SetPropertyAndValidate<string>(ref this.mounterPath, value, nameof(MounterPath)); }
        }

        [StringLengthAttribute(255)]
        public string MounterOptions
        {
            get { return this.mounterOptions; }
            set { this.SetPropertyAndValidate<string>(ref this.mounterOptions, value, nameof(MounterOptions)); }
        }

        /// <summary>
        /// Copied as a whole value to and from ClientConfig.RedirectedFolders.
        /// </summary>
        public KnownFolderTypes RedirectedFolders
        {
            get { return redirectedFolders; }
            set { SetProperty(ref redirectedFolders, value, nameof(RedirectedFolders)); }
        }

        public bool ExecuteBatchFilesOnComputers
        {
            get { return this.executeBatchFilesOnComputers; }
            set { this.SetProperty(ref this.executeBatchFilesOnComputers, value, nameof(ExecuteBatchFilesOnComputers)); }
        }

        [Required]
        public bool IsAgeRatingsEnabled
        {
            get { return isAgeRatingsEnabled; }
            set
            {
                SetProperty(ref isAgeRatingsEnabled, value, nameof(IsAgeRatingsEnabled));
            }
        }

        /// <summary>
        /// Required, at most 255 characters; it is stored as ClientGeneralConfig.DataPath.
        /// </summary>
        [MaxLengthAttribute(255)]
        [Required]
        public string ClientDataPath
        {
            get { return this.clientDataPath; }
            set { this.SetPropertyAndValidate<string>(ref this.clientDataPath, value, nameof(ClientDataPath)); }
        }

        /// <summary>
        /// Required, at most 45 characters, and copied directly to and from the client general
        /// section.
        /// </summary>
        [MaxLengthAttribute(45)]
        [Required]
        public string ManagerPassword
        {
            get
            {
                return this.managerPassword;
            }
            set { this.SetPropertyAndValidate<string>(ref this.managerPassword, value, nameof(ManagerPassword)); }
        }

        public bool IsOrderingEnabled
        {
            get { return isOrderingEnabled; }
            set
            {
                SetProperty(ref isOrderingEnabled, value, nameof(IsOrderingEnabled));
            }
        }

        /// <summary>
        /// Reads both backing fields directly. Each registration setter raises its change
        /// notification, so bindings stay current.
        /// </summary>
        public bool IsAnyRegistrationEnabled
        {
            get { return isClientRegistrationEnabled || isWebRegistrationEnabled; }
        }

        /// <summary>
        /// After storing the value, it notifies IsAnyRegistrationEnabled, since that result may now
        /// differ.
        /// </summary>
        public bool IsClientRegistrationEnabled
        {
            get { return isClientRegistrationEnabled; }
            set
            {
                SetProperty(ref isClientRegistrationEnabled, value, nameof(IsClientRegistrationEnabled));
                RaisePropertyChanged(nameof(IsAnyRegistrationEnabled));
            }
        }

        public bool IsWebRegistrationEnabled
        {
            get { return isWebRegistrationEnabled; }
            set
            {
                SetProperty(ref isWebRegistrationEnabled, value, nameof(IsWebRegistrationEnabled));
                RaisePropertyChanged(nameof(IsAnyRegistrationEnabled));
            }
        }

        public bool IsConcurrentExecutionLimitEnabled
        {
            get
            {
                return isConcurrentExecutionLimitEnabled;
            }
            set
            {
                SetProperty(ref isConcurrentExecutionLimitEnabled, value, nameof(IsConcurrentExecutionLimitEnabled));
            }
        }

        /// <summary>
        /// Three entries labelled with fixed localization keys; the dictionary is built on first
        /// read and then cached.
        /// </summary>
        public Dictionary<RegistrationVerificationMethod, string> VerificationMethods
        {
            get
            {
                if (this.verificationMethods == null)
                {
                    this.verificationMethods = new Dictionary<RegistrationVerificationMethod, string>() {
                        { RegistrationVerificationMethod.None, LocalizationService.Loc("REGISTER_VERIFICATION_METHOD_NONE") },
                        { RegistrationVerificationMethod.EmailAddress, LocalizationService.Loc("REGISTER_VERIFICATION_METHOD_EMAIL_ADDRESS") },
                        { RegistrationVerificationMethod.MobilePhone, LocalizationService.Loc("REGISTER_VERIFICATION_METHOD_MOBILE_PHONE") }
                    };
                }
                return verificationMethods;
            }
        }
        public RegistrationVerificationMethod VerificationMethod
        {
            get
            {
                return this.verificationMethod;
            }
            set { this.SetProperty<RegistrationVerificationMethod>(ref this.verificationMethod, value, nameof(VerificationMethod)); }
        }

        /// <summary>
        /// Built on first read with None, Email and MobilePhone, each labelled through Loc.
        /// </summary>
        public Dictionary<Welvinex.UserRecoveryMethod, string> RecoveryMethods
        {
            get
            {
                if (this.recoveryMethods == null)
                {
                    this.recoveryMethods = new Dictionary<Welvinex.UserRecoveryMethod, string>() {
                        { Welvinex.UserRecoveryMethod.None, LocalizationService.Loc("PASSWORD_RECOVERY_METHOD_NONE") },
                        { Welvinex.UserRecoveryMethod.Email, LocalizationService.Loc("PASSWORD_RECOVERY_METHOD_EMAIL") },
                        { Welvinex.UserRecoveryMethod.MobilePhone, LocalizationService.Loc("PASSWORD_RECOVERY_METHOD_MOBILE_PHONE") }
                    };
                }
                return recoveryMethods;
            }
        }

        /// <summary>
        /// Copied to and from ClientGeneralConfig with no range check in this class.
        /// </summary>
        public int ConfirmationCodeLength
        {
            get
            {
                return confirmationCodeLength;
            }
            set { this.SetProperty<int>(ref this.confirmationCodeLength, value, nameof(ConfirmationCodeLength)); }
        }

        /// <summary>
        /// Offers three character sets for confirmation codes, labelled NUMERIC,
        /// UPPER_CASE_CHARACTERS and ALPHANUMERIC through Loc.
        /// </summary>
        public Dictionary<Welvinex.KeyGenerationCharacters, string> ConfirmationCodeCharactersAvailable
        {
            get
            {
                if (this.confirmationCodeCharactersAvailable == null)
                {
                    this.confirmationCodeCharactersAvailable = new Dictionary<Welvinex.KeyGenerationCharacters, string>() {
                        { Welvinex.KeyGenerationCharacters.NumericCharsOnly, LocalizationService.Loc("NUMERIC") },
                        { Welvinex.KeyGenerationCharacters.UpperAlphaCharsOnly, LocalizationService.Loc("UPPER_CASE_CHARACTERS") },
                        { Welvinex.KeyGenerationCharacters.AlphaNumericChars, LocalizationService.Loc("ALPHANUMERIC") }
                    };
                }
                return this.confirmationCodeCharactersAvailable;
            }
        }
        public Welvinex.KeyGenerationCharacters ConfirmationCodeCharacters
        {
            get
            {
                return this.confirmationCodeCharacters;
            }
            set { this.SetProperty<Welvinex.KeyGenerationCharacters>(ref this.confirmationCodeCharacters, value, nameof(ConfirmationCodeCharacters)); }
        }

        public Welvinex.UserRecoveryMethod RecoveryMethod
        {
            get
            {
                return this.recoveryMethod;
            }
            set { this.SetProperty<Welvinex.UserRecoveryMethod>(ref this.recoveryMethod, value, nameof(RecoveryMethod)); }
        }

        /// <summary>
        /// Backed by the field autoInvoiceGuest. It falls back to false when the guest auto-invoice
        /// section is missing.
        /// </summary>
        public bool AutoInvoiceGuests
        {
            get { return autoInvoiceGuest; }
            set { SetProperty(ref autoInvoiceGuest, value, nameof(AutoInvoiceGuests)); }
        }

        public bool AutoInvoiceMembers
        {
            get { return autoInvoiceMembers; }
            set { SetProperty(ref autoInvoiceMembers, value, nameof(AutoInvoiceMembers)); }
        }

        public bool AutoPayGuests
        {
            get { return this.autoPayGuests; }
            set { this.SetProperty(ref this.autoPayGuests, value, nameof(AutoPayGuests)); }
        }

        public bool AutoPayMembers
        {
            get { return this.autoPayMembers; }
            set { this.SetProperty(ref this.autoPayMembers, value, nameof(AutoPayMembers)); }
        }


        /// <summary>
        /// Minutes after which guests are invoiced, stored as AutoInvoiceConfig.AfterMinutes.
        /// Loading without a guest section gives 30.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int InvoiceGuestsAfter
        {
            get { return invoiceGuetsAfter; }
            set { SetPropertyAndValidate(ref invoiceGuetsAfter, value, nameof(InvoiceGuestsAfter)); }
        }

        /// <summary>
        /// Member counterpart of InvoiceGuestsAfter, also defaulting to 30 when its section is
        /// missing.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int InvoiceMembersAfter
        {
            get { return invoiceMembersAfter; }
            set { SetPropertyAndValidate(ref invoiceMembersAfter, value, nameof(InvoiceMembersAfter)); }
        }

        /// <summary>
        /// Builds a new dictionary on every read, keyed by localized day name and ordered from
        /// Monday. ToDictionary throws if two days ever localize to the same text.
        /// </summary>
        public Dictionary<string, DayOfWeek> DaysOfWeek
        {
            get
            {
                return CoreLib.DayOfWeekExtensions.OrdererdBy(DayOfWeek.Monday).ToDictionary(e => LocalizationService.Loc(e.LocaliziationKey()), v => v);
            }
        }

        public DayOfWeek FirstDayOfWeek
        {
            get { return firstDayOfWeek; }
            set { SetProperty(ref firstDayOfWeek, value, nameof(FirstDayOfWeek)); }
        }

        /// <summary>
        /// Nullable, so a start time can stay unset; BusinessDayEnd behaves the same way.
        /// </summary>
        public TimeSpan? BusinessDayStart
        {
            get { return businessDayStart; }
            set { SetProperty(ref businessDayStart, value, nameof(BusinessDayStart)); }
        }

        public TimeSpan? BusinessDayEnd
        {
            get { return businessDayEnd; }
            set { SetProperty(ref businessDayEnd, value, nameof(BusinessDayEnd)); }
        }

        /// <summary>
        /// Required, at most 25 characters, checked through the validating setter.
        /// </summary>
        [Required]
        [MaxLengthAttribute(25)]
        public string BusinessName
        {
            get
            {
                return businessName;
            }
            set
            {
                SetPropertyAndValidate(ref businessName, value, nameof(BusinessName));
            }
        }

        /// <summary>
        /// Optional email checked with EmailNullEmptyValidationAttribute and limited to 255
        /// characters.
        /// </summary>
        [EmailNullEmptyValidationAttribute]
        [MaxLengthAttribute(255)]
        public string BusinessEmail
        {
            get
            {
                return businessEmail;
            }
            set
            {
                SetPropertyAndValidate(ref businessEmail, value, nameof(BusinessEmail));
            }
        }

        [MaxLengthAttribute(255)]
        public string BusinessWebSite
        {
            get
            {
                return businessWebSite;
            }
            set
            {
                SetPropertyAndValidate(ref businessWebSite, value, nameof(BusinessWebSite));
            }
        }

        /// <summary>
        /// Belongs to the waiting-line section, together with LogoutGracePeriod, NextInLineTime,
        /// RemoveTime and RemoveFromAllOnLogin.
        /// </summary>
        public bool EnableLogoutGreacePeriod
        {
            get
            {
                return enableLogoutGreacePeriod;
            }
            set
            {
                SetProperty(ref enableLogoutGreacePeriod, value, nameof(EnableLogoutGreacePeriod));
            }
        }

        /// <summary>
        /// Minimum 1. The waiting-line helpers copy it directly between the view model and
        /// WaitingLineConfig.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int LogoutGracePeriod
        {
            get
            {
                return logoutGracePeriod;
            }
            set
            {
                SetPropertyAndValidate(ref logoutGracePeriod, value, nameof(LogoutGracePeriod));
            }
        }

        [Range(1, int.MaxValue)]
        public int NextInLineTime
        {
            get
            {
                return nextInLineTime;
            }
            set
            {
                SetPropertyAndValidate(ref nextInLineTime, value, nameof(NextInLineTime));
            }
        }

        [Range(1, int.MaxValue)]
        public int RemoveTime
        {
            get
            {
                return removeTime;
            }
            set
            {
                SetPropertyAndValidate(ref removeTime, value, nameof(RemoveTime));
            }
        }

        public bool RemoveFromAllOnLogin
        {
            get
            {
                return removeFromAllOnLogin;
            }
            set
            {
                SetProperty(ref removeFromAllOnLogin, value, nameof(RemoveFromAllOnLogin));
            }
        }

        /// <summary>
        /// DefaultValue(true) is metadata only. On load, the value comes from ServiceBackupConfig
        /// after ResetInvalidProperties has run on it.
        /// </summary>
        [DefaultValue(true)]
        public bool IsBackupEnabled
        {
            get
            {
                return this.isBackupEnabled;
            }
            set
            {
                SetPropertyAndValidate(ref this.isBackupEnabled, value, nameof(IsBackupEnabled));
            }
        }

        public TimeSpan? BackupTime
        {
            get
            {
                return this.backupTime;
            }
            set
            {
                SetPropertyAndValidate(ref this.backupTime, value, nameof(BackupTime));
            }
        }

        [StringLengthAttribute(255)]
        public string BackupFolder
        {
            get
            {
                return this.backupFolder;
            }
            set
            {
                SetPropertyAndValidate(ref this.backupFolder, value, nameof(BackupFolder));
            }
        }

        /// <summary>
        /// Minimum 1. The DefaultValue attribute is not applied here; loading takes MaxFiles from
        /// the backup section.
        /// </summary>
        [DefaultValue(5)]
        [Range(1, int.MaxValue)]
        public int MaxBackupFiles
        {
            get
            {
                return this.maxBackupFiles;
            }
            set
            {
                SetPropertyAndValidate(ref this.maxBackupFiles, value, nameof(MaxBackupFiles));
            }
        }

        #endregion

        /// <summary>
        /// MEF passes the exported ConfigurationView into the base class. The section imports are
        /// not yet set at this point.
        /// </summary>
        [ImportingConstructor]
        public ConfigurationViewModel(ConfigurationView view) : base(view)
        {
            // Turned on before any values are loaded; SetConfiguration later calls
            // ResetModifications, so the loaded state becomes the baseline.
            this.IsTrackingModifications = true;
            this.IsSelectingContained = false;
        }

        #region Set configuration

        /// <summary>
        /// Requires s.Global, s.Service and s.Client to be non-null, because they are dereferenced
        /// without checks. The global section is applied first, then the service section, then the
        /// client section.
        /// </summary>
        public void SetConfiguration(ConfigurationRoot s)
        {
            this.SetGlobalConfig(s.Global);
            this.SetServiceConfig(s.Service);
            this.SetClientConfig(s.Client);
            // Loading writes into these child models as well, so their tracking is reset here. The
            // final ResetModifications call does the same for this object's own properties.
            this.Taxes.ResetModifications();
            this.TimeNotifications.ResetModifications();
            this.PaymentProvidersConfig.ResetModifications();
            this.SMSGateWayProviders.ResetModifications();
            this.ResetModifications();
        }

        /// <summary>
        /// The Network, Database, FileSystem and General sections are read without null checks.
        /// SMTP, SMSGateway, Scheduler and Backup fall back to new defaults, and a missing Web
        /// section falls back to fixed values.
        /// </summary>
        private void SetServiceConfig(ServiceConfig s)
        {
            SetServiceNetworkConfig(s.Network);
            SetServiceWebConfig(s.Web);
            SetServiceDatabaseConfig(s.Database);
            SetServiceFileSystemConfig(s.FileSystem);
            SetServiceGeneralConfig(s.General);
            SetSMTPConfig(s.SMTP);
            SetSMSGateWayConfig(s.SMSGateway);
            SetReportMailingSchedulerConfig(s.Scheduler);
            SetBackupConfig(s.Backup);
        }

        /// <summary>
        /// A missing SMTP section is replaced by a new SMTPConfig filled by SetDefaults, so the
        /// fields always receive a full set of values.
        /// </summary>
        private void SetSMTPConfig(SMTPConfig s)
        {

            // Each assignment below goes through the public setters, so validation and the SMTP
            // clearing rules run while loading.
            if (s == null)
            {
                s = new SMTPConfig();
                s.SetDefaults();
            }

            this.SMTPHost = s.Host;
            this.SMTPUsername = s.Username;
            this.SMTPPassword = s.Password;
            this.SMTPReplyToAddress = s.ReplyToAddress;
            this.SMTPPort = s.Port;
            this.SMTPEnableTLS = s.UseSSL;
            this.SMTPSecurity = s.SMTPSecurity;
            this.SMTPEnableAuthentication = s.EnableAuthentication;
            this.SMTPEnable = s.IsEnabled;
        }

        /// <summary>
        /// A missing section becomes a new SMSGatewayConfig with SetDefaults; only the enabled flag
        /// and Current reach the providers model.
        /// </summary>
        private void SetSMSGateWayConfig(SMSGatewayConfig s)
        {
            if (s == null)
            {
                s = new SMSGatewayConfig();
                s.SetDefaults();
            }

            this.SMSGateWayProviders.IsSMSGateWayEnabled = s.IsEnabled;
            this.SMSGateWayProviders.Current = s.Current;
        }

        /// <summary>
        /// Goes through the validating setters. BindPort is assigned before ManagerPort, and each
        /// port's conflict check compares against the other's value at that moment.
        /// </summary>
        private void SetServiceNetworkConfig(ServiceNetworkConfig s)
        {
            this.BindAddress = s.BindIpAddress;
            this.BindPort = s.BindPort;
            this.ManagerPort = s.ManagerBindPort;
            this.RegisteredOnly = s.RegisteredOnly;
            this.RestoreHostnames = s.RestoreHostnames;
            this.AutoDiscoverClients = s.AutoDiscoverClients;
            this.MulticastAddress = s.MulticastIpAddress;
            this.MulticastPort = s.MulticastPort;
            this.MulticastTimeToLive = s.MulticastTtl;

        }

        /// <summary>
        /// With a section present, all eight web values are copied. Without one, only the portal
        /// flag and the two ports are set, to false, 80 and 443; EnableSSL, the PFX fields,
        /// TokenSecret and ExternalHost keep whatever they already held.
        /// </summary>
        private void SetServiceWebConfig(ServiceWebConfig s)
        {
            if (s != null)
            {
                this.EnableWebPortal = s.EnableWebProtal;
                this.WebPortalPort = s.WebPortalPort;
                this.SSLPort = s.SSLPort;
                this.EnableSSL = s.EnableSSL;
                this.PFXPassword = s.PFXPassword;
                this.PFXPath = s.PFXPath;
                this.TokenSecret = s.TokenSecret;
                this.ExternalHost = s.ExternalHost;
            }
            else
            {
                this.EnableWebPortal = false;
                this.WebPortalPort = 80;
                this.SSLPort = 443;
            }

        }

        /// <summary>
        /// Copies the three auto-properties directly; no notification or validation happens.
        /// </summary>
        private void SetServiceDatabaseConfig(ServiceDatabaseConfig s)
        {
            this.DbType = s.DbType;
            this.DbConnectionString = s.DbConnectionString;
            this.CommandTimeout = s.CommandTimeout;
        }

        private void SetServiceFileSystemConfig(ServiceFileSystemConfig s)
        {
            this.UsersDataPath = s.UsersDataPath;
            this.DefaultsUserDataPath = s.DefaultsUserDataPath;
        }

        /// <summary>
        /// The two auto-invoice subsections may be missing. Each value then falls back to false for
        /// the flags and 30 for the minutes.
        /// </summary>
        private void SetServiceGeneralConfig(ServiceGeneralConfig s)
        {
            this.TerminatePendingSessions = s.TerminatePendingSessions;
            this.LogoutDisconnectedClients = s.LogoutDisconnectedClients;
            this.PendingSessionTimeout = s.PendingSessionTimeout;
            this.AutoUpdateClient = s.AutoUpdateClient;
            this.AutoDowngradeClient = s.AutoDowngradeClient;
            this.AutomaticReloginMembers = s.AutomaticReloginMembers;
            this.AutomaticReloginGuests = s.AutomaticReloginGuests;
            this.ForceUserBalanceReprocess = s.ForceUserBalanceReprocess;
            // For example, a section without MemberAutoInvoice gives AutoInvoiceMembers false,
            // InvoiceMembersAfter 30 and AutoPayMembers false; saving then writes those three
            // values back as a full AutoInvoiceConfig.
            this.AutoInvoiceMembers = s.MemberAutoInvoice?.AutoInvoice ?? false;
            this.InvoiceMembersAfter = s.MemberAutoInvoice?.AfterMinutes ?? 30;
            this.AutoPayMembers = s.MemberAutoInvoice?.AutoPay ?? false;
            this.AutoInvoiceGuests = s.GuestAutoInvoice?.AutoInvoice ?? false;
            this.InvoiceGuestsAfter = s.GuestAutoInvoice?.AfterMinutes ?? 30;
            this.AutoPayGuests = s.GuestAutoInvoice?.AutoPay ?? false;
            this.WithholdUnpaidSessionDeposits = s.WithholdUnpaidSessionDeposits;
            this.AutoLoginGuestsAfterDepositOrTimeSale = s.AutoLoginGuestsAfterDepositOrTimeSale;
            this.ExecuteBatchFilesOnComputers = s.ExecuteBatchFilesOnComputers;
        }

        /// <summary>
        /// A missing reservation section is replaced by SetDefaults values before the four login
        /// block properties are set.
        /// </summary>
        private void SetReservationConfig(ReservationConfig s)
        {
            if(s == null)
            {
                s = new ReservationConfig();
                s.SetDefaults();
            }

            this.LoginBlockEnable = s.EnableLoginBlock;
            this.LoginBlockTime = s.LoginBlockTime;
            this.LoginUnblockEnable = s.EnableLoginUnblock;
            this.LoginUnblockTime = s.LoginUnblockTime;
           
        }

        /// <summary>
        /// A missing section becomes a new PaymentProvidersConfig with SetDefaults, so the four
        /// scalar settings always get values. Presets are only replaced when the loaded list is not
        /// null.
        /// </summary>
        private void SetPaymentProvidersConfig(PaymentProvidersConfig s)
        {
            if (s == null)
            {
                s = new PaymentProvidersConfig();
                s.SetDefaults();
            }

            this.PaymentProvidersConfig.AllowCustomValue = s.AllowCustomValue;
            this.PaymentProvidersConfig.MinimumAmount = s.MinimumAmount;
            this.PaymentProvidersConfig.PaymentSuccessUrl = s.PaymentSuccessUrl;
            this.PaymentProvidersConfig.PaymentCancelUrl = s.PaymentCancelUrl;
            // Reset before the presets are loaded, so the four assignments above do not count as
            // edits; SetConfiguration resets this model once more at the end.
            PaymentProvidersConfig.ResetModifications();
            if (s.Presets != null)
            {
                // Each amount is wrapped in a new preset view model and sorted ascending; for
                // example, amounts 20, 5 and 10 load as 5, 10, 20.
                var mappedPresets = s.Presets.Select(a => new PaymentProviderPresetViewModel() { Amount = a }).OrderBy(a=>a.Amount).ToList();

                this.PaymentProviderPresets.InitFrom(mappedPresets);
            }
        }

        /// <summary>
        /// A missing scheduler section becomes a new, empty SchedulerConfig. ResetInvalidProperties
        /// is then called on it, whether it was loaded or created.
        /// </summary>
        private void SetReportMailingSchedulerConfig(SchedulerConfig s)
        {
            if (s == null)
            {
                s = new SchedulerConfig();
            }
            s.ResetInvalidProperties();

            // The query is deferred: instances are exported and filled only when
            // ReportMailSchedule.InitFrom enumerates it. The nested recipients and reps queries
            // are likewise only enumerated inside the InitFrom calls on each schedule.
            IEnumerable<ReportMailScheduleViewModel> models = from task in (s.Tasks as IEnumerable<ReportScheduledTask>)
                                                              let recipients = from rec in (task.Recipients as IEnumerable<ReportMailRecipient>)
                                                                               select CompositionService.GetExportedValue<ReportEmailRecipientViewModel>().Apply(v =>
                                                                               {
                                                                                   v.EmailAddress = rec.Email;
                                                                                   v.IsEnabled = rec.IsActive;
                                                                               })
                                                              let reps = from rmt in (task.ReportMailTasks as IEnumerable<ReportMailTask>)
                                                                         select CompositionService.GetExportedValue<ReportScheduleTaskViewModel>()
                                                                         .Apply(i =>
                                                                         {
                                                                             i.Type = rmt.ReportType;

                                                                             try
                                                                             {
                                                                                 // Parameters is a comma-separated list. For
                                                                                 // "ReportSubType: 3", the matching item is split on
                                                                                 // ':' to give " 3", which is trimmed and parsed to
                                                                                 // SubType 3; this is the format
                                                                                 // GetReportMailingSchedulerConfig writes.
                                                                                 var subTypeParameterValue = rmt.Parameters.Split(',').Where(a => a.StartsWith("ReportSubType")).FirstOrDefault();
                                                                                 if (subTypeParameterValue != null)
                                                                                 {
                                                                                     // Any failure here, such as null Parameters, a
                                                                                     // missing colon or a non-numeric value, is swallowed
                                                                                     // by the empty catch, and SubType keeps whatever
                                                                                     // value the exported view model started with.
                                                                                     i.SubType = Convert.ToInt32(subTypeParameterValue.Split(':')[1].Trim());
                                                                                 }
                                                                             }
                                                                             catch
                                                                             {
                                                                             }

                                                                         })

                                                              select CompositionService.GetExportedValue<ReportMailScheduleViewModel>().Apply(m =>
                                                              {
                                                                  // A null task time becomes TimeSpan.Zero, because
                                                                  // GetValueOrDefault returns the default of TimeSpan.
                                                                  m.Time = task.Time.GetValueOrDefault();
                                                                  m.Name = task.Name;
                                                                  m.Period = task.ReportPeriodType;
                                                                  m.IsEnabled = task.IsActive;
                                                                  m.Recipients.InitFrom(recipients);
                                                                  m.Reports.InitFrom(reps);
                                                              });

            this.ReportMailSchedule.InitFrom(models);
        }

        /// <summary>
        /// A missing backup section is replaced by a new ServiceBackupConfig.
        /// ResetInvalidProperties runs before any value is copied.
        /// </summary>
        private void SetBackupConfig(ServiceBackupConfig s)
        {
            if (s == null)
            {
                s = new ServiceBackupConfig();
            }
            s.ResetInvalidProperties();

            this.MaxBackupFiles = s.MaxFiles;
            this.IsBackupEnabled = s.IsEnabled;
            this.BackupFolder = s.BackupFolder;
            this.BackupTime = s.Time;
        }

        /// <summary>
        /// Subscription, financial and waiting-line sections that are missing leave the current
        /// values untouched. Reservation and payment provider sections fall back to defaults.
        /// </summary>
        private void SetGlobalConfig(GlobalConfiguration s)
        {
            this.SetGlobalSubscriptionConfig(s.Subscription);
            this.SetGlobalNetworkConfig(s.Network);
            this.SetGlobalFinancialConfig(s.Financial);
            this.SetWaitingLineConfig(s.WaitingLine);
            this.SetReservationConfig(s.Reservation);
            this.SetPaymentProvidersConfig(s.PaymentProviders);
        }

        /// <summary>
        /// A missing subscription section returns early, so the previous credentials stay in place.
        /// </summary>
        private void SetGlobalSubscriptionConfig(GlobalSubscriptionConfig s)
        {
            if (s == null)
            {
                return;
            }

            this.SubscriptionUsername = s.SubscriptionUsername;
            this.SubscriptionPassword = s.SubscriptionPassword;
        }

        /// <summary>
        /// Takes nothing from the global network section; GetGlobalConfig always writes a new empty
        /// GlobalNetworkCfg.
        /// </summary>
        private void SetGlobalNetworkConfig(GlobalNetworkCfg s)
        {
        }

        /// <summary>
        /// Copies the eight financial values into the Taxes child model. A missing section leaves
        /// Taxes as it was.
        /// </summary>
        private void SetGlobalFinancialConfig(FinancialConfig s)
        {
            if (s == null)
            {
                return;
            }
            Taxes.TimeSaleVAT = s.TimeSaleVAT;
            Taxes.BusinessVatId = s.BusinessVatId;
            Taxes.GlobalTaxSystem = s.GlobalTaxSystem;
            Taxes.ProductsTaxSystemType = s.ProductsTaxSystemType;
            Taxes.ServicesTaxSystemType = s.ServicesTaxSystemType;
            Taxes.TreatDepositsAsService = s.TreatDepositsAsService;
            Taxes.DepositServiceName = s.DepositServiceName;
            Taxes.EnableFiscalPrinter = s.EnableFiscalPrinter;
        }

        /// <summary>
        /// A missing waiting-line section returns early and keeps the current values.
        /// </summary>
        private void SetWaitingLineConfig(WaitingLineConfig s)
        {
            if (s == null)
            {
                return;
            }
            EnableLogoutGreacePeriod = s.EnableLogoutGreacePeriod;
            LogoutGracePeriod = s.LogoutGracePeriod;
            RemoveFromAllOnLogin = s.RemoveFromAllOnLogin;
            NextInLineTime = s.NextInLineTime;
            RemoveTime = s.RemoveTime;
        }

        /// <summary>
        /// General and Shell are handled first and, like s itself, are dereferenced without null
        /// checks.
        /// </summary>
        private void SetClientConfig(ClientConfig s)
        {
            this.SetClientMiscConfig(s.General);
            this.SetClientShellConfig(s.Shell);
            this.MounterPath = s.MounterPath;
            this.MounterOptions = s.MounterOptions;
            this.PersonalStorageDriveLetter = s.PersonalStorageDriveLetter;
            this.PersonalStorageSize = s.PersonalStorageSize;
            this.RedirectedFolders = s.RedirectedFolders;
            this.IsPersonalStorageEnabled = s.IsPersonalStorageEnabled;
            this.DiskAllocation = s.DiskAllocation;
            this.AllocateDiskSpace = s.AllocateDiskSpace;
            this.ConfirmLogout = s.ConfirmLogout;
            // Maps two booleans to one mode: idle turn-off plus sleep gives Sleep, idle turn-off
            // alone gives NoSleep, and anything else gives NoAction. For example, false and true
            // load as NoAction and save back as false and false.
            if (s.TurnOffIdleComputers && s.TurnOffIdleSleepEnable)
            {
                this.PowerSaveMode = PowerSaveMode.Sleep;
            }
            else if (s.TurnOffIdleComputers)
            {
                this.PowerSaveMode = PowerSaveMode.NoSleep;
            }
            else
            {
                this.PowerSaveMode = PowerSaveMode.NoAction;
            }
            this.TurnOffTimeout = s.TurnOffTimeOut;

        }

        /// <summary>
        /// Copies the scalar shell values, then rebuilds virtual desktop items and time
        /// notifications when they are present.
        /// </summary>
        private void SetClientShellConfig(ClientShellConfig s)
        {
            this.ShellSkin = s.SkinName;
            this.IsDesktopEnabled = s.IsDesktopEnabled;
            this.ClientLanguage = s.Language;
            this.LogoutAction = s.LogoutAction;
            this.TimeNotificationMessage = s.TimeNotificationMessage;
            this.TimeLeftWarning = s.TimeLeftWarning;
            this.TimeLeftWarningType = s.TimeLeftWarningType;
            this.DisableStartMenu = s.DisableStarMenu;
            this.StickyShell = s.StickyShell;
            this.DisableDesktopSwitching = s.DisableDesktopSwitching;
            this.IsGracePeriodEnabled = s.IsGracePeriodEnabled;
            this.GracePeriodTime = s.GracePeriodTime;
            // Each stored integer is cast to CSIDL. Entries whose enum value lacks a
            // CSIDLFlagAttriute are skipped. Matching flags are combined through Add, starting
            // from the value VirtualDesktopItems already holds.
            if (s.VirtualDesktopItems != null)
            {
                foreach (CSIDL csidlItem in s.VirtualDesktopItems.Cast<CSIDL>())
                {
                    CSIDLFlagAttriute flagAttribute = csidlItem.GetAttributeOfType<CSIDLFlagAttriute>();
                    if (flagAttribute != null)
                    {
                        this.VirtualDesktopItems = this.VirtualDesktopItems.Add(flagAttribute.CSIDLEnumValue);
                    }
                }
            }
            // A null list leaves TimeNotifications untouched. Otherwise each source entry gets a
            // fresh exported TimeNotificationViewModel filled by FromSource, and the lazy sequence
            // is enumerated by InitFrom.
            if(s.TimeNotifications != null)
            {
                var notifications = s.TimeNotifications.Select(a => CompositionService.GetExportedValue<TimeNotificationViewModel>().Apply(b => b.FromSource(a)));

                this.TimeNotifications.InitFrom(notifications);
            }
        }

        /// <summary>
        /// Passes each value through the public setters, so the two registration flags also raise
        /// IsAnyRegistrationEnabled while loading.
        /// </summary>
        private void SetClientMiscConfig(ClientGeneralConfig s)
        {
            ClientDataPath = s.DataPath;
            ManagerPassword = s.ManagerPassword;
            IsAgeRatingsEnabled = s.IsAgeRatingsEnabled;
            IsOrderingEnabled = s.IsOrderingEnabled;
            IsClientRegistrationEnabled = s.IsClientRegistrationEnabled;
            IsWebRegistrationEnabled = s.IsWebRegistrationEnabled;
            IsConcurrentExecutionLimitEnabled = s.IsConcurrentExecutionLimitEnabled;
            VerificationMethod = s.VerificationMethod;
            RecoveryMethod = s.RecoveryMethod;
            ConfirmationCodeLength = s.ConfirmationCodeLength;
            ConfirmationCodeCharacters = s.ConfirmationCodeCharacters;
        }

        #endregion

        #region Return configuration

        /// <summary>
        /// Builds new configuration objects on every call. Nothing is cached, and the view model's
        /// state is not changed.
        /// </summary>
        public ConfigurationRoot GetConfiguration()
        {
            return new ConfigurationRoot()
            {
                Global = this.GetGlobalConfig(),
                Service = this.GetServiceConfig(),
                Client = this.GetClientConfig()
            };
        }

        /// <summary>
        /// Always fills all nine service sections, including SMTP and web, even when those features
        /// are disabled.
        /// </summary>
        public ServiceConfig GetServiceConfig()
        {
            return new ServiceConfig()
            {
                Network = this.GetServiceNetworkConfig(),
                Web = this.GetServiceWebConfig(),
                General = this.GetServiceGeneralConfig(),
                Database = this.GetSercviceDatabaseConfig(),
                FileSystem = this.GetServiceFileSystemConfig(),
                SMTP = this.GetSMTPConfig(),
                SMSGateway = this.GetSMSGatewayConfig(),
                Scheduler = this.GetReportMailingSchedulerConfig(),
                Backup = this.GetBackupConfig()
            };
        }

        /// <summary>
        /// Copies the network values as they stand; port conflicts or validation errors do not stop
        /// the copy.
        /// </summary>
        public ServiceNetworkConfig GetServiceNetworkConfig()
        {
            return new ServiceNetworkConfig()
            {
                MulticastIpAddress = this.MulticastAddress,
                MulticastPort = this.MulticastPort,
                MulticastTtl = this.MulticastTimeToLive,
                BindIpAddress = this.BindAddress,
                ManagerBindPort = this.ManagerPort,
                BindPort = this.BindPort,
                RegisteredOnly = this.RegisteredOnly,
                RestoreHostnames = this.RestoreHostnames,
                AutoDiscoverClients = this.AutoDiscoverClients
            };
        }

        /// <summary>
        /// Writes every web field, even when the portal or SSL is off, so loaded PFX values survive
        /// a save.
        /// </summary>
        public ServiceWebConfig GetServiceWebConfig()
        {
            return new ServiceWebConfig()
            {
                EnableWebProtal = this.EnableWebPortal,
                WebPortalPort = this.WebPortalPort,
                EnableSSL = this.EnableSSL,
                SSLPort = this.SSLPort,
                PFXPath = this.PFXPath,
                PFXPassword = this.PFXPassword,
                TokenSecret = this.TokenSecret,
                ExternalHost = this.ExternalHost
            };
        }

        /// <summary>
        /// Always creates both AutoInvoiceConfig objects, so a section that was missing on load is
        /// present after saving.
        /// </summary>
        public ServiceGeneralConfig GetServiceGeneralConfig()
        {
            return new ServiceGeneralConfig()
            {
                AutoUpdateClient = this.AutoUpdateClient,
                PendingSessionTimeout = this.PendingSessionTimeout,
                TerminatePendingSessions = this.TerminatePendingSessions,
                LogoutDisconnectedClients = this.LogoutDisconnectedClients,
                AutoDowngradeClient = this.AutoDowngradeClient,
                AutomaticReloginMembers = this.AutomaticReloginMembers,
                AutomaticReloginGuests = this.AutomaticReloginGuests,
                ForceUserBalanceReprocess = this.ForceUserBalanceReprocess,
                GuestAutoInvoice = new AutoInvoiceConfig()
                {
                    AutoInvoice = this.AutoInvoiceGuests,
                    AfterMinutes = this.InvoiceGuestsAfter,
                    AutoPay = this.AutoPayGuests
                },

                MemberAutoInvoice = new AutoInvoiceConfig()
                {
                    AutoInvoice = this.AutoInvoiceMembers,
                    AfterMinutes = this.InvoiceMembersAfter,
                    AutoPay = this.AutoPayMembers
                },
                WithholdUnpaidSessionDeposits = this.WithholdUnpaidSessionDeposits,
                AutoLoginGuestsAfterDepositOrTimeSale = this.AutoLoginGuestsAfterDepositOrTimeSale,
                ExecuteBatchFilesOnComputers = this.ExecuteBatchFilesOnComputers
            };
        }

        public ServiceDatabaseConfig GetSercviceDatabaseConfig()
        {
            return new ServiceDatabaseConfig()
            {
                DbConnectionString = DbConnectionString,
                DbType = DbType,
                CommandTimeout = CommandTimeout
            };
        }

        public ServiceFileSystemConfig GetServiceFileSystemConfig()
        {
            return new ServiceFileSystemConfig()
            {
                DefaultsUserDataPath = DefaultsUserDataPath,
                UsersDataPath = UsersDataPath
            };
        }

        /// <summary>
        /// SMTPEnableTLS is written to UseSSL. All fields are written whether or not SMTP is
        /// enabled.
        /// </summary>
        public SMTPConfig GetSMTPConfig()
        {
            return new SMTPConfig()
            {
                Port = this.SMTPPort,
                Username = this.SMTPUsername,
                Password = this.SMTPPassword,
                ReplyToAddress = this.SMTPReplyToAddress,
                Host = this.SMTPHost,
                EnableAuthentication = this.SMTPEnableAuthentication,
                UseSSL = this.SMTPEnableTLS,
                SMTPSecurity = this.SMTPSecurity,
                IsEnabled = this.SMTPEnable
            };
        }

        public SMSGatewayConfig GetSMSGatewayConfig()
        {
            return new SMSGatewayConfig()
            {
                IsEnabled = this.SMSGateWayProviders.IsSMSGateWayEnabled,
                Current = this.SMSGateWayProviders.Current
            };
        }

        /// <summary>
        /// Builds the reservation section from the four login block properties; GetGlobalConfig
        /// calls this.
        /// </summary>
        public ReservationConfig GetReservationConfigGet()
        {
            return new ReservationConfig()
            {
                EnableLoginBlock = LoginBlockEnable,
                EnableLoginUnblock = LoginUnblockEnable,
                LoginBlockTime = LoginBlockTime,
                LoginUnblockTime = LoginUnblockTime
            };
        }

        /// <summary>
        /// Converts each schedule back into a ReportScheduledTask. Each report's sub-type is
        /// written as "ReportSubType: " followed by the number, which the loader parses back.
        /// </summary>
        public SchedulerConfig GetReportMailingSchedulerConfig()
        {
            SchedulerConfig config = new SchedulerConfig();

            var tasks = ReportMailSchedule.Items.Select(job =>
            {
                return new ReportScheduledTask()
                {

                    Name = job.Name,
                    IsActive = job.IsEnabled,
                    ReportPeriodType = job.Period,
                    Time = job.Time,
                    Recipients = job.Recipients.Items.Select(recipient => new ReportMailRecipient()
                    {
                        Email = recipient.EmailAddress,
                        IsActive = recipient.IsEnabled
                    }).ToList(),

                    ReportMailTasks = job.Reports.Items.Select(report => new ReportMailTask()
                    {
                        ReportType = report.Type,
                        Parameters = "ReportSubType: " + report.SubType.ToString()
                    }).ToList()
                };
            }).ToList();

            config.Tasks = tasks;

            return config;
        }

        /// <summary>
        /// Presets are written in the current item order; they are only sorted when loaded.
        /// </summary>
        public PaymentProvidersConfig GetPaymentProvidersConfig()
        {
            return new PaymentProvidersConfig()
            {
                AllowCustomValue = PaymentProvidersConfig.AllowCustomValue,
                MinimumAmount = PaymentProvidersConfig.MinimumAmount,
                PaymentSuccessUrl = PaymentProvidersConfig.PaymentSuccessUrl,
                PaymentCancelUrl = PaymentProvidersConfig.PaymentCancelUrl,
                Presets = PaymentProviderPresets.Items.Select(a => a.Amount).ToList(),
            };
        }

        public ServiceBackupConfig GetBackupConfig()
        {
            return new ServiceBackupConfig()
            {
                BackupFolder = this.BackupFolder,
                IsEnabled = this.IsBackupEnabled,
                Time = this.BackupTime,
                MaxFiles = this.MaxBackupFiles
            };
        }

        /// <summary>
        /// Network is always a new empty GlobalNetworkCfg, matching SetGlobalNetworkConfig, which
        /// reads nothing.
        /// </summary>
        public GlobalConfiguration GetGlobalConfig()
        {
            return new GlobalConfiguration()
            {
                Subscription = this.GetGlobalSubscriptionConfig(),
                Financial = GetGlobalFinancialConfig(),
                Network = new GlobalNetworkCfg(),
                WaitingLine = GetGlobalWaitingLineConfig(),
                Reservation = GetReservationConfigGet(),
                PaymentProviders = GetPaymentProvidersConfig()
            };
        }

        public GlobalSubscriptionConfig GetGlobalSubscriptionConfig()
        {
            return new GlobalSubscriptionConfig()
            {
                SubscriptionUsername = this.SubscriptionUsername,
                SubscriptionPassword = this.SubscriptionPassword
            };
        }

        /// <summary>
        /// Reads the financial values back out of the Taxes child model.
        /// </summary>
        public FinancialConfig GetGlobalFinancialConfig()
        {
            return new FinancialConfig()
            {
                TimeSaleVAT = Taxes.TimeSaleVAT,
                BusinessVatId = Taxes.BusinessVatId,
                GlobalTaxSystem = Taxes.GlobalTaxSystem,
                ProductsTaxSystemType = Taxes.ProductsTaxSystemType,
                ServicesTaxSystemType = Taxes.ServicesTaxSystemType,
                TreatDepositsAsService = Taxes.TreatDepositsAsService,
                DepositServiceName = Taxes.DepositServiceName,
                EnableFiscalPrinter = Taxes.EnableFiscalPrinter
            };
        }

        public WaitingLineConfig GetGlobalWaitingLineConfig()
        {
            return new WaitingLineConfig()
            {
                EnableLogoutGreacePeriod = this.EnableLogoutGreacePeriod,
                RemoveFromAllOnLogin = this.RemoveFromAllOnLogin,
                LogoutGracePeriod = this.LogoutGracePeriod,
                NextInLineTime = NextInLineTime,
                RemoveTime = RemoveTime
            };
        }

        /// <summary>
        /// PowerSaveMode is split into TurnOffIdleComputers (any mode but NoAction) and
        /// TurnOffIdleSleepEnable (only Sleep).
        /// </summary>
        public ClientConfig GetClientConfig()
        {
            return new ClientConfig()
            {
                MounterPath = this.MounterPath,
                MounterOptions = this.MounterOptions,
                IsPersonalStorageEnabled = this.IsPersonalStorageEnabled,
                PersonalStorageDriveLetter = this.PersonalStorageDriveLetter,
                PersonalStorageSize = this.PersonalStorageSize,
                RedirectedFolders = this.RedirectedFolders,
                AllocateDiskSpace = this.AllocateDiskSpace,
                DiskAllocation = this.DiskAllocation,
                Shell = this.GetClientShellConfig(),
                General = this.GetClientGeneralConfig(),
                ConfirmLogout = this.ConfirmLogout,
                TurnOffIdleComputers = this.PowerSaveMode != PowerSaveMode.NoAction,
                TurnOffIdleSleepEnable = this.PowerSaveMode == PowerSaveMode.Sleep,
                TurnOffTimeOut = this.TurnOffTimeout
            };
        }

        public ClientGeneralConfig GetClientGeneralConfig()
        {
            return new ClientGeneralConfig()
            {
                DataPath = this.ClientDataPath,
                IsAgeRatingsEnabled = IsAgeRatingsEnabled,
                ManagerPassword = ManagerPassword,
                IsOrderingEnabled = IsOrderingEnabled,
                IsClientRegistrationEnabled = IsClientRegistrationEnabled,
                IsWebRegistrationEnabled = IsWebRegistrationEnabled,
                IsConcurrentExecutionLimitEnabled = IsConcurrentExecutionLimitEnabled,
                VerificationMethod = VerificationMethod,
                RecoveryMethod = RecoveryMethod,
                ConfirmationCodeLength = ConfirmationCodeLength,
                ConfirmationCodeCharacters = ConfirmationCodeCharacters
            };
        }

        /// <summary>
        /// Builds the shell section from the scalar properties, then adds the virtual desktop items
        /// and time notifications.
        /// </summary>
        public ClientShellConfig GetClientShellConfig()
        {
            ClientShellConfig c = new ClientShellConfig()
            {
                IsDesktopEnabled = this.IsDesktopEnabled,
                Language = this.ClientLanguage,
                DisableStarMenu = this.DisableStartMenu,
                StickyShell = this.StickyShell,
                DisableDesktopSwitching = this.DisableDesktopSwitching,
                LogoutAction = LogoutAction,
            };

            // Keeps only flags whose enum value carries a CSIDLFlagCSIDLAttriute and stores that
            // attribute's CSIDLValue as an integer. Flags without the attribute are dropped on
            // save.
            c.VirtualDesktopItems = this.VirtualDesktopItems.GetFlags().Where(x => x.GetAttributeOfType<CSIDLFlagCSIDLAttriute>() != null).Select(x => (int)x.GetAttributeOfType<CSIDLFlagCSIDLAttriute>().CSIDLValue).ToList();
            c.TimeNotificationMessage = this.TimeNotificationMessage;
            c.TimeLeftWarning = this.TimeLeftWarning;
            c.SkinName = ShellSkin;
            c.TimeLeftWarningType = this.TimeLeftWarningType;
            c.IsGracePeriodEnabled = this.IsGracePeriodEnabled;
            c.GracePeriodTime = this.GracePeriodTime;

            // Converts each TimeNotifications item back to its source form in the current item
            // order.
            var notifications = TimeNotifications.Items.Select(a => a.ToSource()).ToList();
            c.TimeNotifications = notifications;

            return c;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Forwards the view's preview key events; with no subscribers, nothing happens.
        /// </summary>
        internal void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.SelectionKeyboardEvent?.Invoke(sender, e);
        }

        internal void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SelectionMouseEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Any collection change in a hooked child model re-evaluates command availability through
        /// ResetCommands.
        /// </summary>
        private void ViewModelCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.ResetCommands();
        }

        /// <summary>
        /// Child validation changes go through the same ResetCommands path, so AcceptCommand
        /// reflects the combined IsValid.
        /// </summary>
        private void ViewModelErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            this.ResetCommands();
        }

        /// <summary>
        /// Only this command is re-evaluated here; Accept and Cancel are not.
        /// </summary>
        private void UserAgreements_SelectedChanged(object sender, SelectedChangeEventArgs<UserAgreementViewModel> e)
        {
            ResetUserAgreementStatesCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A different SMS provider selection re-evaluates all commands.
        /// </summary>
        private void SMSGateWayProviders_SelectedChanged(object sender, SelectedChangeEventArgs<SmsProviderViewModel> e)
        {
            ResetCommands();
        }


        #endregion

        /// <summary>
        /// Null checks are needed because AcceptCommand and CancelCommand are assigned from outside
        /// and may be unset.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            this.AcceptCommand?.RaiseCanExecuteChanged();
            this.CancelCommand?.RaiseCanExecuteChanged();
        }


        #region ViewModelBase implementations

        /// <summary>
        /// False if this object's own validation fails or if any model in ChildModels is invalid.
        /// Models outside ChildModels are not consulted.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (!base.IsValid) return false;
                return !this.ChildModels.Any(x => !x.IsValid);
            }
        }

        /// <summary>
        /// True if this object has tracked edits or any model in ChildModels does. That is why
        /// SetConfiguration resets child models it writes into.
        /// </summary>
        public override bool HasModifications
        {
            get
            {
                if (base.HasModifications) return true;
                return this.ChildModels.Any(x => x.HasModifications);
            }
        }

        /// <summary>
        /// Runs after a property has been validated and adds or removes errors that depend on other
        /// properties.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);

            // The error is attached only to the property being validated. For example, with
            // BindPort 44966, setting ManagerPort to 44966 marks ManagerPort with VE_INVALID_PORT.
            if (propertyName == nameof(ManagerPort))
            {
                if (this.BindPort == (int)value)
                {
                    string error = LocalizationService.Loc("VE_INVALID_PORT");
                    base.AddError(propertyName, error);
                }
            }

            if (propertyName == nameof(BindPort))
            {
                if (this.ManagerPort == (int)value)
                {
                    string error = LocalizationService.Loc("VE_INVALID_PORT");
                    base.AddError(propertyName, error);
                }
            }

            // the pxf required only if the web is enabled and the ssl
            if (propertyName == nameof(EnableSSL) || propertyName == nameof(EnableWebPortal))
            {
                // When either switch is off, both PFX errors are removed and ErrorsChanged is
                // raised, so bound controls drop their error state.
                if (!this.EnableSSL || !this.EnableWebPortal)
                {
                    string pfxPwKey = nameof(PFXPassword);
                    string pfxPathKey = nameof(PFXPath);

                    base.RemoveError(pfxPwKey);
                    base.RemoveError(pfxPathKey);

                    this.RaiseErrorsChanged(pfxPwKey);
                    this.RaiseErrorsChanged(pfxPathKey);
                }
                else
                {
                    // Both switches are on, so the PFX fields are validated again with their
                    // current values.
                    ValidateProperty(PFXPassword, nameof(PFXPassword));
                    ValidateProperty(PFXPath, nameof(PFXPath));
                }
            }

            // Keeps PFX errors cleared when a PFX field changes while the web portal or SSL is
            // off.
            if (propertyName == nameof(PFXPassword) || propertyName == nameof(PFXPath))
            {
                if (!this.EnableWebPortal || !this.EnableSSL)
                {
                    string pfxPwKey = nameof(PFXPassword);
                    string pfxPathKey = nameof(PFXPath);
                    base.RemoveError(pfxPwKey);
                    base.RemoveError(pfxPathKey);

                    this.RaiseErrorsChanged(pfxPwKey);
                    this.RaiseErrorsChanged(pfxPathKey);

                }
            }


            // While SMTP is disabled, any error just produced for one of these five fields is
            // removed again, so disabled SMTP settings never block validity.
            if (this.SMTPEnable == false)
            {
                if (propertyName == nameof(SMTPUsername))
                {
                    base.RemoveError(nameof(SMTPUsername));
                    this.RaiseErrorsChanged(nameof(SMTPUsername));

                }
                else if (propertyName == nameof(SMTPPassword))
                {
                    base.RemoveError(nameof(SMTPPassword));
                    this.RaiseErrorsChanged(nameof(SMTPPassword));
                }
                else if (propertyName == nameof(SMTPReplyToAddress))
                {
                    base.RemoveError(nameof(SMTPReplyToAddress));
                    this.RaiseErrorsChanged(nameof(SMTPReplyToAddress));

                }
                else if (propertyName == nameof(SMTPHost))
                {
                    base.RemoveError(nameof(SMTPHost));
                    this.RaiseErrorsChanged(nameof(SMTPHost));
                }
                else if (propertyName == nameof(SMTPPort))
                {
                    base.RemoveError(nameof(SMTPPort));
                    this.RaiseErrorsChanged(nameof(SMTPPort));
                }
            }
        }

        /// <summary>
        /// Handles the two SMTP switches after the base processing: changing SMTPEnable or
        /// SMTPEnableAuthentication clears or re-validates the dependent fields.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            if(args.PropertyName == nameof(SMTPEnable))
            {
                // Disabling clears Host, Port, Username and Password errors. SMTPReplyToAddress
                // errors are left as they are here.
                if(!SMTPEnable)
                {
                    base.RemoveError(nameof(SMTPHost));
                    base.RemoveError(nameof(SMTPPort));
                    base.RemoveError(nameof(SMTPUsername));
                    base.RemoveError(nameof(SMTPPassword));

                    this.RaiseErrorsChanged(nameof(SMTPHost));
                    this.RaiseErrorsChanged(nameof(SMTPPort));
                    this.RaiseErrorsChanged(nameof(SMTPUsername));
                    this.RaiseErrorsChanged(nameof(SMTPPassword));
                }
                else
                {
                    ValidateProperty(SMTPHost, nameof(SMTPHost));
                    ValidateProperty(SMTPPort, nameof(SMTPPort));
                    // Username and password are only re-checked when authentication is on; host
                    // and port are always re-checked on enable.
                    if (this.SMTPEnableAuthentication)
                    {
                       ValidateProperty(this.SMTPPassword, nameof(SMTPPassword));
                       ValidateProperty(this.SMTPUsername, nameof(SMTPUsername));
                    }
                }
                
            }

            // Authentication changes only matter while SMTP is enabled; with SMTP off, the
            // SMTPEnable branch has already cleared these errors.
            if(args.PropertyName == nameof(SMTPEnableAuthentication))
            {
                if(SMTPEnable)
                {
                    if (!SMTPEnableAuthentication)
                    {
                        base.RemoveError(nameof(SMTPUsername));
                        base.RemoveError(nameof(SMTPPassword));

                        this.RaiseErrorsChanged(nameof(SMTPUsername));
                        this.RaiseErrorsChanged(nameof(SMTPPassword));
                    }
                    else
                    { 
                        ValidateProperty(this.SMTPPassword, nameof(SMTPPassword));
                        ValidateProperty(this.SMTPUsername, nameof(SMTPUsername));
                    }
                }
            }
        }
        #endregion

        #region Implementatio of IPartImportsSatisfiedNotification

        /// <summary>
        /// MEF calls this once all imports are set, so every child model is available here.
        /// Handlers are attached first, then ChildModels is rebuilt.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // attach for selectvalidation event handler
            this.Environment.ErrorsChanged += ViewModelErrorsChanged;
            this.Environment.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.Attributes.ErrorsChanged += ViewModelErrorsChanged;
            this.Attributes.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.LayoutGroups.ErrorsChanged += this.ViewModelErrorsChanged;
            this.LayoutGroups.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.Taxes.ErrorsChanged += this.ViewModelErrorsChanged;
            this.Taxes.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.MonetaryUnits.ErrorsChanged += this.ViewModelErrorsChanged;
            this.MonetaryUnits.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.ProductGroups.ErrorsChanged += this.ViewModelErrorsChanged;
            this.ProductGroups.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.Registers.ErrorsChanged += this.ViewModelErrorsChanged;
            this.Registers.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            // WaitingLines is hooked for errors only; the CollectionChanged pair is not attached
            // for it.
            this.WaitingLines.ErrorsChanged += this.ViewModelErrorsChanged;
            this.PaymentMethods.ErrorsChanged += this.ViewModelErrorsChanged;
            this.PaymentMethods.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.ReportMailSchedule.ErrorsChanged += this.ViewModelErrorsChanged;
            this.ReportMailSchedule.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.TimeNotifications.ErrorsChanged += this.ViewModelErrorsChanged;
            this.TimeNotifications.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            // UserAgreements only drives ResetUserAgreementStatesCommand, so that command must be
            // assigned before a selection change.
            this.UserAgreements.SelectedChanged += this.UserAgreements_SelectedChanged;

            this.PaymentProvidersConfig.ErrorsChanged += this.ViewModelErrorsChanged;
            // PaymentProviderPresets re-evaluates commands on errors and collection changes but is
            // not added to ChildModels, so it takes no part in IsValid or HasModifications.
            this.PaymentProviderPresets.ErrorsChanged += this.ViewModelErrorsChanged;
            this.PaymentProviderPresets.INotifyCollectionChanged.CollectionChanged += this.ViewModelCollectionChanged;

            this.SMSGateWayProviders.ErrorsChanged += this.ViewModelErrorsChanged;
            this.SMSGateWayProviders.SelectedChanged += this.SMSGateWayProviders_SelectedChanged;


            // Cleared first so that a repeated call rebuilds the set instead of adding to it.
            this.ChildModels.Clear();
            // add siblings
            this.ChildModels.Add(this.Hosts);
            this.ChildModels.Add(this.Environment);
            this.ChildModels.Add(this.Attributes);
            this.ChildModels.Add(this.Mapping);
            this.ChildModels.Add(this.PluginLib);
            this.ChildModels.Add(this.Task);
            this.ChildModels.Add(this.HostGroup);
            this.ChildModels.Add(this.UserGroup);
            this.ChildModels.Add(this.AppGroup);
            this.ChildModels.Add(this.SecurityProfile);
            this.ChildModels.Add(this.Operator);
            this.ChildModels.Add(this.LayoutGroups);
            this.ChildModels.Add(this.MonetaryUnits);
            this.ChildModels.Add(this.Taxes);
            this.ChildModels.Add(this.Products);
            this.ChildModels.Add(this.ProductGroups);
            this.ChildModels.Add(this.BillingProfiles);
            this.ChildModels.Add(this.Presets);
            this.ChildModels.Add(this.Priority);
            this.ChildModels.Add(this.Registers);
            this.ChildModels.Add(this.AssetTypes);
            this.ChildModels.Add(this.WaitingLines);
            this.ChildModels.Add(this.PaymentMethods);
            this.ChildModels.Add(this.ReportMailSchedule);
            this.ChildModels.Add(this.TimeNotifications);
            this.ChildModels.Add(this.HdmiDevices);
            this.ChildModels.Add(this.AssistanceRequestTypes);
            this.ChildModels.Add(this.UserAgreements);
            this.ChildModels.Add(this.SMSGateWayProviders);
            this.ChildModels.Add(this.PaymentProvidersConfig);
            // Links the payment methods model back to this view model after it has joined
            // ChildModels.
            this.PaymentMethods.Parent = this;
        }

        #endregion

    }
}
