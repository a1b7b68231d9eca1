/*
 * Backs the dialog that edits one host group and the bill profile chosen for each user group on
 * it. FromSource copies a HostGroup into the editable properties and builds one row per user group
 * from the entity locator, filling each row from that group's stored user bill profile when there
 * is one. ToSource builds a new HostGroup from the edited values and keeps only rows that have a
 * bill profile. When Name is non-blank, its validation reads the sibling host groups of the
 * imported Parent list, so Parent and LocalizationService must be composed before Name is set.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;



namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared gives every import a new instance, so each opened dialog has its own edit state.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class HostGroupEditViewModel : DialogSelectOfTypeViewModelBase<HostGroupUserBillProfileViewModel, SharedLib.Views.IClosableView>,
        ISourceConverter<HostGroup>
    {
        [ImportingConstructor]
        public HostGroupEditViewModel(BaseDialog dialog):base(dialog)
        {
            IsTrackingModifications = true;
            IsItemsPropertyChangeTracking = true;
            dialog.Content = ImportComposer.Container.GetExportedValue<HostGroupEditView>();
            // Giving the minimum, actual and maximum width the same 450 keeps the view at a fixed
            // width.
            ViewCore.MinWidth = ViewCore.Width = ViewCore.MaxWidth = 450;
          
        }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        [Import]
        public LocalizationService LocalizationService { get; protected set; }

        [IgnorePropertyModificationAttribute]
        [Import]
        public HostGroupsViewModel Parent { get; protected set; }

        /// <summary>
        /// A plain auto property, so it raises no change notification and runs no validation.
        /// </summary>
        public int Id { get; set; }

        private string name;

        /// <summary>
        /// On top of these limits, AfterValidatePropery adds errors for a name already used by
        /// another host group and for trailing whitespace.
        /// </summary>
        [Required, StringLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        private string skinName;
        [StringLength(45)]
        public string SkinName
        {
            get { return skinName; }
            set { SetPropertyAndValidate(ref skinName, value); }
        }

        private int? appGroupId;
        public int? AppGroupId
        {
            get { return appGroupId; }
            set { SetPropertyAndValidate(ref appGroupId, value); }
        }

        private int? securityProfileId;
        public int? SecurityProfileId
        {
            get { return securityProfileId; }
            set
            {
                SetPropertyAndValidate(ref securityProfileId, value);
            }
        }

        private HostGroupOptionType options;
        public HostGroupOptionType Options
        {
            get { return options; }
            set { SetPropertyAndValidate(ref options, value); }
        }

        private int? defaultGuestGroupId;

        public int? DefaultGuestGroupId
        {
            get
            {
                return defaultGuestGroupId;
            }

            set
            {
                // Unlike the other edited values, this uses SetProperty, so setting it runs no
                // validation.
                SetProperty(ref defaultGuestGroupId, value);
            }
        }


        private ICollectionView userCollectionView;
        public ICollectionView UserGroups
        {
            get
            {

                // The view is built lazily on the first read and then cached, so it wraps
                // EntityLocator.UserGroups and sets the filter only once.
                return userCollectionView ?? (userCollectionView = new ListCollectionView(EntityLocator.UserGroups)
                {
                    Filter = UserGroupFilter,
                });
            }
        }

        private bool UserGroupFilter(object obj)
        {
            // The direct cast throws InvalidCastException for any item of another type. HasFlag
            // keeps only user groups whose entity options include CanLock.
            return ((SelectDisplayViewModel<int, string, UserGroup>)obj).Entity.Options.HasFlag(UserGroupOptionType.CanLock);
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "Name":
                    {

                        // The comparison ignores case and skips the row whose Entity is the same
                        // reference as this dialog's Entity, so the group being edited does not
                        // clash with itself. For example, typing "Lab" while another group is
                        // named "LAB" adds VE_NAME_USED.
                        if (!string.IsNullOrWhiteSpace(name) &&
                            Parent.Items
                                    .Where(x => string.Compare(x.Name, name, true) == 0 && x.Entity != this.Entity)
                                    .Any())
                        {
                            AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
                        }


                        // The pattern matches only at the end of the string, so "Lab " is rejected
                        // but " Lab" is not. Whitespace-only values skip this check and are
                        // rejected by Required instead.
                        if (!string.IsNullOrWhiteSpace(value as string) && Regex.IsMatch(value.ToString(), @"\s+$"))
                        {
                            AddError(propertyName, LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));

                        }

                        break;


                    }

            }
        }

        public HostGroup ToSource()
        {
            // A fresh entity is built instead of changing Entity, so the source object passed to
            // FromSource is left untouched.
            var result = new HostGroup
            {
                Id = Id,
                SkinName = SkinName,
                Name = Name,
                Options = Options,
                AppGroupId = AppGroupId,
                SecurityProfileId = SecurityProfileId,
                DefaultGuestGroupId = DefaultGuestGroupId,

            };

            // Rows without a bill profile are dropped whatever their IsEnabled value, while
            // disabled rows that do have a profile are kept with IsEnabled false. A row with no
            // stored record carries Id 0 from FromSource.
            var userBillProfiles = Items.Where(up => up.BillProfileId.HasValue)
                .Select(up => new HostGroupUserBillProfile
                {
                    Id = up.Id,
                    IsEnabled = up.IsEnabled,
                    UserGroupId = up.UserGroupId,
                    BillProfileId = up.BillProfileId.Value,
                    HostGroupId = Id,

                });

            result.UserBillProfiles.UnionWith(userBillProfiles);

            return result;
        }

        public void FromSource(HostGroup source)
        {

            // Entity is assigned before Name is set, because setting Name runs the duplicate
            // check, and that check must skip this entity.
            Entity = source ?? throw new ArgumentNullException(nameof(source));
            Id = source.Id;
            SkinName = source.SkinName;
            AppGroupId = source.AppGroupId;
            SecurityProfileId = source.SecurityProfileId;
            Name = source.Name;
            Options = source.Options;
            DefaultGuestGroupId = source.DefaultGuestGroupId;

            // There is one row for every user group in the locator, not only the CanLock groups.
            // SingleOrDefault throws if the source has two profiles for the same user group. With
            // no match it gives the defaults, so user group 3 without a profile becomes Id 0,
            // IsEnabled false and BillProfileId null. Every row gets the same BillingProfiles
            // collection reference.
            Items = EntityLocator.UserGroups.Select(ug => new HostGroupUserBillProfileViewModel
            {
                UserGroupName = ug.DisplayValue,
                UserGroupId = ug.Value,

                BillingProfiles = EntityLocator.BillingProfiles,

                Id = source.UserBillProfiles
                    .Where(up => up.UserGroupId == ug.Value)
                    .Select(up => up.Id)
                    .SingleOrDefault(),

                IsEnabled = source.UserBillProfiles
                    .Where(up => up.UserGroupId == ug.Value)
                    .Select(up => up.IsEnabled)
                    .SingleOrDefault(),

                BillProfileId = source.UserBillProfiles
                    .Where(up => up.UserGroupId == ug.Value)
                    .Select(up => (int?)up.BillProfileId)
                    .SingleOrDefault()
            }).ToList();

        }


        /// <summary>
        /// This is the reference passed to FromSource. The duplicate-name check uses it as
        /// identity, and ToSource never reads it.
        /// </summary>
        public HostGroup Entity { get; protected set; }
    }




    /// <summary>
    /// One editable row that pairs a user group with an enabled flag and an optional billing
    /// profile.
    /// </summary>
    public class HostGroupUserBillProfileViewModel : ValidateViewModelBase<NullView>
    {
        private int userGroupId;
        private int? billProfileId;
        private bool isEnabled;
        private string userGroupName;

        [IgnorePropertyModificationAttribute]
        public ObservableCollection<SelectDisplayViewModel<int>> BillingProfiles { get; set; }

        private int id;

        [IgnorePropertyModificationAttribute]
        public int Id
        {
            get
            {
                return id;
            }

            set
            {
                SetProperty(ref id, value);
            }
        }

        [IgnorePropertyModificationAttribute]
        public string UserGroupName
        {
            get
            {
                return userGroupName;
            }

            set
            {
                SetProperty(ref userGroupName, value);
            }
        }

        [IgnorePropertyModificationAttribute]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                SetPropertyAndValidate(ref isEnabled, value);
            }
        }

        [IgnorePropertyModificationAttribute]
        public int UserGroupId
        {
            get
            {
                return userGroupId;
            }

            set
            {

                SetProperty(ref userGroupId, value);

            }

        }

        /// <summary>
        /// Required makes a null profile an error, but AfterValidatePropery clears that error while
        /// the row is disabled.
        /// </summary>
        [Required, IgnorePropertyModificationAttribute]
        public int? BillProfileId
        {
            get
            {
                return billProfileId;
            }

            set
            {
                SetPropertyAndValidate(ref billProfileId, value);
            }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);
            switch (propertyName)
            {
                // Turning the row off removes any BillProfileId error and raises ErrorsChanged so
                // the view updates. Turning it on validates the current BillProfileId again, so a
                // null profile shows the Required error once more.
                case "IsEnabled":
                    {
                        if (!IsEnabled)
                        {
                            if (ValidationErrors.ContainsKey(nameof(BillProfileId)))
                            {
                                RemoveError(nameof(BillProfileId));
                                RaiseErrorsChanged(nameof(BillProfileId));
                            }

                        }
                        else
                        {
                            ValidateProperty(BillProfileId, nameof(BillProfileId));
                        }

                        break;
                    }

                case "BillProfileId":
                    {
                        // While the row is disabled, whatever error validation left on
                        // BillProfileId is removed, so a disabled row never blocks saving.
                        if (!IsEnabled)
                        {
                            RemoveError(propertyName);
                            RaiseErrorsChanged(propertyName);

                        }

                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }
    }
}
