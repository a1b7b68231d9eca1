using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// Files (and registry) copied from a source to the hosts.
    /// </summary>
    [Serializable]
    public class Deployment : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Source { get; set; }
        public string Destination { get; set; }
        public string IncludeFiles { get; set; }
        public string ExcludeFiles { get; set; }
        public string IncludeDirectories { get; set; }
        public string ExcludeDirectories { get; set; }
        public string RegistryString { get; set; }
        public DeployOptionType Options { get; set; }
        public CyClone.FileInfoLevel ComparisonLevel { get; set; }
    }

    /// <summary>
    /// A user's files or registry kept between sessions.
    /// </summary>
    [Serializable]
    public class PersonalFile : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public PersonalUserFileType Type { get; set; }
        public string Source { get; set; }
        public string IncludeFiles { get; set; }
        public string ExcludeFiles { get; set; }
        public string IncludeDirectories { get; set; }
        public string ExcludeDirectories { get; set; }
        public int MaxQuota { get; set; }
        public int CompressionLevel { get; set; }
        public bool Accessible { get; set; }
        public PersonalUserFileOptionType Options { get; set; }
        public PersonalFileActivationType Activation { get; set; }
        public PersonalFileDeactivationType Deactivation { get; set; }
    }

    /// <summary>
    /// A license of an application, managed by a license manager plugin.
    /// </summary>
    [Serializable]
    public class License : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Assembly { get; set; }
        public string Plugin { get; set; }
        public byte[] Settings { get; set; }
        public ISet<LicenseKey> LicenseKeys { get; set; } = new HashSet<LicenseKey>();
    }

    /// <summary>
    /// A key of a license.
    /// </summary>
    [Serializable]
    public class LicenseKey : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int LicenseId { get; set; }
        public License License { get; set; }
        public byte[] Value { get; set; }
        public string Comment { get; set; }
        public bool IsEnabled { get; set; }
        public int? AssignedHostId { get; set; }
    }

    /// <summary>
    /// Options of a deployment.
    /// </summary>
    [Flags]
    public enum DeployOptionType
    {
        None = 0,
        IncludeSubdirectories = 1,
        MirrorDestination = 2,
        NoCreate = 4,
        UpToRevision = 8,
        AppsAndLicenses = 16,
    }

    /// <summary>
    /// Kind of personal file.
    /// </summary>
    public enum PersonalUserFileType
    {
        File,
        Registry,
    }

    /// <summary>
    /// Options of a personal file.
    /// </summary>
    [Flags]
    public enum PersonalUserFileOptionType
    {
        None = 0,
        [Localized("PERSONAL_FILE_OPTION_STORABLE")]
        Storable = 1,
        [Localized("PERSONAL_FILE_OPTION_INCLUDE_SUB_DIRECTORIES")]
        IncludeSubDirectories = 2,
        [Localized("PERSONAL_FILE_OPTION_CLEANUP")]
        Cleanup = 4,
        Custom = 8,
    }

    /// <summary>
    /// When a personal file is brought to the host.
    /// </summary>
    public enum PersonalFileActivationType
    {
        None,
        [Localized("PERSONAL_FILE_ACTIVATION_TYPE_LOGIN")]
        Login,
        [Localized("PERSONAL_FILE_ACTIVATION_TYPE_LAUNCH")]
        Launch,
    }

    /// <summary>
    /// When a personal file is taken back from the host.
    /// </summary>
    public enum PersonalFileDeactivationType
    {
        None,
    }
}
