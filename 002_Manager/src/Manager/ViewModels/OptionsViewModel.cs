using System.ComponentModel.Composition;
using SharedLib.ViewModels;
using UserSearchFields = Manager.UserSearchFields;

namespace Manager.ViewModels
{
    /// <summary>
    /// Provides options for manager.
    /// </summary>
    [Export]
    public class OptionsViewModel : ViewAwareViewModel<Views.OptionsView>
    {
        private UserSearchFieldsViewModel _userSearchFields;
        private bool _preferUserSearch;
        private bool _isUserInfoRequestedByDefault;
        /// <summary>
        /// Create new instance of <see cref="OptionsViewModel"/>.
        /// </summary>
        /// <param name="view"></param>
        [ImportingConstructor]
        public OptionsViewModel(Views.OptionsView view) : base(view)
        {
        }

        /// <summary>
        /// Imports <see cref="NotificationsViewModel"/>.
        /// </summary>
        [Import]
        public NotificationsViewModel Notifications { get; set; }

        /// <summary>
        /// Imports <see cref="FinancialSettingsViewModel"/>.
        /// </summary>
        [Import]
        public FinancialSettingsViewModel Financial { get; set; }

        /// <summary>
        /// Imports <see cref="LocalizationViewModel"/>.
        /// </summary>
        [Import]
        public LocalizationViewModel Localization { get; set; }

        /// <summary>
        /// View model of search fields options.
        /// </summary>
        public UserSearchFieldsViewModel UserSearchFieldsViewModel
        {
            get => _userSearchFields;
            // These setters raise change notification even when the value is unchanged, unlike
            // SetProperty.
            set { _userSearchFields = value; RaisePropertyChanged(nameof(UserSearchFieldsViewModel)); }
        }

        /// <summary>
        /// Preferred user search panel.
        /// </summary>
        public bool PreferUserSearch
        {
            get => _preferUserSearch;
            set { _preferUserSearch = value; RaisePropertyChanged(nameof(PreferUserSearch)); }
        }

        private int _newUserAction;
        /// <summary>
        /// Defines what manager's application willl do when unknown user presents.
        /// </summary>
        public int NewUserAction
        {
            get => _newUserAction;
            // NewUserAction is a plain int with no range check here.
            set { _newUserAction = value; RaisePropertyChanged(nameof(NewUserAction)); }
        }

        /// <summary>
        /// Request managed user info by default.
        /// </summary>
        public bool IsUserInfoRequestedByDefault
        {
            get => _isUserInfoRequestedByDefault;
            set { _isUserInfoRequestedByDefault = value; RaisePropertyChanged(nameof(IsUserInfoRequestedByDefault)); }
        }
    }

    /// <summary>
    /// Provides binding for user search fields options.
    /// </summary>
    public class UserSearchFieldsViewModel : SharedLib.PropertyChangedNotificator
    {
        /// <summary>
        /// Create new in stance of <see cref="UserSearchFieldsViewModel"/>.
        /// </summary>
        /// <param name="extendedUserSearchFields">User search fields.</param>
        public UserSearchFieldsViewModel(UserSearchFields extendedUserSearchFields)
        {
            // Each flag is tested on its own, so a combined value turns on several options. An
            // absent flag leaves its property false.
            if (extendedUserSearchFields.HasFlag(UserSearchFields.Phone))
            {
                Phone = true;
            }
            if (extendedUserSearchFields.HasFlag(UserSearchFields.MobilePhone))
            {
                MobilePhone = true;
            }
            if (extendedUserSearchFields.HasFlag(UserSearchFields.FirstName))
            {
                FirstName = true;
            }
            if (extendedUserSearchFields.HasFlag(UserSearchFields.LastName))
            {
                LastName = true;
            }
            if (extendedUserSearchFields.HasFlag(UserSearchFields.Email))
            {
                Email = true;
            }
        }

        private bool _phone;
        /// <summary>
        /// Gets or sets are phone numbers allowed for search.
        /// </summary>
        public bool Phone
        {
            get => _phone;
            set { _phone = value; RaisePropertyChanged(nameof(Phone)); }
        }

        private bool _mobilePhone;
        /// <summary>
        /// Gets or sets are mobile numbers allowed for search.
        /// </summary>
        public bool MobilePhone
        {
            get => _mobilePhone;
            set { _mobilePhone = value; RaisePropertyChanged(nameof(MobilePhone)); }
        }

        private bool _firstName;
        /// <summary>
        /// Gets or sets are first names allowed for search.
        /// </summary>
        public bool FirstName
        {
            get => _firstName;
            set { _firstName = value; RaisePropertyChanged(nameof(FirstName)); }
        }

        private bool _lastName;
        /// <summary>
        /// Gets or sets are last names allowed for search.
        /// </summary>
        public bool LastName
        {
            get => _lastName;
            set { _lastName = value; RaisePropertyChanged(nameof(LastName)); }
        }

        private bool _email;
        /// <summary>
        /// Gets or sets are email addresses allowed for search.
        /// </summary>
        public bool Email
        {
            get => _email;
            set { _email = value; RaisePropertyChanged(nameof(Email)); }
        }

        /// <summary>
        /// Gets <see cref="Manager.UserSearchFields"/> based on current settings.
        /// </summary>
        public UserSearchFields ExtendedUserSearchFields
        {
            get
            {
                // This is the reverse of the constructor. Only these five flags survive a round
                // trip; any other bits in the value given to the constructor are dropped.
                var fields = UserSearchFields.None;
                if (Phone)
                {
                    fields |= UserSearchFields.Phone;
                }
                if (MobilePhone)
                {
                    fields |= UserSearchFields.MobilePhone;
                }
                if (FirstName)
                {
                    fields |= UserSearchFields.FirstName;
                }
                if (LastName)
                {
                    fields |= UserSearchFields.LastName;
                }
                if (Email)
                {
                    fields |= UserSearchFields.Email;
                }
                return fields;
            }
        }
    }
}
