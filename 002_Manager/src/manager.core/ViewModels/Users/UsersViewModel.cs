/*
 * Drives the filterable user list. Filter properties for the text search, user group, deleted,
 * guest, banned and logged-in switches feed OnFilter, which decides whether each user is visible.
 * When a filter property changes, OnPropertyChanged rebuilds the name-matching wildcard if needed
 * and defers a refresh of the view. The three count properties re-run their filters over Items on
 * every read. A single one-shot timer raises their change notifications one second after the last
 * refresh, command reset or items collection change, and the collection view is sorted by user
 * name once it is created.
 */
namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Data;
    using System.Windows.Threading;
    using Welvinex.DAL.Entities;
    using SharedLib;
    using SharedLib.ViewModels;
    using SkinInterfaces;

    /// <summary>
    /// Exposes a view model for the Users list.
    /// </summary>
    [Export(typeof(UsersViewModel))]
    public class UsersViewModel : ItemsListViewModelBase<UserMemberViewModel, NullView>
    {
        #region Fields
        /// <summary>
        /// Wildcard built from UserFilter; it starts as "*" so it matches any name until search
        /// text is entered.
        /// </summary>
        private Wildcard userNameFilter = new Wildcard("*");
        private string userFilter;
        private int? filterUserGroup;
        private bool showDeleted;
        private bool showGuestsOnly;
        private bool showBannedOnly;
        private bool showOnlyLoggedIn;

        private ObservableCollection<UserGroupViewModel> userGroups;
        private IEnumerable<IMenuItemViewModel> binders;

        private IExecutionChangedAwareCommand advancedSearchCommand;
        private IExecutionChangedAwareCommand addUserCommand;
        #endregion

        #region Constructors
        [ImportingConstructor]
        public UsersViewModel()
        {
            this.AutoCreateItemSource = false;
            this.UseDefaultCollectionView = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the advanced search command.
        /// </summary>
        public IExecutionChangedAwareCommand AdvancedSearchCommand
        {
            get { return this.advancedSearchCommand; }
            set { this.SetProperty(ref this.advancedSearchCommand, value); }
        }

        /// <summary>
        /// Gets or sets the add user command.
        /// </summary>
        public IExecutionChangedAwareCommand AddUserCommand
        {
            get { return this.addUserCommand; }
            set { this.SetProperty(ref this.addUserCommand, value); }
        }

        /// <summary>
        /// Gets or sets the user groups.
        /// </summary>
        public ObservableCollection<UserGroupViewModel> UserGroups
        {
            get { return this.userGroups; }
            set { this.SetProperty(ref this.userGroups, value); }
        }

        /// <summary>
        /// Gets or sets the collection of binder menu items.
        /// </summary>
        public IEnumerable<IMenuItemViewModel> Binders
        {
            get
            {
                // Created lazily, so reading Binders returns an empty collection rather than null,
                // even after null was assigned through the setter.
                if (this.binders == null)
                {
                    this.binders = new ObservableCollection<IMenuItemViewModel>();
                }

                return this.binders;
            }

            set
            {
                this.SetProperty(ref this.binders, value);
            }
        }

        /// <summary>
        /// Gets or sets the user filter.
        /// </summary>
        public string UserFilter
        {
            get { return this.userFilter; }
            set { this.SetProperty(ref this.userFilter, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whether to show deleted users or not
        /// </summary>
        public bool ShowDeleted
        {
            get { return this.showDeleted; }
            set { this.SetProperty(ref this.showDeleted, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to only show guest users.
        /// </summary>
        public bool ShowGuestsOnly
        {
            get { return this.showGuestsOnly; }
            set { this.SetProperty(ref this.showGuestsOnly, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to only show banned users.
        /// </summary>
        public bool ShowBannedOnly
        {
            get { return this.showBannedOnly; }
            set { this.SetProperty(ref this.showBannedOnly, value); }
        }

        public bool ShowOnlyLoggedIn
        {
            get
            {
                return this.showOnlyLoggedIn;
            }

            set
            {
                this.SetProperty(ref this.showOnlyLoggedIn, value);
            }
        }

        /// <summary>
        /// Gets or sets the user group filter
        /// </summary>
        public int? FilterUserGroup
        {
            get { return this.filterUserGroup; }
            set { this.SetProperty(ref this.filterUserGroup, value); }
        }

        /// <summary>
        /// Gets or sets the limiter to the string value of <see cref="UserFilter"/>
        /// </summary>
        public UserSearchFields ExtendedUserSearchFields { get; set; }

        /// <summary>
        /// Gets the count of a filtered collection of users.
        /// </summary>
        public int UsersCount
        {
            get
            {
                // Runs the full OnFilter over every item on each read, so the cost grows with the
                // list; a null Items gives 0.
                var source = this.Items;
                if (source == null)
                {
                    return 0;
                }

                return source.Where(item => this.OnFilter(item)).Count();
            }
        }

        /// <summary>
        /// Gets the count of a filtered collection of deleted users.
        /// </summary>
        public int DeletedUsersCount
        {
            get
            {
                // Uses OnDeletedFilter, which calls the base filter rather than this class's
                // OnFilter. The text, group and switch filters therefore do not narrow this count;
                // only the base test and IsDeleted apply.
                var source = this.Items;
                if (source == null)
                {
                    return 0;
                }

                return source.Where(item => this.OnDeletedFilter(item)).Count();
            }
        }

        /// <summary>
        /// Gets the count of a filtered collection of users that are disabled.
        /// </summary>
        public int DisabledUsersCount
        {
            get
            {
                // Same pattern as the deleted count, testing IsDisabled instead.
                var source = this.Items;
                if (source == null)
                {
                    return 0;
                }

                return source.Where(item => this.OnDisabledFilter(item)).Count();
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified property is a filter property.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property.
        /// </param>
        /// <returns>
        /// A value indicating whether property is a filter property.
        /// </returns>
        public bool IsFilterProperty(string propertyName)
        {
            // Null or blank names are never filter properties. Only the listed names make
            // OnPropertyChanged rebuild the filter state and refresh; ExtendedUserSearchFields is
            // not among them, so changing it alone triggers no refresh.
            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                switch (propertyName)
                {
                    case "ShowDeleted":
                    case "UserFilter":
                    case "FilterUserGroup":
                    case "ShowGuestsOnly":
                    case "ShowBannedOnly":
                    case "ShowOnlyLoggedIn":
                        return true;
                }
            }

            return false;
        }

        public bool PassesFilter(UserMemberViewModel userViewModel)
        {
            // Gives outside callers the same test the view uses, with all current filter settings
            // applied.
            return this.OnFilter(userViewModel);
        }

        /// <summary>
        /// Shared timer that debounces the count notifications; it is created on first use.
        /// </summary>
        Timer USER_COUNT_REFRESH_TIMER;
        private void ChangeRefreshTimer()
        {
            // A period of 0 makes the callback fire once. Change then restarts the one-second
            // countdown on every call, so a burst of changes within a second yields a single
            // callback one second after the last change.
            USER_COUNT_REFRESH_TIMER = USER_COUNT_REFRESH_TIMER ?? new Timer(OnUserRefreshCallback, null, 1000, 0);
            USER_COUNT_REFRESH_TIMER.Change(1000, 0);
        }

        protected override void OnItemsCollectionChanged(IList<UserMemberViewModel> oldSource, IList<UserMemberViewModel> newSource)
        {
            base.OnItemsCollectionChanged(oldSource, newSource);

            // Unsubscribes from the old collection before subscribing to the new one, so a
            // replaced source no longer restarts the timer. Sources that do not raise collection
            // changes are skipped.
            if (oldSource != null)
            {
                var sender = oldSource as INotifyCollectionChanged;
                if (sender != null)
                {
                    sender.CollectionChanged -= this.OnItemCollectionChanged;
                }
            }

            if (newSource != null)
            {
                var sender = newSource as INotifyCollectionChanged;
                if (sender != null)
                {
                    sender.CollectionChanged += this.OnItemCollectionChanged;
                }
            }
        }

        protected override void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
            base.OnItemsCollectionViewChanged(previousView, newView);

            // Only a ListCollectionView gets the sort. It is posted to the view's dispatcher to
            // run later, and DeferRefresh lets clearing and adding the sort description cause a
            // single refresh.
            if (newView is ListCollectionView view)
            {
                view.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    using (newView.DeferRefresh())
                    {
                        newView.SortDescriptions.Clear();
                        newView.SortDescriptions.Add(new SortDescription("UserName", ListSortDirection.Ascending));
                    }
                }));
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // Only filter properties go further. For UserFilter the wildcard is rebuilt: "ann"
            // becomes "*ann*", matched case-insensitively, and a blank filter goes back to "*".
            if (this.IsFilterProperty(args.PropertyName))
            {
                if (args.PropertyName == nameof(UserFilter))
                {
                    this.userNameFilter = new Wildcard(string.IsNullOrWhiteSpace(this.UserFilter) ? "*" : $"*{this.UserFilter}*", RegexOptions.IgnoreCase);
                }

                // A refresh is requested for every filter property change, not only for text
                // changes.
                this.DeferrRefresh();
            }
        }

        /// <summary>
        /// Extends the boolean filter to return true only if the <see cref="UserMemberViewModel"/> is deleted.
        /// </summary>
        protected virtual bool OnDeletedFilter(object obj)
        {
            // Non-virtual call to the base filter, then the type test; an object that is not a
            // UserMemberViewModel returns false.
            return base.OnFilter(obj) && obj is UserMemberViewModel user && user.IsDeleted;
        }

        /// <summary>
        /// Extends the boolean filter to return true only if the <see cref="UserMemberViewModel"/> is disabled.
        /// </summary>
        protected virtual bool OnDisabledFilter(object obj)
        {
            return base.OnFilter(obj) && obj is UserMemberViewModel user && user.IsDisabled;
        }

        /// <summary>
        /// Extends the boolean filter to return true only if the <see cref="UserMemberViewModel"/> 
        /// passes the <see cref="UserFilter"/> condition.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            //Get the user view model.
            var item = obj as UserMemberViewModel;

            // Filter if viewmodel doesn't match the user filter group
            if (this.FilterUserGroup.HasValue && !(item.GroupId == this.FilterUserGroup))
            {
                return false;
            }

            // The checks run in this order, and any one that fails hides the user.
            bool showDeleted = this.ShowDeleted, showGuests = this.ShowGuestsOnly, showBanned = this.ShowBannedOnly;
            if (ShowOnlyLoggedIn && !item.IsUserLoggedIn) { return false; }
            // A user's deleted state must equal ShowDeleted: with it off, deleted users are
            // hidden; with it on, only deleted users remain.
            if (showDeleted != item.IsDeleted) { return false; }
            // The guest and banned switches only narrow the list, and banned is judged by
            // IsDisabled.
            if (showGuestsOnly && !item.IsGuest) { return false; }
            if (ShowBannedOnly && !item.IsDisabled) { return false; }

            // Guest view models are hidden once joined or when not reserved, so only reserved
            // guests who have not joined get past this point, whatever the guest switch says.
            if (item.IsGuest && item is UserGuestViewModel guest)
                if (guest.IsJoined || !guest.IsReserved) { return false; }

            string USER_FILTER = this.UserFilter;
            // With no text filter, every user that passed the checks above is shown.
            if (string.IsNullOrWhiteSpace(USER_FILTER))
            {
                return true;
            }

            // Any attribute value that contains the filter text, ignoring case, is a match.
            if (item.Attributes.Any(attribute => attribute.Value.IndexOf(USER_FILTER, StringComparison.InvariantCultureIgnoreCase) != -1))
            {
                return true;
            }
            // The username is matched through the wildcard, so it matches when the typed text
            // appears anywhere in it, ignoring case.
            if (item.UserName != null && userNameFilter.IsMatch(item.UserName))
            {
                return true;
            }
            // Two-word name search needs both the FirstName and LastName flags and both names
            // present. Splitting with an empty separator array breaks on whitespace. With exactly
            // two words, order does not matter: "smi jo" matches John Smith because the first name
            // starts with "jo" and the last name with "smi". Any other word count skips this
            // block.
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.FirstName) && ExtendedUserSearchFields.HasFlag(UserSearchFields.LastName) && !string.IsNullOrWhiteSpace(item.FirstName) && !string.IsNullOrWhiteSpace(item.LastName))
            {
                string[] strings = USER_FILTER.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
                if (strings.Count() == 2)
                {
                    string first = strings[0];
                    string second = strings[1];
                    if (item.FirstName.StartsWith(first, StringComparison.InvariantCultureIgnoreCase) ||
                        item.FirstName.StartsWith(second, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (item.LastName.StartsWith(first, StringComparison.InvariantCultureIgnoreCase) ||
                            item.LastName.StartsWith(second, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            // Each remaining field is checked only when its flag is set, using the same substring
            // wildcard as the username.
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.FirstName) && item.FirstName != null && userNameFilter.IsMatch(item.FirstName))
            {
                return true;
            }
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.LastName) && item.LastName != null && userNameFilter.IsMatch(item.LastName))
            {
                return true;
            }
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.Phone) && item.Phone != null && userNameFilter.IsMatch(item.Phone))
            {
                return true;
            }
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.Mobile) && item.Mobile != null && userNameFilter.IsMatch(item.Mobile))
            {
                return true;
            }
            if (ExtendedUserSearchFields.HasFlag(UserSearchFields.Email) && item.Email != null && userNameFilter.IsMatch(item.Email))
            {
                return true;
            }

            // Nothing matched the text filter, so the user is hidden.
            return false;
        }

        protected override void OnReset()
        {
            // Clears every filter property after the base reset. Setting UserFilter to null, when
            // it changes, goes through OnPropertyChanged and rebuilds the wildcard as "*".
            base.OnReset();

            this.UserFilter = null;
            this.FilterUserGroup = null;
            this.ShowDeleted = false;
            this.ShowGuestsOnly = false;
            this.ShowBannedOnly = false;
            this.ShowOnlyLoggedIn = false;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            // A refresh restarts the count timer, so the counts are announced again one second
            // later.
            this.ChangeRefreshTimer();
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            // Binders is never null here because its getter creates it on demand.
            this.Binders.BinderRaiseExecChanged();
            this.ChangeRefreshTimer();
        }

        #endregion
        private void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in the items collection restarts the same one-second timer.
            this.ChangeRefreshTimer();
        }

        private void OnUserRefreshCallback(object state)
        {
            // Runs on the timer's thread-pool thread. It only raises change notifications; the
            // counts themselves are computed when bindings read them.
            RaisePropertyChanged(nameof(this.UsersCount));
            RaisePropertyChanged(nameof(this.DeletedUsersCount));
            RaisePropertyChanged(nameof(this.DisabledUsersCount));
        }
    }
}
