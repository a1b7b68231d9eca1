/*
 * Mirrors a UserMember entity as bindable, change-notifying properties. The constructor loads the
 * entity through FromSource, and ToSource writes the properties back into a new entity.
 * FromSourceBase and ToSourceBase carry the inherited fields. The derived flags IsSessionActive
 * and IsCustomBillingOptions have no backing field, so the setters they depend on raise their
 * notifications. The asset list is created lazily on the UI dispatcher and registered for
 * collection synchronization, so AddAsset and RemoveAsset can take the same lock that WPF bindings
 * use. The picture is fetched lazily from the current service connection. A dialog view model for
 * choosing users, filtered to a set of allowed ids, lives alongside.
 */
using Welvinex;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Manager.ViewModels
{
    public abstract class UserMemberViewModelBase : UserViewModelBase, IManagerUserMemberViewModel, ISourceConverter<UserMember>
    {
        private string email;
        private string username;
        private string firstName, lastName, phone, mobile, address, city, country, postCode, identification, smartCardUID;
        private Sex sex;
        private DateTime? birthDate;
        private DateTime createdTime;
        private bool isDeleted, isDisabled;

        private int groupId;
        private decimal deposits;
        private int points;
        private SessionState sessionState;

        private double sessionSpan;
        private double sessionActiveSpan;

        private bool? isNegativeBalanceAllowed;
        private int? slot;
        private BillingOption? billingOptions;
        private BillingOption userGroupBillingOption;

        private readonly object USER_ASSET_LOCK = new object();
        private ObservableCollection<UserAssetViewModel> userAssets;

        private NotifyTaskCompletion<byte[]> pictureTask;
        private DateTime? enableDate;
        private DateTime? disabledDate;

        /// <summary>
        /// The virtual FromSource runs here, so a derived override executes before the derived
        /// constructor body. A null entity throws ArgumentNullException.
        /// </summary>
        public UserMemberViewModelBase(UserMember user)
        {
            FromSource(user);
        }

        /// <summary>
        /// UserName, Email and GroupId use SetPropertyAndValidate, while the contact fields below
        /// use the plain SetProperty.
        /// </summary>
        [Required]
        public virtual string UserName
        {
            get => username;
            set => SetPropertyAndValidate(ref username, value);
        }

        public string Email
        {
            get => email;
            set => SetPropertyAndValidate(ref email, value);
        }

        public string FirstName { get => firstName; set => SetProperty(ref firstName, value); }
        public string LastName { get => lastName; set => SetProperty(ref lastName, value); }
        public string Phone { get => phone; set => SetProperty(ref phone, value); }
        public string Mobile { get => mobile; set => SetProperty(ref mobile, value); }
        public string Address { get => address; set => SetProperty(ref address, value); }
        public string City { get => city; set => SetProperty(ref city, value); }
        public string Country { get => country; set => SetProperty(ref country, value); }
        public string PostCode { get => postCode; set => SetProperty(ref postCode, value); }
        public Sex Sex { get => sex; set => SetProperty(ref sex, value); }
        public DateTime? BirthDate { get => birthDate; set => SetProperty(ref birthDate, value); }
        public string Identification { get => identification; set => SetProperty(ref identification, value); }
        public DateTime CreatedTime { get => createdTime; set => SetProperty(ref createdTime, value); }
        public bool IsDeleted { get => isDeleted; set => SetProperty(ref isDeleted, value); }
        public bool IsDisabled { get => isDisabled; set => SetProperty(ref isDisabled, value); }
        public string SmartCardUID { get => smartCardUID; set => SetProperty(ref smartCardUID, value); }

        /// <summary>
        /// Gets or sets the values of the user's custom attributes.
        /// </summary>
        public IEnumerable<UserAttribute> Attributes { get; set; } = Enumerable.Empty<UserAttribute>();

        public DateTime? EnableDate
        {
            get
            {
                return enableDate;
            }
            set
            {
                SetProperty(ref enableDate, value);
            }
        }

        public DateTime? DisabledDate
        {
            get
            {
                return disabledDate;
            }
            set
            {
                SetProperty(ref disabledDate, value);
            }
        }

        public int GroupId
        {
            get => groupId;
            set => SetPropertyAndValidate(ref groupId, value);
        }

        public decimal Deposits
        {
            get => deposits;
            // The setter is internal and names the property explicitly, so only code in this
            // assembly can change the balance.
            internal set => SetProperty(ref deposits, value, nameof(Deposits));
        }

        public int Points
        {
            get => points;
            internal set => SetProperty(ref points, value, nameof(Points));
        }

        public bool? IsNegativeBalanceAllowed
        {
            get => isNegativeBalanceAllowed;
            set => SetProperty(ref isNegativeBalanceAllowed, value);
        }

        public SessionState SessionState
        {
            get => sessionState;
            // IsSessionActive is computed from sessionState, so its change is raised on every
            // assignment, even when the value is unchanged. Without it, bindings to
            // IsSessionActive would go stale.
            set
            {
                SetProperty(ref sessionState, value);
                RaisePropertyChanged(nameof(IsSessionActive));
            }
        }

        /// <summary>
        /// HasFlag is true whenever the Active bit is set, whatever other flags are combined with
        /// it.
        /// </summary>
        public bool IsSessionActive => sessionState.HasFlag(SessionState.Active);

        public double SessionSpan
        {
            get => sessionSpan;
            set => SetProperty(ref sessionSpan, value);
        }

        public double SessionActiveSpan
        {
            get => sessionActiveSpan;
            set => SetProperty(ref sessionActiveSpan, value);
        }
        public virtual int? Slot
        {
            get => slot;
            set => SetProperty(ref slot, value);
        }

        public virtual bool IsGuest => false;

        public BillingOption? BillingOptions
        {
            get => billingOptions;
            // IsCustomBillingOptions compares this value against the group value, so a change to
            // either side must notify it.
            set
            {
                SetProperty(ref billingOptions, value);
                RaisePropertyChanged(nameof(IsCustomBillingOptions));
            }
        }

        public BillingOption GroupBillingOptions
        {
            get => userGroupBillingOption;
            set
            {
                SetProperty(ref userGroupBillingOption, value);
                RaisePropertyChanged(nameof(IsCustomBillingOptions));
            }
        }

        public bool IsCustomBillingOptions
        {
            // A null BillingOptions means the user follows the group and gives false. A value
            // equal to GroupBillingOptions also gives false. Only a non-null value that differs
            // from the group value gives true.
            get => BillingOptions != null && BillingOptions != GroupBillingOptions;
        }

        public ObservableCollection<UserAssetViewModel> UserAssets
        {
            get
            {
                // The collection is created inside Dispatcher.Invoke so it belongs to the UI
                // thread, which requires a running Application. EnableCollectionSynchronization
                // ties it to USER_ASSET_LOCK, which the AccessCollection calls below rely on.
                if (userAssets == null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        userAssets = new ObservableCollection<UserAssetViewModel>();
                        BindingOperations.EnableCollectionSynchronization(userAssets, USER_ASSET_LOCK);
                    });
                }
                return userAssets;
            }
        }

        public NotifyTaskCompletion<byte[]> PictureTask
        {
            get
            {
                if (pictureTask == null)
                {
                    // The first read starts the fetch, and later reads reuse the same task. The
                    // internal setter can replace it to force a reload.
                    pictureTask = new NotifyTaskCompletion<byte[]>(OnGetUserPicture());
                }
                return pictureTask;
            }
            internal set => SetProperty(ref pictureTask, value);
        }

        public void AddAsset(UserAssetViewModel asset)
        {
            if (asset is null)
                throw new ArgumentNullException(nameof(asset));

            bool affected = false;
            // The write access runs under the registered lock. An asset already present, by
            // Contains equality, is neither added twice nor reported. The change notification is
            // raised after the lock is released.
            BindingOperations.AccessCollection(UserAssets, () =>
            {
                if (!UserAssets.Contains(asset))
                {
                    UserAssets.Add(asset);
                    affected = true;
                }
            }, true);

            if (affected)
            {
                RaisePropertyChanged(nameof(UserAssets));
            }
        }

        public void RemoveAsset(int assetId)
        {
            UserAssetViewModel asset = null;
            // A read-only lookup finds the first asset with this id. The removal then takes write
            // access separately through the other overload. An unknown id does nothing.
            BindingOperations.AccessCollection(UserAssets, () =>
            {
                asset = UserAssets.Where(x => x.AssetId == assetId).FirstOrDefault();
            }, false);

            if(asset != null)
            {
                RemoveAsset(asset);
            }
        }

        public void RemoveAsset(UserAssetViewModel asset)
        {
            if (asset is null)
                throw new ArgumentNullException(nameof(asset));

            bool affected = false;
            
            BindingOperations.AccessCollection(UserAssets, () =>
            {
                // Remove returns false when the asset is absent, so the notification fires only
                // for an actual removal.
                affected = UserAssets.Remove(asset);
            }, true);

            if (affected)
            {
                RaisePropertyChanged(nameof(UserAssets));
            }
        }

        protected async Task<byte[]> OnGetUserPicture()
        {
            // The service is resolved from the MEF container. With no current service, or one that
            // is not connected or not authenticated, the method returns null, so PictureTask
            // completes with a null picture instead of a failed call.
            var welvinexService = ImportComposer.Container.GetExportedValue<ServicesManagerService>().Current;
            if (welvinexService == null || !welvinexService.IsConnected || !welvinexService.IsAuthenticated)
            {
                return null;
            }

            return await welvinexService.UserPictureGetAsync(Id);
        }

        /// <summary>
        /// Each value goes through its property setter, so bindings are notified. Mobile is read
        /// from MobilePhone. Deposits, Points, the session values, Slot, GroupBillingOptions and
        /// Attributes are not loaded here.
        /// </summary>
        public virtual void FromSource(UserMember entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            GroupId = entity.UserGroupId;
            UserName = entity.Username;
            Email = entity.Email;
            EnableDate = entity.EnableDate;
            DisabledDate = entity.DisabledDate;
            IsNegativeBalanceAllowed = entity.IsNegativeBalanceAllowed;
            BillingOptions = entity.BillingOptions;
            FirstName = entity.FirstName;
            LastName = entity.LastName;
            Phone = entity.Phone;
            Mobile = entity.MobilePhone;
            Address = entity.Address;
            City = entity.City;
            Country = entity.Country;
            PostCode = entity.PostCode;
            Sex = entity.Sex;
            BirthDate = entity.BirthDate;
            Identification = entity.Identification;
            CreatedTime = entity.CreatedTime;
            IsDeleted = entity.IsDeleted;
            IsDisabled = entity.IsDisabled;
            SmartCardUID = entity.SmartCardUID;
            FromSourceBase(entity);
        }

        /// <summary>
        /// This is the inverse of FromSource, with Mobile written to MobilePhone. The values that
        /// FromSource does not load are also not written.
        /// </summary>
        public virtual UserMember ToSource()
        {
            var userMember = new UserMember()
            {
                Username = UserName,
                Email = Email,
                UserGroupId = GroupId,
                EnableDate = EnableDate,
                DisabledDate = DisabledDate,
                IsNegativeBalanceAllowed = IsNegativeBalanceAllowed,
                BillingOptions = BillingOptions,
                FirstName = FirstName,
                LastName = LastName,
                Phone = Phone,
                MobilePhone = Mobile,
                Address = Address,
                City = City,
                Country = Country,
                PostCode = PostCode,
                Sex = Sex,
                BirthDate = BirthDate,
                Identification = Identification,
                CreatedTime = CreatedTime,
                IsDeleted = IsDeleted,
                IsDisabled = IsDisabled,
                SmartCardUID = SmartCardUID,
            };
            ToSourceBase(userMember);
            return userMember;
        }
    }

    /// <summary>
    /// A dialog listing located users that shows only ids in AllowedUsers, sorted by Slot, in
    /// single or extended selection. NonShared gives every import its own instance.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserMultiSelectViewModel : DialogSelectOfTypeViewModelBase<UserMemberViewModel, BaseDialog>, IPartImportsSatisfiedNotification
    {
        private bool selectMultiple = false;

        private System.Collections.Generic.HashSet<int> allowedUsers = new System.Collections.Generic.HashSet<int>();

        [ImportingConstructor]
        public UserMultiSelectViewModel(BaseDialog dialog) : base(dialog)
        {
        }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator
        {
            get;
            set;
        }

        [Import]
        private Views.UserMultiSelectView MainView { get; set; }

        /// <summary>
        /// OnFilter shows only users whose Id is in this set, so an empty set hides everyone.
        /// </summary>
        [IgnorePropertyModification]
        public System.Collections.Generic.HashSet<int> AllowedUsers
        {
            get => allowedUsers;
            set
            {
                SetProperty(ref allowedUsers, value);
            }
        }

        [IgnorePropertyModification]
        public bool SelectMultiple
        {
            get => selectMultiple;
            set
            {
                SetProperty(ref selectMultiple, value);
                // SelectionMode is derived from selectMultiple, so it is raised by name whenever
                // the flag is set.
                RaisePropertyChanged("SelectionMode");
            }
        }

        /// <summary>
        /// Extended lets the grid select several rows, while Single allows one.
        /// </summary>
        public DataGridSelectionMode SelectionMode => selectMultiple ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;

        protected override bool OnCanAcceptCommand(object parameter)
        {
            // Accept stays disabled until at least one row is selected.
            return SelectedItems.Count > 0;
        }

        protected override void OnAcceptCommand(object parameter)
        {
            base.OnAcceptCommand(parameter);
        }

        protected override bool OnFilter(object obj)
        {
            IUserMemberViewModel user = obj as IUserMemberViewModel;
            return AllowedUsers.Contains(user.Id);
        }

        /// <summary>
        /// MEF calls this after the imports are set, so MainView and UserLocator are available
        /// here. The dialog is sized to 300 wide and at most 450 high, then bound to the locator's
        /// list and sorted by Slot ascending.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.ViewCore.MaxWidth = 300;
            this.ViewCore.Width = 300;
            this.ViewCore.MaxHeight = 450;
            this.ViewCore.Content = MainView;
            this.SetItemSource(UserLocator.ListSource);
            this.ItemsView.SortDescriptions.Add(new SortDescription("Slot", ListSortDirection.Ascending));
        }
    }

}
