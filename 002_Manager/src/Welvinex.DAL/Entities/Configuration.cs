using System;
using System.Collections.Generic;
using SharedLib;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A server setting: a value under a key in a group.
    /// </summary>
    [Serializable]
    public class Setting : EntityBase
    {
        public string Key { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Setting groups.
        /// </summary>
        public static class VariableGroups
        {
            public const string BUSINESS = "BUSINESS";
            public const string TAX = "TAX";
        }

        /// <summary>
        /// Setting keys.
        /// </summary>
        public static class VariableKeys
        {
            public const string BUSINESS_NAME = "BUSINESS_NAME";
            public const string BUSINESS_EMAIL = "BUSINESS_EMAIL";
            public const string BUSINESS_WEB_SITE = "BUSINESS_WEB_SITE";
            public const string BUSINESS_START_WEEK_DAY = "BUSINESS_START_WEEK_DAY";
            public const string BUSINESS_DAY_START = "BUSINESS_DAY_START";
            public const string BUSINESS_DAY_END = "BUSINESS_DAY_END";
            public const string DEPOSIT_VAT_RATE = "DEPOSIT_VAT_RATE";
            public const string DEPOIST_ADVANCE_PAYMENT_TYPE = "DEPOIST_ADVANCE_PAYMENT_TYPE";
        }
    }

    /// <summary>
    /// An environment variable set on the hosts.
    /// </summary>
    [Serializable]
    public class Variable : EntityBase
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public int UseOrder { get; set; }
        public ModuleScopes Scope { get; set; }
    }

    /// <summary>
    /// A drive or folder mapped on the hosts.
    /// </summary>
    [Serializable]
    public class Mapping : EntityBase
    {
        public string Label { get; set; }
        public string Source { get; set; }
        public string MountPoint { get; set; }
        public int Type { get; set; }
        public int Size { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public MappingFlags Options { get; set; }
    }

    /// <summary>
    /// Options of a mapping.
    /// </summary>
    [Flags]
    public enum MappingFlags
    {
        None = 0,
        AuthenticationRequired = 1,
        DontUseWorker = 2,
        MountSkipEcrypt = 4,
    }

    /// <summary>
    /// Kind of the mount point of a mapping.
    /// </summary>
    public enum MountPointType
    {
        VirtualDrive,
        NetworkDrive,
        VirtualFolder,
    }

    /// <summary>
    /// A plugin library the server hands to its modules.
    /// </summary>
    [Serializable]
    public class PluginLibrary : EntityBase
    {
        public string FileName { get; set; }
        public bool IsEnabled { get; set; }
        public ModuleScopes Scope { get; set; }
    }

    /// <summary>
    /// A security profile: what users may do on the hosts.
    /// </summary>
    [Serializable]
    public class SecurityProfile : EntityBase
    {
        public string Name { get; set; }
        public int DisabledDrives { get; set; }
        public ISet<SecurityProfilePolicy> Policies { get; set; } = new HashSet<SecurityProfilePolicy>();
        public ISet<SecurityProfileRestriction> Restrictions { get; set; } = new HashSet<SecurityProfileRestriction>();
    }

    /// <summary>
    /// A policy a security profile enforces.
    /// </summary>
    [Serializable]
    public class SecurityProfilePolicy : EntityBase
    {
        public int SecurityProfileId { get; set; }
        public CoreLib.SecurityPolicyType Type { get; set; }
    }

    /// <summary>
    /// A restriction a security profile applies.
    /// </summary>
    [Serializable]
    public class SecurityProfileRestriction : EntityBase
    {
        public int SecurityProfileId { get; set; }
        public string Parameter { get; set; }
        public CoreLib.RestrictionType Type { get; set; }
    }

    /// <summary>
    /// A message of the server log.
    /// </summary>
    [Serializable]
    public class Log : EntityBase
    {
        public DateTime Time { get; set; }
        public EventTypes MessageType { get; set; }
        public LogCategories Category { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Category of a log message; a filter combines them.
    /// </summary>
    [Flags]
    public enum LogCategories
    {
        General = 1,
        Authentication = 2,
        Operation = 4,
    }

    /// <summary>
    /// A news item shown on the hosts.
    /// </summary>
    [Serializable]
    public class News : EntityBase
    {
        public string Title { get; set; }
        public string Data { get; set; }
        public string Url { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    /// <summary>
    /// A news feed shown on the hosts.
    /// </summary>
    [Serializable]
    public class Feed : EntityBase
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// A deposit tax rate.
    /// </summary>
    public enum VatRates
    {
        None,
    }

    /// <summary>
    /// Kind of advance payment a deposit is registered as.
    /// </summary>
    public enum AdvancePaymentTypes
    {
        [Localized("ADVANCE_PAYMENTS_RU_FULL_PREPAYMENT")]
        FullPrepayment,
        [Localized("ADVANCE_PAYMENTS_RU_PREPAYMENT")]
        Prepayment,
        [Localized("ADVANCE_PAYMENTS_RU_ADVANCE")]
        Advance,
        [Localized("ADVANCE_PAYMENTS_RU_FULL_PAYMENT")]
        FullPayment,
    }

    /// <summary>
    /// Direction results are ordered in.
    /// </summary>
    public enum FilterResultDirection
    {
        Asc,
        Desc,
    }
}
