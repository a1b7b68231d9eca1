using System;
using System.Collections.Generic;
using ServerService.Reporting;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Settings of the service.
    /// </summary>
    [Serializable]
    public class ServiceConfig
    {
        public ServiceNetworkConfig Network { get; set; }

        public ServiceWebConfig Web { get; set; }

        public ServiceGeneralConfig General { get; set; }

        public ServiceDatabaseConfig Database { get; set; }

        public ServiceFileSystemConfig FileSystem { get; set; }

        public SMTPConfig SMTP { get; set; }

        public SMSGatewayConfig SMSGateway { get; set; }

        public SchedulerConfig Scheduler { get; set; }

        public ServiceBackupConfig Backup { get; set; }
    }

    /// <summary>
    /// Where the service listens and how it finds its clients.
    /// </summary>
    [Serializable]
    public class ServiceNetworkConfig
    {
        public string BindIpAddress { get; set; }

        /// <summary>
        /// Gets or sets the port the clients connect to.
        /// </summary>
        public int BindPort { get; set; }

        /// <summary>
        /// Gets or sets the port the Manager connects to.
        /// </summary>
        public int ManagerBindPort { get; set; }

        public string MulticastIpAddress { get; set; }

        public int MulticastPort { get; set; }

        public int MulticastTtl { get; set; }

        public bool RegisteredOnly { get; set; }

        public bool RestoreHostnames { get; set; }

        public bool AutoDiscoverClients { get; set; }
    }

    /// <summary>
    /// The web portal and API of the service.
    /// </summary>
    [Serializable]
    public class ServiceWebConfig
    {
        public bool EnableWebProtal { get; set; }

        public int WebPortalPort { get; set; }

        public bool EnableSSL { get; set; }

        public int SSLPort { get; set; }

        public string PFXPath { get; set; }

        public string PFXPassword { get; set; }

        public string TokenSecret { get; set; }

        public string ExternalHost { get; set; }
    }

    /// <summary>
    /// Sessions, client updates and invoicing.
    /// </summary>
    [Serializable]
    public class ServiceGeneralConfig
    {
        public bool AutoUpdateClient { get; set; }

        public bool AutoDowngradeClient { get; set; }

        public bool TerminatePendingSessions { get; set; }

        public int PendingSessionTimeout { get; set; }

        public bool LogoutDisconnectedClients { get; set; }

        public bool AutomaticReloginMembers { get; set; }

        public bool AutomaticReloginGuests { get; set; }

        public bool ForceUserBalanceReprocess { get; set; }

        public AutoInvoiceConfig GuestAutoInvoice { get; set; }

        public AutoInvoiceConfig MemberAutoInvoice { get; set; }

        public bool WithholdUnpaidSessionDeposits { get; set; }

        public bool AutoLoginGuestsAfterDepositOrTimeSale { get; set; }

        public bool ExecuteBatchFilesOnComputers { get; set; }
    }

    /// <summary>
    /// Automatic invoicing of sessions.
    /// </summary>
    [Serializable]
    public class AutoInvoiceConfig
    {
        public bool AutoInvoice { get; set; }

        public int AfterMinutes { get; set; }

        public bool AutoPay { get; set; }
    }

    /// <summary>
    /// The database of the service.
    /// </summary>
    [Serializable]
    public class ServiceDatabaseConfig
    {
        public DatabaseType DbType { get; set; }

        public string DbConnectionString { get; set; }

        public int? CommandTimeout { get; set; }
    }

    /// <summary>
    /// Where the service keeps the users' data.
    /// </summary>
    [Serializable]
    public class ServiceFileSystemConfig
    {
        public string UsersDataPath { get; set; }

        public string DefaultsUserDataPath { get; set; }
    }

    /// <summary>
    /// The mail server the service sends through.
    /// </summary>
    [Serializable]
    public class SMTPConfig
    {
        public bool IsEnabled { get; set; }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool UseSSL { get; set; }

        public SMTPSecurity SMTPSecurity { get; set; }

        public bool EnableAuthentication { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string ReplyToAddress { get; set; }

        /// <summary>
        /// Sets the default values: a placeholder host on the SSL port.
        /// </summary>
        public void SetDefaults()
        {
            Host = "smtp.yourservername.com";
            Port = 465;
            UseSSL = true;
            SMTPSecurity = SMTPSecurity.SSL;
        }
    }

    /// <summary>
    /// The SMS gateway the service sends through.
    /// </summary>
    [Serializable]
    public class SMSGatewayConfig
    {
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the id of the SMS provider in use.
        /// </summary>
        public Guid? Current { get; set; }

        /// <summary>
        /// Sets the default values: disabled, no provider.
        /// </summary>
        public void SetDefaults()
        {
            IsEnabled = false;
            Current = null;
        }
    }

    /// <summary>
    /// Reports mailed on a schedule.
    /// </summary>
    [Serializable]
    public class SchedulerConfig
    {
        public List<ReportScheduledTask> Tasks { get; set; }

        /// <summary>
        /// Gives an empty task list where there is none.
        /// </summary>
        public void ResetInvalidProperties()
        {
            if (Tasks == null)
            {
                Tasks = new List<ReportScheduledTask>();
            }
        }
    }

    /// <summary>
    /// Backups of the database.
    /// </summary>
    [Serializable]
    public class ServiceBackupConfig
    {
        public bool IsEnabled { get; set; }

        public string BackupFolder { get; set; }

        /// <summary>
        /// Gets or sets the time of day the backup runs.
        /// </summary>
        public TimeSpan? Time { get; set; }

        /// <summary>
        /// Gets or sets the number of backup files kept.
        /// </summary>
        public int MaxFiles { get; set; }

        /// <summary>
        /// Keeps at least one backup file: a count below one becomes five.
        /// </summary>
        public void ResetInvalidProperties()
        {
            if (MaxFiles < 1)
            {
                MaxFiles = 5;
            }
        }
    }
}
