using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// An executable of an application.
    /// </summary>
    [Serializable]
    public class AppExe : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int AppId { get; set; }
        public App App { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ExecutablePath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public int DisplayOrder { get; set; }
        public bool Accessible { get; set; }
        public RunMode RunMode { get; set; }
        public ApplicationModes Modes { get; set; }
        public ExecutableOptionType Options { get; set; }
        public LicenseReservationType ReservationType { get; set; }
        public int? DefaultDeploymentId { get; set; }
        public Deployment DefaultDeployment { get; set; }
        public AppExeImage Image { get; set; }
        public ISet<AppExeMaxUser> MaxUsers { get; set; } = new HashSet<AppExeMaxUser>();
        public ISet<AppExeCdImage> AppExeCdImages { get; set; } = new HashSet<AppExeCdImage>();
        public ISet<AppExeTask> Tasks { get; set; } = new HashSet<AppExeTask>();
        public ISet<AppExeDeployment> Deployments { get; set; } = new HashSet<AppExeDeployment>();
        public ISet<AppExePersonalFile> PersonalFiles { get; set; } = new HashSet<AppExePersonalFile>();
        public ISet<AppExeLicense> Licenses { get; set; } = new HashSet<AppExeLicense>();
        public ISet<ServerService.AppStat> AppStats { get; set; } = new HashSet<ServerService.AppStat>();
    }

    /// <summary>
    /// The image of an executable; its id is the executable's id.
    /// </summary>
    [Serializable]
    public class AppExeImage : EntityBase
    {
        public AppExe AppExe { get; set; }
        public byte[] Image { get; set; }
    }

    /// <summary>
    /// The most users that may run an executable in one mode.
    /// </summary>
    [Serializable]
    public class AppExeMaxUser : EntityBase
    {
        public int AppExeId { get; set; }
        public ApplicationModes Mode { get; set; }
        public int? MaxUsers { get; set; }
    }

    /// <summary>
    /// A disc image an executable mounts.
    /// </summary>
    [Serializable]
    public class AppExeCdImage : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int AppExeId { get; set; }
        public AppExe AppExe { get; set; }
        public string Path { get; set; }
        public string DeviceId { get; set; }
        public string MountOptions { get; set; }
        public bool CheckExitCode { get; set; }
    }

    /// <summary>
    /// A task run around an executable.
    /// </summary>
    [Serializable]
    public class AppExeTask : EntityBase
    {
        public int AppExeId { get; set; }
        public AppExe AppExe { get; set; }
        public int TaskBaseId { get; set; }
        public TaskBase TaskBase { get; set; }
        public ExecutableTaskActivationType Activation { get; set; }
        public int UseOrder { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// A deployment done for an executable.
    /// </summary>
    [Serializable]
    public class AppExeDeployment : EntityBase
    {
        public int AppExeId { get; set; }
        public AppExe AppExe { get; set; }
        public int DeploymentId { get; set; }
        public Deployment Deployment { get; set; }
        public int UseOrder { get; set; }
    }

    /// <summary>
    /// A personal file kept for an executable.
    /// </summary>
    [Serializable]
    public class AppExePersonalFile : EntityBase
    {
        public int AppExeId { get; set; }
        public AppExe AppExe { get; set; }
        public int PersonalFileId { get; set; }
        public PersonalFile PersonalFile { get; set; }
        public int UseOrder { get; set; }
    }

    /// <summary>
    /// A license an executable uses.
    /// </summary>
    [Serializable]
    public class AppExeLicense : EntityBase
    {
        public int AppExeId { get; set; }
        public AppExe AppExe { get; set; }
        public int LicenseId { get; set; }
        public License License { get; set; }
        public int UseOrder { get; set; }
    }

    /// <summary>
    /// How an executable's window starts.
    /// </summary>
    public enum RunMode
    {
        [Localized("RUN_MODE_NORMAL")]
        Normal,
        [Localized("RUN_MODE_MINIMIZED")]
        Minimized,
        [Localized("RUN_MODE_MAXIMIZED")]
        Maximized,
        [Localized("RUN_MODE_FULL_SCREEN")]
        FullScreen,
        [Localized("RUN_MODE_HIDDEN")]
        Hidden,
    }

    /// <summary>
    /// Modes an executable runs in.
    /// </summary>
    [Flags]
    public enum ApplicationModes
    {
        None = 0,
    }

    /// <summary>
    /// Marks the application modes whose users an executable counts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IsGameModeAttibute : System.Attribute
    {
    }

    /// <summary>
    /// Options of an executable.
    /// </summary>
    [Flags]
    public enum ExecutableOptionType
    {
        None = 0,
        Runnable = 1,
        Administrable = 2,
    }

    /// <summary>
    /// How an executable reserves licenses.
    /// </summary>
    public enum LicenseReservationType
    {
        None,
    }

    /// <summary>
    /// When a task of an executable runs.
    /// </summary>
    public enum ExecutableTaskActivationType
    {
        PreDeploy,
        PreLicenseManagment,
        LicenseManagement = PreLicenseManagment,
        PreLaunch,
        PostTermination,
        PostSessionTermination = PostTermination,
    }
}
