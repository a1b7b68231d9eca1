/*
 * Wraps a UserGroup entity as an editable view-model: FromSource copies the group's fields into
 * properties that raise change notifications, a view edits them, and ToSource builds a fresh
 * UserGroup from the current values. The loaded entity is kept in Entity so that ToSource can
 * carry over its disallowed host groups, which the proxy has no property for. Several read-only
 * flags are computed from the Options and PointsAwardOptions bit flags, and the setters of those
 * two properties raise notifications for them.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.ComponentModel.DataAnnotations;

namespace Manager.ViewModels
{
    /// <summary>
    /// Implements ISourceConverter&lt;UserGroup&gt; through FromSource and ToSource; both
    /// constructors pass null to the base, so no view is attached at construction.
    /// </summary>
    public class UserGroupEditViewModelProxy : ValidateViewModelBase<IView>, ISourceConverter<UserGroup>
    {
        /// <summary>
        /// Loads the given entity at once; a null source makes FromSource throw
        /// ArgumentNullException.
        /// </summary>
        public UserGroupEditViewModelProxy(UserGroup source) : base(null)
        {
            FromSource(source);
        }

        /// <summary>
        /// Leaves Entity null, so ToSource copies no disallowed host groups, and the field defaults
        /// (money ratio 1, time ratio 60, points 0) stay in effect until properties are set.
        /// </summary>
        internal UserGroupEditViewModelProxy() : base(null) { }

        /// <summary>
        /// Plain auto-property, so changing Id raises no change notification.
        /// </summary>
        public Int32 Id { get; set; }
        /// <summary>
        /// Required and at most 45 characters; the setter goes through SetPropertyAndValidate like
        /// the other attributed properties.
        /// </summary>
        [Required, StringLength(45)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyAndValidate(ref name, value);
            }
        }
        private string name;
        [StringLength(255)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyAndValidate(ref description, value);
            }
        }
        private string description;

        public Int32? AppGroupId
        {
            get
            {
                return appGroupId;
            }
            set
            {
                SetPropertyAndValidate(ref appGroupId, value);
            }
        }
        private Int32? appGroupId;
        public Int32? SecurityProfileId
        {
            get
            {
                return securityProfileId;
            }
            set
            {
                SetPropertyAndValidate(ref securityProfileId, value);
            }
        }
        private Int32? securityProfileId;
        public Int32? BillProfileId
        {
            get { return billProfileId; }
            // Billing profile, credit limit and the billing, credit and points option setters use
            // plain SetProperty instead of SetPropertyAndValidate.
            set { SetProperty(ref billProfileId, value); }
        }
        private Int32? billProfileId;

        public decimal CreditLimit
        {
            get { return creditLimit; }
            set { SetProperty(ref creditLimit, value); }
        }
        private decimal creditLimit;

        public UserInfoTypes RequiredUserInfo
        {
            get
            {
                return userInfoTypes;
            }
            set
            {
                SetPropertyAndValidate(ref userInfoTypes, value);
            }
        }
        private UserInfoTypes userInfoTypes;

        public UserGroupOptionType Options
        {
            get { return options; }
            set
            {
                // IsPersonalStorageEnabled and IsGuestUseAllowed are computed from Options and
                // have no setters, so without these calls bound views would keep showing their old
                // values.
                SetPropertyAndValidate(ref options, value);
                RaisePropertyChanged(nameof(IsPersonalStorageEnabled));
                RaisePropertyChanged(nameof(IsGuestUseAllowed));
            }
        }
        private UserGroupOptionType options;

        public GroupOverrides Overrides
        {
            get
            {
                return groupOverrides;
            }
            set
            {
                SetPropertyAndValidate(ref groupOverrides, value);
            }
        }
        private GroupOverrides groupOverrides;

        public CreditLimitOptionType CreditLimitOptions
        {
            get { return creditLimitOptions; }
            set { SetProperty(ref creditLimitOptions, value); }
        }
        private CreditLimitOptionType creditLimitOptions;

        public TimePointAwardOptionType PointsAwardOptions
        {
            get { return pointsAwardOptions; }
            set
            {
                SetProperty(ref pointsAwardOptions, value);
                // The three rewarding flags are derived from PointsAwardOptions, so each change
                // must announce them as well.
                RaisePropertyChanged(nameof(IsRewarding));
                RaisePropertyChanged(nameof(IsRewardingTime));
                RaisePropertyChanged(nameof(IsRewardingMoney));
            }
        }
        private TimePointAwardOptionType pointsAwardOptions;

        public BillingOption BillingOptions
        {
            get { return billingOptions; }
            set { SetProperty(ref billingOptions, value); }
        }
        private BillingOption billingOptions;

        /// <summary>
        /// The Range bounds are ints, so this decimal ratio is limited to 0 through int.MaxValue.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal PointsMoneyRatio
        {
            get { return pointsMoneyRatio; }
            set { SetPropertyAndValidate(ref pointsMoneyRatio, value); }
        }
        private decimal pointsMoneyRatio = 1M;

        [Range(0, int.MaxValue)]
        public Int32 PointsTimeRatio
        {
            get { return pointsTimeRatio; }
            set { SetPropertyAndValidate(ref pointsTimeRatio, value); }
        }
        /// <summary>
        /// The default of 60 only survives on a proxy built with the internal constructor, since
        /// FromSource overwrites it.
        /// </summary>
        private Int32 pointsTimeRatio = 60;

        [Range(0, Int32.MaxValue)]
        public Int32? Points
        {
            get { return points; }
            set { SetPropertyAndValidate(ref points, value); }
        }
        private Int32? points = 0;

        public Boolean IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                SetPropertyAndValidate(ref isDefault, value);
            }
        }
        private Boolean isDefault;

        /// <summary>
        /// True unless the DisabledGuest flag is set in Options.
        /// </summary>
        public Boolean IsGuestUseAllowed => !Options.HasFlag(UserGroupOptionType.DisabledGuest);


        /// <summary>
        /// False when both DisabledGuest and GuestStorage are set; otherwise it mirrors
        /// PersonalStorage. Example: DisabledGuest | PersonalStorage gives true because
        /// GuestStorage is clear, and adding GuestStorage turns it false.
        /// </summary>
        public Boolean IsPersonalStorageEnabled => !Options.HasFlag(UserGroupOptionType.DisabledGuest) || !Options.HasFlag(UserGroupOptionType.GuestStorage) ? Options.HasFlag(UserGroupOptionType.PersonalStorage) : false;

        public Boolean IsNegativeBalanceAllowed
        {
            get
            {
                return isNegativeBalanceAllowed;
            }
            set
            {
                SetProperty(ref isNegativeBalanceAllowed, value);
            }
        }
        private Boolean isNegativeBalanceAllowed;

        public Boolean IsAgeRatingEnabled
        {
            get
            {
                return isAgeRatingEnabled;
            }
            set
            {
                SetProperty(ref isAgeRatingEnabled, value);
            }
        }
        private Boolean isAgeRatingEnabled;

        /// <summary>
        /// True when either the MoneyPoints or the TimePoints flag is set in PointsAwardOptions.
        /// </summary>
        public Boolean IsRewarding  => IsRewardingMoney || IsRewardingTime;
        public Boolean IsRewardingMoney => PointsAwardOptions.HasFlag(TimePointAwardOptionType.MoneyPoints);
        public Boolean IsRewardingTime => PointsAwardOptions.HasFlag(TimePointAwardOptionType.TimePoints);


        /// <summary>
        /// Rellena a partir del objeto original.
        /// </summary>
        /// <param name="source">El objeto original.</param>
        public void FromSource(UserGroup source)
        {
            // Entity is assigned first, so a null source throws before any property has been
            // changed.
            Entity = source ?? throw new ArgumentNullException(nameof(source));
            Id = source.Id;

            Overrides = source.Overrides;
            Name = source.Name;
            Description = source.Description;
            SecurityProfileId = source.SecurityProfileId;
            AppGroupId = source.AppGroupId;
            BillProfileId = source.BillProfileId;
            // Assigning Options here also raises the derived guest and storage notifications.
            Options = source.Options;
            RequiredUserInfo = source.RequiredUserInfo;
            IsDefault = source.IsDefault;
            CreditLimit = source.CreditLimit;
            IsNegativeBalanceAllowed = source.IsNegativeBalanceAllowed;
            IsAgeRatingEnabled = source.IsAgeRatingEnabled;
            CreditLimitOptions = source.CreditLimitOptions;
            PointsAwardOptions = source.PointsAwardOptions;
            PointsMoneyRatio = source.PointsMoneyRatio;
            PointsTimeRatio = source.PointsTimeRatio;
            // A missing point count in the entity is loaded as 0, so the proxy's Points is never
            // null after loading.
            Points = source.Points.GetValueOrDefault();
            BillingOptions = source.BillingOptions;
        }

        /// <summary>
        /// Obtiene el objeto real.
        /// </summary>
        /// <returns>El objeto real.</returns>
        public UserGroup ToSource()
        {
            // Builds a new UserGroup instead of writing into Entity; Points is stored as 0 when it
            // is null.
            var ret = new UserGroup
            {
                Id = Id,
                Name = Name,
                Description = Description,
                RequiredUserInfo = RequiredUserInfo,
                Options = Options,
                AppGroupId = AppGroupId,
                SecurityProfileId = SecurityProfileId,
                BillProfileId = BillProfileId,
                Overrides = Overrides,
                IsDefault = IsDefault,
                CreditLimit = CreditLimit,
                IsNegativeBalanceAllowed = IsNegativeBalanceAllowed,
                IsAgeRatingEnabled = IsAgeRatingEnabled,
                CreditLimitOptions = CreditLimitOptions,
                PointsAwardOptions = PointsAwardOptions,
                PointsMoneyRatio = PointsMoneyRatio,
                PointsTimeRatio = PointsTimeRatio,
                Points = Points.GetValueOrDefault(),
                BillingOptions = BillingOptions,
            };
            // Entity is null only for proxies made with the internal constructor, and then the
            // result gets no disallowed host groups.
            if (Entity != null)
            {
                // The proxy has no property for disallowed host groups, so they are copied from
                // the loaded entity here, or they would be missing from the result.
                ret.DissalowedHostGroups.UnionWith(Entity.DissalowedHostGroups);
            }

            return ret;
        }

        /// <summary>
        /// Set only by FromSource in this class; the protected setter lets derived classes assign
        /// it too.
        /// </summary>
        public UserGroup Entity { get; protected set; }
    }    
}
