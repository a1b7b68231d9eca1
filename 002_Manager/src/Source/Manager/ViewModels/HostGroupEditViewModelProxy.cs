/*
 * Wraps one HostGroup as a list row. FromSource keeps the entity in Entity and copies its fields,
 * including a list copy of its user bill profiles, and ToSource builds a new HostGroup from the
 * current values. Name is required, and both Name and SkinName are limited to 45 characters. The
 * group and profile ids and the options are validated when set, while the default guest group and
 * the prices are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    public class HostGroupEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<HostGroup>
    {
        private string name;
        private string skinName;
        private int? appGroupId;
        private int? securityProfileId;
        private HostGroupOptionType options;
        private int? defaultGuestGroupId;
        private List<HostGroupUserBillProfile> userPrices;

        /// <summary>
        /// Has no view and needs a non-null source, because FromSource throws on null.
        /// </summary>
        public HostGroupEditViewModelProxy(HostGroup source) : base(null)
        {
            FromSource(source);
        }

        public int Id { get; set; }

        [Required]
        [StringLength(45)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyAndValidate(ref name, value, "Name");
            }
        }

        [StringLength(45)]
        public string SkinName
        {
            get
            {
                return skinName;
            }
            set
            {
                SetPropertyAndValidate(ref skinName, value, "SkinName");
            }
        }

        public int? AppGroupId
        {
            get
            {
                return appGroupId;
            }
            set
            {
                SetPropertyAndValidate(ref appGroupId, value, "AppGroupId");
            }
        }

        public int? SecurityProfileId
        {
            get
            {
                return securityProfileId;
            }
            set
            {
                SetPropertyAndValidate(ref securityProfileId, value, "SecurityProfileId");
            }
        }

        public HostGroupOptionType Options
        {
            get
            {
                return options;
            }
            set
            {
                SetPropertyAndValidate(ref options, value, "Options");
            }
        }

        public int? DefaultGuestGroupId
        {
            get
            {
                return defaultGuestGroupId;
            }
            set
            {
                SetProperty(ref defaultGuestGroupId, value, "DefaultGuestGroupId");
            }
        }

        public List<HostGroupUserBillProfile> UserPrices
        {
            get
            {
                return userPrices;
            }
            set
            {
                // Only replacing the whole list runs this setter; edits made inside the list do
                // not.
                SetProperty(ref userPrices, value, "UserPrices");
            }
        }

        public HostGroup ToSource()
        {
            var source = new HostGroup()
            {
                AppGroupId = AppGroupId,
                SecurityProfileId = SecurityProfileId,

                Id = Id,
                Name = Name,
                Options = Options,
                SkinName = SkinName,
                DefaultGuestGroupId = DefaultGuestGroupId
            };

            if (this.UserPrices != null)
            {
                // UserPrices can be set to null, hence the check. UnionWith adds the profiles to
                // the new entity's set, so duplicates under that set's equality are kept only
                // once.
                source.UserBillProfiles.UnionWith(this.UserPrices);
            }

            return source;
        }

        public void FromSource(HostGroup source)
        {
            // Entity keeps the original object, and ToSource never writes back into it.
            this.Entity = source ?? throw new ArgumentNullException("source");

            AppGroupId = source.AppGroupId;
            SecurityProfileId = source.SecurityProfileId;

            Id = source.Id;
            Name = source.Name;
            Options = source.Options;
            SkinName = source.SkinName;
            DefaultGuestGroupId = source.DefaultGuestGroupId;
            // ToList gives the row its own list, but the profile objects in it are the same
            // instances the entity holds.
            UserPrices = source.UserBillProfiles.ToList();
        }

        public HostGroup Entity { get; protected set; }
    }
}
