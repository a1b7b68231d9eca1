using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// An application offered to users on the hosts.
    /// </summary>
    [Serializable]
    public class App : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Title { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public int AppCategoryId { get; set; }
        public int? DefaultExecutableId { get; set; }
        public int? DeveloperId { get; set; }
        public AppEnterprise Developer { get; set; }
        public int? PublisherId { get; set; }
        public AppEnterprise Publisher { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public DateTime CreatedTime { get; set; }
        public int AgeRating { get; set; }
        public AppOptionType Options { get; set; }
        public AppImage Image { get; set; }
        public ISet<AppExe> AppExes { get; set; } = new HashSet<AppExe>();
        public ISet<AppLink> AppLinks { get; set; } = new HashSet<AppLink>();
        public ISet<ServerService.AppStat> AppStats { get; set; } = new HashSet<ServerService.AppStat>();
    }

    /// <summary>
    /// A category applications are filed under; categories nest.
    /// </summary>
    [Serializable]
    public class AppCategory : EntityBase
    {
        public string Name { get; set; }
        public int? ParentId { get; set; }
    }

    /// <summary>
    /// A developer or publisher of applications.
    /// </summary>
    [Serializable]
    public class AppEnterprise : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    /// <summary>
    /// The image of an application; its id is the application's id.
    /// </summary>
    [Serializable]
    public class AppImage : EntityBase
    {
        public App App { get; set; }
        public byte[] Image { get; set; }
    }

    /// <summary>
    /// A link (web page) of an application.
    /// </summary>
    [Serializable]
    public class AppLink : EntityBase
    {
        public Guid Guid { get; set; } = Guid.NewGuid();
        public int AppId { get; set; }
        public App App { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public int DisplayOrder { get; set; }
    }

    /// <summary>
    /// A group of applications a user or host group may use.
    /// </summary>
    [Serializable]
    public class AppGroup : EntityBase
    {
        public string Name { get; set; }
        public ISet<AppGroupApp> Apps { get; set; } = new HashSet<AppGroupApp>();
    }

    /// <summary>
    /// An application in an application group.
    /// </summary>
    [Serializable]
    public class AppGroupApp : EntityBase
    {
        public int AppGroupId { get; set; }
        public int AppId { get; set; }
    }

    /// <summary>
    /// Options of an application.
    /// </summary>
    [Flags]
    public enum AppOptionType
    {
        None = 0,
    }
}
