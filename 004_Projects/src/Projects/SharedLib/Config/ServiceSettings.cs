using CyClone.Core;
using SharedLib.Management;
using SharedLib.Plugins;
using SharedLib.Tasks;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Instnaitates a new instnace of the <see cref="ServiceSettings"/> class.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ServiceSettings : SharedSettings
    {
        #region Members

        private IPAddress mipServiceBindIp;
        private string bindInterfaceID;
        private int mintServiceBindPort;
        private bool mbollRegisteredOnly;
        private int mintBackLog;
        private bool mintResolveHostnames;
        private bool restoreHostnames;
        private string multicastIp;
        private int multicastTTL;
        private int multicastPort;
        private string licenseUsername;
        private string licensePassword;
        private string userDataPath;
        private bool autoUpdateClietnt;
        private string defaultsUsersDataPath;
        [OptionalField(VersionAdded = 2)]
        private bool enableApi;
        [OptionalField(VersionAdded = 2)]
        private int apiPort;
        [OptionalField(VersionAdded = 3)]
        private bool terminatePendingSessions;
        [OptionalField(VersionAdded = 3)]
        private int pendingSessionTimeout;
        [OptionalField(VersionAdded = 4)]
        private int managerBindPort;
        private string pstrDatabaseHost;
        private int pintDatabasePort;
        private string pstrDatabaseUsername;
        private string pstrDatabasePassword;
        private string pstrDatbaseName;
        private bool useIntegartedAuthentication;
        private int databaseType;

        #endregion

        /// <summary>
        /// Create a ServiceSettings Object and sets default values
        /// </summary>
        public ServiceSettings()
        {
        }

        /// <summary>
        /// Gets or sets IP address to bind to
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public string DatabaseHost
        {
            get => pstrDatabaseHost;
            set
            {
                pstrDatabaseHost = value;
                RaisePropertyChanged("DatabaseHost");
            }
        }


        /// <summary>
        /// Gets or sets the port number to bind to
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public int DatabasePort
        {
            get => pintDatabasePort;
            set
            {
                pintDatabasePort = value;
                RaisePropertyChanged("DatabasePort");
            }
        }

        /// <summary>
        /// Gets or sets the database username
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public string DatabaseUsername
        {
            get => pstrDatabaseUsername;
            set
            {
                pstrDatabaseUsername = value;
                RaisePropertyChanged("DatabaseUsername");
            }
        }

        /// <summary>
        /// Gets or sets the database password
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public string DatabasePassword
        {
            get => pstrDatabasePassword;
            set
            {
                pstrDatabasePassword = value;
                RaisePropertyChanged("DatabasePassword");
            }
        }

        /// <summary>
        /// Gets or sets the database name
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public string DatabaseName
        {
            get => pstrDatbaseName;
            set
            {
                if (value != null)
                    value = value.ToLower();
                pstrDatbaseName = value;
                RaisePropertyChanged("DatabaseName");
            }
        }

        /// <summary>
        /// Gets or sets whether to use integrated authentication
        /// </summary>
        [XmlIgnore]
        [DataMember]
        [Obsolete]
        public bool UseIntegratedAuthentication
        {
            get => useIntegartedAuthentication;
            set
            {
                useIntegartedAuthentication = value;
                RaisePropertyChanged("UseIntegratedAuthentication");
            }
        }

        /// <summary>
        /// Gets whether the network settings are valid.
        /// </summary>
        [XmlIgnore]
        public bool IsNetworkSettingsValid => IsValidIPAddress(BindAddress)
                                              && BindPort > 0
                                              && ManagerPort > 0
                                              && BindPort <= UInt16.MaxValue
                                              && ManagerPort <= UInt16.MaxValue;

        private ClientSettings clientSettings;

        /// <summary>
        /// Gets or sets the client settings to use when upgrading clients.
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public ClientSettings Client
        {
            get
            {
                if (clientSettings == null)
                    clientSettings = new ClientSettings();
                return clientSettings;
            }
            set
            {
                clientSettings = value;
                RaisePropertyChanged("Client");
            }
        }

        #region Network Properties

        /// <summary>
        /// Gets or sets the TCP port to which the Agent Host Manager responds to requests.
        /// </summary>
        [DefaultValue(44967)]
        [DataMember]
        [Category("Network")]
        public int ManagerPort
        {
            get => managerBindPort;
            set
            {
                managerBindPort = value;
                RaisePropertyChanged("ManagerPort");
            }
        }

        /// <summary>
        /// Gets or sets the Ip address used by the service instance to listen for incoming requests.
        /// </summary>
        [DefaultValue("0.0.0.0")]
        [DataMember]
        [Category("Network")]
        public string BindAddress
        {
            get
            {
                if (this.mipServiceBindIp != null)
                    return this.mipServiceBindIp.ToString();
                return string.Empty;
            }
            set
            {
                if (IsValidIPAddress(value))
                {
                    mipServiceBindIp = IPAddress.Parse(value);
                    RaisePropertyChanged("BindAddress");
                } 
            }
        }

        /// <summary>
        /// Gets or sets the id of the network interface to listen on.
        /// </summary>
        [DefaultValue(null)]
        [DataMember]
        [Category("Network")]
        public string BindInterfaceID
        {
            get => bindInterfaceID;
            set
            {
                bindInterfaceID = value;
                RaisePropertyChanged("BindInterfaceID");
            }
        }

        /// <summary>
        /// Gets or sets the TCP poort to which the service instance is tied to to receive requests.
        /// </summary>
        [DefaultValue(44966)]
        [DataMember]
        [Category("Network")]
        public int BindPort
        {
            get => mintServiceBindPort;
            set
            {
                this.mintServiceBindPort = value;
                RaisePropertyChanged("BindPort");
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of pending connections for a service instance.
        /// </summary>
        [DefaultValue(50)]
        [DataMember]
        [Category("Network")]
        public int BackLog
        {
            get => mintBackLog;
            set
            {
                mintBackLog = value;
                RaisePropertyChanged("BackLog");
            }
        }

        /// <summary>
        /// Gets or sets whether the service should reject requests from unregistered agents.
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Network")]
        public bool RegisteredOnly
        {
            get => mbollRegisteredOnly;
            set
            {
                mbollRegisteredOnly = value;
                RaisePropertyChanged("RegisteredOnly");
            }
        }

        /// <summary>
        /// Gets or sets whether hostnames for connected agents should be resolved.
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Network")]
        public bool ResolveHostnames
        {
            get => mintResolveHostnames;
            set
            {
                mintResolveHostnames = value;
                RaisePropertyChanged("ResolveHostnames");
            }
        }

        /// <summary>
        /// Gets or sets whether the server should restore agent hostnames that have been modified within Management Console.
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Network")]
        public bool RestoreHostnames
        {
            get => restoreHostnames;
            set
            {
                restoreHostnames = value;
                RaisePropertyChanged("RestoreHostnames");
            }
        }

        /// <summary>
        /// Gets or sets the IP address to use for multicast registration.
        /// </summary>
        [DefaultValue("224.0.0.0")]
        [DataMember]
        [Category("Network")]
        public string MulticastIp
        {
            get => multicastIp;
            set
            {
                multicastIp = value;
                RaisePropertyChanged("MulticastIp");
            }
        }

        /// <summary>
        /// Gets or sets the port number to use for multicast registration.
        /// </summary>
        [DefaultValue(47874)]
        [DataMember]
        [Category("Network")]
        public int MulticastPort
        {
            get => multicastPort;
            set
            {
                multicastPort = value;
                RaisePropertyChanged("MulticastPort");
            }
        }

        /// <summary>
        /// Gets or sets the TTL for the multicast connection
        /// </summary>
        [DefaultValue(0)]
        [DataMember]
        [Category("Network")]
        public int MulticastTtl
        {
            get => multicastTTL;
            set
            {
                multicastTTL = value;
                RaisePropertyChanged("MulticastTtl");
            }
        }

        /// <summary>
        /// Gets or sets the username of your licnesed user
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Subscription")]
        public string LicenseUsername
        {
            get => licenseUsername;
            set
            {
                licenseUsername = value;
                RaisePropertyChanged("LicenseUsername");
            }
        }


        /// <summary>
        /// Gets or sets the password for your licensed user
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Subscription")]
        public string LicensePassword
        {
            get => licensePassword;
            set
            {
                licensePassword = value;
                RaisePropertyChanged("LicensePassword");
            }
        }

        #endregion
        #region Storage Properties

        /// <summary>
        /// Gets or sets the path to where users' personal data will be saved
        /// </summary>
        [DefaultValue("UserData")]
        [DataMember]
        [Category("File System")]
        public string UsersDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(userDataPath))
                    userDataPath = Environment.CurrentDirectory + "\\UsersData\\";
                return userDataPath;
            }
            set
            {
                userDataPath = value;
                RaisePropertyChanged("UsersDataPath");
            }
        }

        /// <summary>
        /// Gets or sets the path to where default users' personal data will be restored
        /// </summary>
        [DefaultValue("DefaultUserFiles")]
        [DataMember]
        [Category("File System")]
        public string DefaultsUserDataPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(defaultsUsersDataPath))
                    defaultsUsersDataPath = Environment.CurrentDirectory + "\\UsersDefaults\\";
                return defaultsUsersDataPath;
            }
            set
            {
                defaultsUsersDataPath = value;
                RaisePropertyChanged("DefaultsUserDataPath");
            }
        }
        #endregion

        #region Database Properties

        /// <summary>
        /// Gets or sets the type of database used by the service instance.
        /// </summary>
        [DefaultValue(0)]
        [DataMember]
        [Category("Database")]
        public int DatabaseType
        {
            get => databaseType;
            set
            {
                databaseType = value;
                RaisePropertyChanged("DatabaseType");
            }
        }

        [NonSerialized]
        [OptionalField(VersionAdded = 5)]
        private string dbConnectionString;

        /// <summary>
        /// Gets or sets the connection string used by the service to communicate to the database.
        /// </summary>
        [DefaultValue(null)]
        [DataMember]
        [Category("Database")]
        public string DbConnectionString
        {
            get => dbConnectionString;
            set
            {
                dbConnectionString = value;
            }
        }
        #endregion

        #region API

        /// <summary>
        /// Gets or sets whether API is enabled.
        /// </summary>
        [DefaultValue(false)]
        [DataMember]
        [Category("Web API")]
        public bool EnableAPI
        {
            get => enableApi;
            set
            {
                enableApi = value;
                RaisePropertyChanged("EnableAPI");
            }
        }

        /// <summary>
        /// Gets or sets the port number of the API.
        /// </summary>
        [DefaultValue(8080)]
        [DataMember]
        [Category("Web API")]
        public int APIPort
        {
            get => apiPort;
            set
            {
                apiPort = value;
                RaisePropertyChanged("APIPort");
            }
        }

        #endregion

        #region Client

        /// <summary>
        /// Gets or sets whether the server automatically pushes client upgrades.
        /// </summary>
        [DefaultValue(true)]
        [DataMember]
        [Category("General")]
        public bool AutoUpdateClient
        {
            get => autoUpdateClietnt;
            set
            {
                autoUpdateClietnt = value;
                RaisePropertyChanged("AutoUpdateClient");
            }
        }

        /// <summary>
        /// Gets or sets whether the server should terminate pending sessions.
        /// </summary>
        [DefaultValue(true)]
        [DataMember]
        [Category("General")]
        public bool TerminatePendingSessions
        {
            get => terminatePendingSessions;
            set
            {
                terminatePendingSessions = value;
                RaisePropertyChanged("TerminatePendingSessions");
            }
        }

        /// <summary>
        /// Gets or sets the number of seconds a session should wait until it times out.
        /// </summary>
        [DefaultValue(180)]
        [DataMember]
        [Category("General")]
        public int PendingSessionTimeout
        {
            get => pendingSessionTimeout;
            set
            {
                pendingSessionTimeout = value;
                RaisePropertyChanged("PendingSessionTimeout");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the default values for the Settings.
        /// </summary>
        public void SetDefaults()
        {
            //Database
            if (DatabaseType == 0)
                DatabasePort = 3306;
            else
                DatabasePort = 1433;

            BindPort = 44966;
            ManagerPort = 44967;
            BindAddress = IPAddress.Any.ToString();
            BackLog = 50;

            APIPort = 8080;

            //Network
            MulticastIp = "224.0.0.0";
            MulticastTtl = 0;
            MulticastPort = 47874;
            EnableKeepAlive = true;

            ResolveHostnames = false;
            RegisteredOnly = false;

            AutoUpdateClient = true;
            TerminatePendingSessions = true;
            PendingSessionTimeout = 180;
        }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext sc)
        {
            BindPort = 44966;
            ManagerPort = 44967;
            BindAddress = IPAddress.Any.ToString();
            BackLog = 50;

            APIPort = 8080;

            //Network
            MulticastIp = "224.0.0.0";
            MulticastTtl = 0;
            MulticastPort = 47874;
            EnableKeepAlive = true;

            ResolveHostnames = false;
            RegisteredOnly = false;

            PendingSessionTimeout = 180;
        }

        #endregion
    }
}
