using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace Manager.ViewModels
{
    /// <summary>
    /// The view model of one UserGroup to be shown in the <see cref="UserGroupEditView"/> view.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserGroupEditViewModel : DialogViewModelBase<IClosableView>, ISourceConverter<UserGroup>, IPartImportsSatisfiedNotification
    {
        #region Fields

        string name;
        string description;
        UserInfoTypes userInfoTypes;
        GroupOverrides groupOverrides;
        int? appGroupId;
        int? securityProfileId;
        int? billProfileId;
        decimal creditLimit;
        TimePointAwardOptionType pointsAwardOptions;
        UserGroupOptionType options;
        bool isDefault;
        bool isNegativeBalanceAllowed;
        bool isAgeRatingEnabled;

        Dictionary<int, string> creditTypes;
        int salesCreditType;
        int timeCreditType;

        /// <summary>
        /// The default 0 is below the Range minimum of 1, so Points shows an error once validated
        /// while rewarding is on.
        /// </summary>
        int? points = 0;
        /// <summary>
        /// 0.01 is the lowest value the PointsMoneyRatio range accepts.
        /// </summary>
        decimal pointsMoneyRatio = 0.01m;
        int pointsTimeRatio = 60;

        bool allowFixedTime = true;
        bool allowTimeOffers = true;
        bool allowDeposits = true;
        List<UserGroupHostDisallowdViewModel> disallowedHostGroups;
        UserGroupUseType userGroupUseType;

        #endregion

        //
        // Constructors
        //

        #region Constructors

        /// <summary>
        /// Default class constuctor.
        /// </summary>
        /// <param name="dialog"></param>
        [ImportingConstructor]
        public UserGroupEditViewModel(BaseDialog dialog)
            : base(dialog)
        {
            // Equal minimum and maximum fix the dialog at 600 by 400.
            dialog.MinWidth = 600;
            dialog.MaxWidth = 600;
            dialog.MaxHeight = 400;
            dialog.MinHeight = 400;
            dialog.Content = new UserGroupEditView();
        }

        #endregion

        //
        // Imports
        //

        #region Imports

        /// <summary>
        /// Gets or sets the local localization service instance.
        /// </summary>
        /// <remarks>
        /// This instance is imported from MEF.
        /// </remarks>
        [Import]
        public LocalizationService LocalizationService
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the instance of the local entity locator service.
        /// </summary>
        /// <remarks>
        /// This instance is imported from MEF.
        /// </remarks>
        [Import]
        public IEntityDependencyLocator EntityLocator
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets that parent object 
        /// </summary>
        [Import]
        public UserGroupsViewModel Parent
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets the local configuration view model.
        /// </summary>
        /// <remarks>
        /// This instance is imported from MEF.
        /// </remarks>
        [Import]
        public ConfigurationViewModel Configuration { get; set; }

        #endregion

        //
        // Properties
        //

        #region Properties

        /// <summary>
        /// Gets or sets the internal ID of the underlying <see cref="UserGroup"/> object.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.Id"/>.
        /// </remarks>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the user group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.Name"/>.
        /// </remarks>
        [StringLength(45)]
        [Required]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        /// <summary>
        /// Gets or sets the description of the user group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.Description"/>.
        /// </remarks>
        [StringLength(255)]
        public string Description
        {
            get { return description; }
            set { SetPropertyAndValidate(ref description, value); }
        }

        /// <summary>
        /// Gets or sets the credit limit of the user group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.CreditLimit"/>.
        /// </remarks>
        public decimal CreditLimit
        {
            get { return creditLimit; }
            set { SetPropertyAndValidate(ref creditLimit, value, "CreditLimit"); }
        }

        /// <summary>
        /// Gets or sets the point awarding options of the user group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.PointsAwardOptions"/>.
        /// </remarks>
        public TimePointAwardOptionType PointsAwardOptions
        {
            get { return pointsAwardOptions; }
            set
            {
                // IsRewarding, IsRewardingTime and IsRewardingMoney derive from this value and
                // raise no notification of their own.
                SetProperty(ref pointsAwardOptions, value);
                RaisePropertyChanged(nameof(IsRewarding));
                RaisePropertyChanged(nameof(IsRewardingTime));
                RaisePropertyChanged(nameof(IsRewardingMoney));
            }
        }

        /// <summary>
        /// The exchange ratio between points and money.
        /// Should be grater than 0.01
        /// </summary>
        [Range(0.01, int.MaxValue)]
        public decimal PointsMoneyRatio
        {
            get { return pointsMoneyRatio; }
            set { SetPropertyAndValidate(ref pointsMoneyRatio, value); }
        }

        /// <summary>
        /// The exchange ratio between points and time.
        /// Should be grater than 0.01
        /// </summary>
        [Range(0.01, int.MaxValue)]
        public int PointsTimeRatio
        {
            get { return pointsTimeRatio; }
            set { SetPropertyAndValidate(ref pointsTimeRatio, value); }
        }


        /// <summary>
        /// Starting points.
        /// Gets or sets the available points at the begining.
        /// </summary>
        [Range(1, int.MaxValue)]
        public int? Points
        {
            get { return points; }
            set { SetPropertyAndValidate(ref points, value); }
        }

        /// <summary>
        /// Gets or sets the ID of an app group assciated with the
        /// user group when it is present.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.AppGroupId"/>.
        /// </remarks>
        public int? AppGroupId
        {
            get { return appGroupId; }
            set { SetPropertyAndValidate(ref appGroupId, value); }
        }

        /// <summary>
        /// Gets or sets the ID of a security profile associated with the user group
        /// when it is present.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.SecurityProfileId"/>.
        /// </remarks>
        public int? SecurityProfileId
        {
            get { return securityProfileId; }
            set { SetPropertyAndValidate(ref securityProfileId, value); }
        }

        /// <summary>
        /// Gets or sets the ID of a bill profiel associated with the user group when it is present.
        /// This is the same for the underlying <see cref="UserGroup.BillProfileId"/>.
        /// </summary>
        public int? BillProfileId
        {
            get { return billProfileId; }
            set { SetProperty(ref billProfileId, value); }
        }

        /// <summary>
        /// Gets or sets the types of additional user that a user must provide when he logs in 
        /// into a computer in which he can use credit.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.RequiredUserInfoTypes"/>.
        /// </remarks>
        public UserInfoTypes RequiredUserInfo
        {
            get { return userInfoTypes; }
            set { SetPropertyAndValidate(ref userInfoTypes, value); }
        }

        /// <summary>
        /// Gets or sets the options available to the user group for overriding client settings.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.Options"/>.
        /// </remarks>
        public UserGroupOptionType Options
        {
            get { return options; }
            // CanEnablePersonalStorage depends on the guest flags, so its binding is refreshed on
            // every Options change.
            set { SetPropertyAndValidate(ref options, value); RaisePropertyChanged(nameof(CanEnablePersonalStorage)); }
        }

        /// <summary>
        /// Gets or sets the options that determine whether override options on a client will be 
        /// implemented to the user group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.Overrides"/>
        /// </remarks>
        public GroupOverrides Overrides
        {
            get { return groupOverrides; }
            set { SetPropertyAndValidate(ref groupOverrides, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether the current user group is the default group.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.IsDefault"/>.
        /// </remarks>
        public bool IsDefault
        {
            get { return isDefault; }
            set { SetPropertyAndValidate(ref isDefault, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the user group can enable persoanl storage.
        /// </summary>
        public bool CanEnablePersonalStorage
        {
            get
            {
                // Configuration is imported, so reading this before imports are satisfied throws.
                if (Configuration.IsPersonalStorageEnabled == false)
                    return false;

                // Only a guest-only group, with both flags set, is refused; a members-and-guests
                // group passes.
                if (Options.HasFlag(UserGroupOptionType.AllowsGuests) && Options.HasFlag(UserGroupOptionType.GuestOnly))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value determining whether the current user group is allows a negative account balance.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.IsNegativeBalanceAllowed"/>.
        /// </remarks>
        public bool IsNegativeBalanceAllowed
        {
            get { return isNegativeBalanceAllowed; }
            set { SetProperty(ref isNegativeBalanceAllowed, value); ; }
        }

        /// <summary>
        /// Gets or sets a value determining whether the current user group is enables age rating.
        /// </summary>
        /// <remarks>
        /// This is the same for the underlying <see cref="UserGroup.IsAgeRatingEnabled"/>.
        /// </remarks>
        public bool IsAgeRatingEnabled
        {
            get { return isAgeRatingEnabled; }
            set { SetProperty(ref isAgeRatingEnabled, value);  }
        }

        /// <summary>
        /// Gets all credit types from which te user can choose.
        /// </summary>
        public Dictionary<int, string> CreditTypes
        {
            get
            {
                // The dictionary is built once on first read, which requires LocalizationService
                // to be imported. Its keys 1 to 3 are the values SalesCreditType and
                // TimeCreditType hold.
                if (creditTypes == null)
                {
                    creditTypes = new Dictionary<int, string>
                {
                    { 1, LocalizationService.Loc("NO_CREDIT") },
                    { 2, LocalizationService.Loc("LIMITED_CREDIT") },
                    { 3, LocalizationService.Loc("UNLIMITED_CREDIT") }
                };
                }

                return creditTypes;
            }
        }

        /// <summary>
        /// Gets or sets the current sales credit type.
        /// </summary>
        public int SalesCreditType
        {
            get { return salesCreditType; }
            // CanLimit and CanAllowCreditByDefault depend on both credit types and are raised from
            // both setters.
            set { SetPropertyAndValidate(ref salesCreditType, value); RaisePropertyChanged(nameof(CanLimit)); RaisePropertyChanged(nameof(CanAllowCreditByDefault)); }
        }

        /// <summary>
        /// Gets or sets the current time credit type.
        /// </summary>
        public int TimeCreditType
        {
            get { return timeCreditType; }
            set { SetPropertyAndValidate(ref timeCreditType, value); RaisePropertyChanged(nameof(CanLimit)); RaisePropertyChanged(nameof(CanAllowCreditByDefault)); }
        }

        /// <summary>
        /// Gets whether the user group is currently enabled for reward system.
        /// </summary>
        public bool IsRewarding
        {
            get { return IsRewardingMoney || IsRewardingTime; }
        }

        /// <summary>
        /// Gets whether the user group is currently enabled for reward system (Money only).
        /// </summary>
        public bool IsRewardingMoney
        {
            get { return PointsAwardOptions.HasFlag(TimePointAwardOptionType.Money); }
        }

        /// <summary>
        /// Gets whether the user group is currently enabled for reward system (Fixed Time only).
        /// </summary>
        public bool IsRewardingTime
        {
            get { return PointsAwardOptions.HasFlag(TimePointAwardOptionType.FixedTime); }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to buy time offers.
        /// </summary>
        public bool AllowTimeOffers
        {
            get { return allowTimeOffers; }
            set { SetProperty(ref allowTimeOffers, value); }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to buy fixed time.
        /// </summary>
        public bool AllowFixedTime
        {
            get { return allowFixedTime; }
            set { SetProperty(ref allowFixedTime, value); }
        }

        /// <summary>
        /// Gets or sets whether the user is allowed to make deposit.
        /// </summary>
        public bool AllowDeposits 
        {
            get { return allowDeposits; }
            set { SetProperty(ref allowDeposits, value); }
        }

        /// <summary>
        /// Gets or sets the type of user group tht is going to be shown in the UI.
        /// </summary>
        public UserGroupUseType UserGroupUseType
        {
            get { return userGroupUseType; }
            set
            {
                SetProperty(ref userGroupUseType, value);

                // Any other value leaves Options untouched.
                switch (value)
                {
                    default:
                        break;
                    // Members clears both guest flags.
                    case UserGroupUseType.Mebmbers: // Clear all
                        Options &= ~UserGroupOptionType.AllowsGuests;
                        Options &= ~UserGroupOptionType.GuestOnly;
                        break;
                    // Members and guests sets AllowsGuests and clears GuestOnly.
                    case UserGroupUseType.MembersAndGuets: // Allows to select bot only members and both
                        Options |= UserGroupOptionType.AllowsGuests;
                        Options &= ~UserGroupOptionType.GuestOnly;
                        break;
                    // Guest only sets both flags; CanEnablePersonalStorage then returns false.
                    case UserGroupUseType.GuestOnly: // only guest related
                        Options |= UserGroupOptionType.AllowsGuests;
                        Options |= UserGroupOptionType.GuestOnly;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the list od disallowed host groups.
        /// </summary>
        public List<UserGroupHostDisallowdViewModel> DisallowedHostGroups
        {
            get { return disallowedHostGroups; }
            set { SetProperty(ref disallowedHostGroups, value); }
        }

        /// <summary>
        /// Gets the source entity used to populate the current <see cref="UserGroupEditViewModel"/> 
        /// instance.
        /// </summary>
        /// <remarks>
        /// This value is <see langword="null"/> when the current instance is created for a new 
        /// <see cref="UserGroup"/>.
        /// </remarks>
        public UserGroup Entity { get; protected set; }

        /// <summary>
        /// Gets a value indicating whehter the user can limit the time or cretid.
        /// Used in UI
        /// </summary>
        [IgnorePropertyModification]
        public bool CanLimit
        {
            // 2 is the limited credit type; either axis being limited makes the limit editable.
            get { return SalesCreditType == 2 || TimeCreditType == 2; }
        }

        /// <summary>
        /// Gets a value indicating whehter the user can allow credit by default.
        /// Used in UI
        /// </summary>
        [IgnorePropertyModification]
        public bool CanAllowCreditByDefault
        {
            // True for limited (2) and unlimited (3) time credit.
            get { return TimeCreditType > 1; }
        }

        #endregion

        //
        // Methods
        //

        #region Overrides

        /// <summary>
        /// Executed after a property, which changed its value and it is of <see cref="string"/> type,
        /// has been validated by the associated <see cref="IDataErrorInfo"/> object.
        /// </summary>
        /// <param name="propertyName">The name of the validated property.</param>
        /// <param name="value">The value of the validated property.</param>
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if (propertyName == nameof(Name))
            {
                // Check to see if another user group exists with the same name
                if (!string.IsNullOrWhiteSpace(name) && Parent.Items.Where(x => string.Compare(x.Name, name, true) == 0 && x.Entity != Entity).Any())
                {
                    AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                }

                if (!string.IsNullOrWhiteSpace(value as string))
                {
                    // Only trailing whitespace is rejected: "Admin " fails, while " Admin" passes
                    // this check.
                    if (Regex.IsMatch(value.ToString(), @"\s+$"))
                        AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
                }

            }

            // Any of the three properties can make the credit limit invalid, so the error is
            // recomputed from scratch. Removing it first drops a stale error, e.g. a 0 limit is an
            // error while sales is 2 and clears once sales becomes 3.
            if (propertyName == nameof(CreditLimit) || propertyName == nameof(SalesCreditType) || propertyName == nameof(TimeCreditType))
            {
                RemoveError(nameof(CreditLimit));

                if (CreditLimit == 0)
                {
                    if (SalesCreditType == 2 || TimeCreditType == 2)
                    {
                        AddError(nameof(CreditLimit), LocalizationService.Loc("VE_INVALID_VALUE"));
                    }
                }

                RaiseErrorsChanged(nameof(CreditLimit));
            }


            // These checks run after every validated property. They use equality, so with both
            // Money and FixedTime set none of these errors is cleared.
            if (PointsAwardOptions == TimePointAwardOptionType.NONE)
            {
                // With no rewarding, errors on the hidden point fields must not block saving.
                RemoveError(nameof(Points));
                RemoveError(nameof(PointsMoneyRatio));
                RemoveError(nameof(PointsTimeRatio));

                RaiseErrorsChanged(nameof(Points));
                RaiseErrorsChanged(nameof(PointsMoneyRatio));
                RaiseErrorsChanged(nameof(PointsTimeRatio));
            }


            // Money rewarding uses the money ratio only, so a time ratio error is dropped.
            if (PointsAwardOptions == TimePointAwardOptionType.Money)
            {
                RemoveError(nameof(PointsTimeRatio));
                RaiseErrorsChanged(nameof(PointsTimeRatio));
            }

            // Fixed-time rewarding keeps only Points validated.
            if (PointsAwardOptions == TimePointAwardOptionType.FixedTime)
            {
                RemoveError(nameof(PointsMoneyRatio));
                RemoveError(nameof(PointsTimeRatio));

                RaiseErrorsChanged(nameof(PointsMoneyRatio));
                RaiseErrorsChanged(nameof(PointsTimeRatio));
            }
        }

        /// <summary>
        /// Executed after any property value on the current view model has been changed. 
        /// </summary>
        /// <param name="sender">
        /// The <see cref="ViewModelBase"/> instance sending the notifications.
        /// </param>
        /// <param name="args">
        /// The information of the property that changed its value.
        /// </param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // AfterValidatePropery may have cleared point errors while rewarding was off.
            // Revalidating on every award change brings them back once the fields matter again.
            if (args.PropertyName == nameof(PointsAwardOptions))
            {
                ValidateProperty(Points, nameof(Points));
                ValidateProperty(PointsMoneyRatio, nameof(PointsMoneyRatio));
                ValidateProperty(PointsTimeRatio, nameof(PointsTimeRatio));
            }
        }

        #endregion

        #region ISourceConverter<UserGroup> Members

        /// <summary>
        /// Populates the current <see cref="UserGroupEditViewModel"/> instance with values from a source entity .
        /// </summary>
        /// <param name="source">
        /// A <see cref="UserGroup"/> instance contating the source values.
        /// </param>
        public void FromSource(UserGroup source)
        {
            // Entity is assigned before Name so that the duplicate-name check in
            // AfterValidatePropery, which skips the item whose Entity matches this one, doesn't
            // report the group being edited as its own duplicate.
            Entity = source ?? throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Overrides = source.Overrides;
            Name = source.Name;
            Description = source.Description;
            SecurityProfileId = source.SecurityProfileId;
            BillProfileId = source.BillProfileId;
            AppGroupId = source.AppGroupId;
            Options = source.Options;
            RequiredUserInfo = source.RequiredUserInfo;
            IsDefault = source.IsDefault;
            CreditLimit = source.CreditLimit;
            IsNegativeBalanceAllowed = source.IsNegativeBalanceAllowed;
            IsAgeRatingEnabled = source.IsAgeRatingEnabled;
            // Setting this triggers OnPropertyChanged, which revalidates Points and both ratios
            // before they are loaded below. Their own assignments validate them again.
            PointsAwardOptions = source.PointsAwardOptions;

            // Each assignment runs the setter, which rewrites the AllowsGuests and GuestOnly flags
            // in Options loaded above. A source with GuestOnly but not AllowsGuests falls through
            // to Members, which clears both flags.
            UserGroupUseType = UserGroupUseType.Mebmbers;
            if (source.Options.HasFlag(UserGroupOptionType.AllowsGuests) && !source.Options.HasFlag(UserGroupOptionType.GuestOnly))
            {
                UserGroupUseType = UserGroupUseType.MembersAndGuets;
            }
            else if (source.Options.HasFlag(UserGroupOptionType.AllowsGuests) && source.Options.HasFlag(UserGroupOptionType.GuestOnly))
            {
                UserGroupUseType = UserGroupUseType.GuestOnly;
            }

            PointsMoneyRatio = source.PointsMoneyRatio;
            PointsTimeRatio = source.PointsTimeRatio;

            AllowDeposits = !source.BillingOptions.HasFlag(BillingOption.DisallowDeposit);
            AllowFixedTime = !source.BillingOptions.HasFlag(BillingOption.DisallowFixedTime);
            AllowTimeOffers = !source.BillingOptions.HasFlag(BillingOption.DisallowTimeOffers);

            // A null source value becomes 0.
            Points = source.Points.GetValueOrDefault();

            SalesCreditType = 1;

            // The encoding matches the CreditTypes keys: 1 none, 2 limited, 3 unlimited.
            // UnlimitSales is checked last, so if both sales flags are set the result is 3.
            if (source.CreditLimitOptions.HasFlag(CreditLimitOptionType.LimitSales))
            {
                SalesCreditType = 2;
            }
            if (source.CreditLimitOptions.HasFlag(CreditLimitOptionType.UnlimitSales))
            {
                SalesCreditType = 3;
            }

            TimeCreditType = 1;
            if (source.CreditLimitOptions.HasFlag(CreditLimitOptionType.LimitTime))
            {
                TimeCreditType = 2;
            }

            // As with sales, the unlimited flag wins when both time flags are present.
            if (source.CreditLimitOptions.HasFlag(CreditLimitOptionType.UnmitTime))
            {
                TimeCreditType = 3;
            }

            // DisallowedHostGroups is built in OnImportsSatisfied, so FromSource must run after
            // imports are satisfied. The filter uses Id from above. A host group with no matching
            // row gets Id 0 and IsDisallowed false. More than one matching row makes
            // SingleOrDefault throw.
            DisallowedHostGroups.ForEach(hg =>
            {
                hg.Id = source.DissalowedHostGroups
                                    .Where(group => group.UserGroupId == Id && group.HostGroupId == hg.HostGroupId)
                                    .Select(group => group.Id)
                                    .SingleOrDefault();

                hg.IsDisallowed = source.DissalowedHostGroups
                                    .Where(group => group.UserGroupId == Id && group.HostGroupId == hg.HostGroupId)
                                    .Select(group => group.IsDisallowed)
                                    .SingleOrDefault();
            });
        }

        /// <summary>
        /// Converts the current <see cref="UserGroupEditViewModel"/> instance into a 
        /// new <see cref="UserGroup"/> object.
        /// </summary>
        /// <returns>
        /// A <see cref="UserGroup"/> instnace whose values hav been populated
        /// from the current <see cref="UserGroupEditViewModel"/> instance. 
        /// </returns>
        public UserGroup ToSource()
        {

            // Id stays 0 unless FromSource ran.
            var entity = new UserGroup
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

                PointsAwardOptions = PointsAwardOptions,
                PointsMoneyRatio = PointsMoneyRatio,
                PointsTimeRatio = PointsTimeRatio,
                Points = Points.GetValueOrDefault()
            };


            // The options start at 0, so each XOR below only sets a flag. Each switch adds at most
            // one flag per axis. Type 1, or any other value, adds none.
            entity.CreditLimitOptions = 0;

            switch (SalesCreditType)
            {
                case 2:
                    entity.CreditLimitOptions ^= CreditLimitOptionType.LimitSales;
                    break;

                case 3:
                    entity.CreditLimitOptions ^= CreditLimitOptionType.UnlimitSales;
                    break;
            }

            switch (TimeCreditType)
            {
                case 2:
                    entity.CreditLimitOptions ^= CreditLimitOptionType.LimitTime;
                    break;

                case 3:
                    entity.CreditLimitOptions ^= CreditLimitOptionType.UnmitTime;
                    break;
            }

            // A 0 literal converts to the enum, so an allowed option leaves BillingOptions
            // unchanged and a disallowed one toggles its flag relative to the value a new
            // UserGroup starts with.
            entity.BillingOptions ^= (AllowDeposits ? 0 : BillingOption.DisallowDeposit);
            entity.BillingOptions ^= (AllowFixedTime ? 0 : BillingOption.DisallowFixedTime);
            entity.BillingOptions ^= (AllowTimeOffers ? 0 : BillingOption.DisallowTimeOffers);

            // The result holds one row for every host group, including ones not disallowed. Rows
            // never loaded from a source keep Id 0.
            var disalloweds = DisallowedHostGroups.Select(hg => new UserGroupHostDisallowed
            {
                Id  = hg.Id,
                IsDisallowed = hg.IsDisallowed,
                HostGroupId = hg.HostGroupId,
                UserGroupId = Id
            });

            // UnionWith enumerates the lazy Select once and adds only items the set doesn't
            // already hold.
            entity.DissalowedHostGroups.UnionWith(disalloweds);

            return entity;
        }
        #endregion

        public void OnImportsSatisfied()
        {
            // One row is created for each host group the locator knows, so FromSource and ToSource
            // cover exactly that set.
            DisallowedHostGroups = EntityLocator.HostGroups.Select(group =>
            {
                return new UserGroupHostDisallowdViewModel
                {
                    HostGroupId = group.Value,
                    HostGroupName = group.DisplayValue
                };
            }).ToList();
        }
    }
}
