/*
 * Keeps the manager's in-memory list of user accounts and user groups in step with the server, and
 * drives the users screen's menu commands. OnEnumerate loads groups, users, balances, open
 * sessions, usage sessions and assets into lookups and observable collections. Server event
 * overrides then patch single users or groups. UsersLookup/Users and UserGroupLookup/UserGroups
 * are shared with WPF bindings through two lock objects, so changes go through the matching lock
 * and BindingOperations.AccessCollection. A one-second timer advances active session spans between
 * server updates, and the menu handlers act on the current grid selection through CurrentService
 * and UserHelper.
 */
using IntegrationLib;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using NetLib;
using POSDeviceService;
using ServerService;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.Dispatcher.Exceptions;
using SharedLib.ViewModels;
using Manager;
using SkinInterfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IdentityModel.Services;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static Welvinex.DAL.Entities.UserGroup;

namespace Manager.Modules
{
    /// <summary>
    /// Exported under each listed contract, so other modules can import it as a user or group
    /// locator, or as the source of the current user selection.
    /// </summary>
    [PluginMetadata("MODULE_USERS", "1", Description = "MODULE_USERS_DESCRIPTION", IconResource = "users")]
    [ExportMetadata("DisplayOrder", 2)]
    [Export(typeof(IManagerPlugableModule))]
    [Export(typeof(IUserViewModelLocator))]
    [Export(typeof(IViewModelLocator<IUserMemberViewModel>))]
    [Export(typeof(IViewModelLocatorList<UserMemberViewModel>))]
    [Export(typeof(IUserModuleSelectionProvider))]
    [Export(typeof(IViewModelLocator<UserGroupViewModel>))]
    [Export(typeof(IUserMemberViewModelLocator))]
    public class UsersModule : PlugableInitEnumerator, IManagerPlugableModule, IUserViewModelLocator,
        IViewModelLocator<IUserMemberViewModel>, IViewModelLocatorList<UserMemberViewModel>, IViewModelLocator<UserMemberViewModel>,
        IViewModelLocator<UserGroupViewModel>, IUserModuleSelectionProvider, ISingleGetSelectionProvider<IUserMemberViewModel>,
        ISelectedChangedEvent<IUserMemberViewModel>, IRFIDReceiver, IUserMemberViewModelLocator
    {
        #region sub types

        /// <summary>
        /// Command parameter for one host-group entry in the waiting-line submenu.
        /// ProcessSelectedUserBinders fills it when it builds the submenu, and OnWaitingLineCommand
        /// reads it. A non-null EntryId means the user already has a place in that group's line, so
        /// the command removes the user instead of adding them.
        /// </summary>
        private class WaitingLineParameters
        {
            /// <summary>
            /// The menu item that owns this parameter. It is assigned after the item is
            /// constructed, because the item has to exist before its parameter can point back to
            /// it.
            /// </summary>
            public MenuItemViewModel Binder { get; set; }

            public int UserId { get; set; }

            public int? EntryId { get; set; }

            public int HostGroupId { get; set; }
        }

        #endregion

        #region dependencies

        [Import]
        private UsersViewModel ViewModel { get; set; }

        [ImportMany(typeof(IHostViewModelExposer))]
        private IEnumerable<IHostViewModelExposer> HostExposers { get; set; }

        [Import]
        private IHostViewModelLocator HostViewModelLocator { get; set; }

        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        [Import]
        private IViewModelLocatorList<AssetTypeViewModel> AssetTypeLocator { get; set; }

        [Import]
        private WaitingLineModule WaitingLineModule { get; set; }

        [Import]
        private IViewModelLocatorList<HostGroupDisplayViewModel> HostGroupLocator { get; set; }

        [Import]
        private POSDeviceManagerService DeviceService { get; set; }

        #endregion

        #region fields

        /// <summary>
        /// Id-keyed index of the same view models held in Users. Add, Remove and OnEnumerationClear
        /// change both under USER_COLLECTION_LOCK, so lookups and grid rows stay matched.
        /// </summary>
        private Dictionary<int, UserMemberViewModel> usersLookup = null;
        /// <summary>
        /// Measures the time since the last session tick or full load. OnUpdateSessionsCallBack
        /// adds its elapsed seconds to active sessions and then restarts it.
        /// </summary>
        private readonly Stopwatch SESSION_STOPWATCH = new Stopwatch();
        private Dictionary<int, UserGroup> userGroupLookup = null;
        /// <summary>
        /// Guards group data. Initialize also registers this object with WPF collection
        /// synchronization for UserGroups, so binding reads and these writes exclude each other.
        /// </summary>
        private readonly object USER_GROUP_COLLECTION_LOCK = new object();
        /// <summary>
        /// Guards user data. Initialize registers it for Users in the same way, so the grid and
        /// background writers share this one lock.
        /// </summary>
        private readonly object USER_COLLECTION_LOCK = new object();
        private ObservableCollection<UserMemberViewModel> users = null;
        private ObservableCollection<UserGroupViewModel> userGroups = null;
        /// <summary>
        /// Calls OnUpdateSessionsCallBack on a thread-pool thread every second between Start and
        /// Stop.
        /// </summary>
        private Timer SESSION_UPDATE_TIMER;
        /// <summary>
        /// A single permit, so at most one disconnect sound plays at a time. Requests that arrive
        /// while it is held are dropped, not queued.
        /// </summary>
        private SemaphoreSlim playLock = new SemaphoreSlim(1, 1);

        private bool advancedLoginModuleIsVisible;
        /// <summary>
        /// HandleRFIDScannerServiceScan reads these flags. userEditViewModelIsVisible covers the
        /// add-user dialog, and userPopupIsVisible covers the sale and deposit popups.
        /// </summary>
        private bool userEditViewModelIsVisible;
        private bool userPopupIsVisible;

        #endregion

        #region properties

        /// <summary>
        /// Creates the lookup lazily with a double check. The unlocked null test skips the lock on
        /// later reads, and the second test inside the lock stops two threads from each creating a
        /// dictionary.
        /// </summary>
        private Dictionary<int, UserMemberViewModel> UsersLookup
        {
            get
            {
                if (usersLookup == null)
                {
                    lock (USER_COLLECTION_LOCK)
                    {
                        if (usersLookup == null)
                        {
                            usersLookup = new Dictionary<int, UserMemberViewModel>();
                        }
                    }
                }
                return usersLookup;
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as UsersLookup. The setter lets OnEnumerate swap in a freshly
        /// built dictionary while it holds USER_GROUP_COLLECTION_LOCK.
        /// </summary>
        private Dictionary<int, UserGroup> UserGroupLookup
        {
            get
            {
                if (userGroupLookup == null)
                {
                    lock (USER_GROUP_COLLECTION_LOCK)
                    {
                        if (userGroupLookup == null)
                        {
                            userGroupLookup = new Dictionary<int, UserGroup>();
                        }
                    }
                }

                return userGroupLookup;
            }
            set
            {
                userGroupLookup = value;
            }
        }

        /// <summary>
        /// The grid's item source. This lazy getter makes sure it exists before Initialize
        /// registers it for collection synchronization and before OnEnumerationCompleted binds it.
        /// </summary>
        private ObservableCollection<UserMemberViewModel> Users
        {
            get
            {
                if (users == null)
                {
                    lock (USER_COLLECTION_LOCK)
                    {
                        if (users == null)
                        {
                            users = new ObservableCollection<UserMemberViewModel>();
                        }
                    }
                }
                return users;
            }
        }

        /// <summary>
        /// Group view models that are handed to UsersViewModel in Initialize. They are created
        /// lazily under the group lock, like the lookups.
        /// </summary>
        private ObservableCollection<UserGroupViewModel> UserGroups
        {
            get
            {
                if (userGroups == null)
                {
                    lock (USER_GROUP_COLLECTION_LOCK)
                    {
                        if (userGroups == null)
                        {
                            userGroups = new ObservableCollection<UserGroupViewModel>();
                        }
                    }
                }
                return userGroups;
            }
        }

        #endregion

        #region ctors

        [ImportingConstructor]
        public UsersModule()
            : base()
        {
        }

        #endregion

        #region overrides

        /// <summary>
        /// MEF injects the side view by its exported type. The setter only forwards to the base
        /// class storage.
        /// </summary>
        [Import(typeof(UsersSideView))]
        public override FrameworkElement SideView
        {
            get
            {
                return base.SideView;
            }
            protected set
            {
                base.SideView = value;
            }
        }

        /// <summary>
        /// The main view is injected through IUserModuleMainView. Initialize looks up the user grid
        /// inside it by name.
        /// </summary>
        [Import(typeof(IUserModuleMainView))]
        public override FrameworkElement MainView
        {
            get
            {
                return base.MainView;
            }
            protected set
            {
                base.MainView = value;
            }
        }

        /// <summary>
        /// Disposes any earlier timer so repeated starts do not leave two timers ticking. It then
        /// starts a new one with zero delay and a 1000 ms period. Restarting the stopwatch makes
        /// the first tick add only the time since Start.
        /// </summary>
        public override void Start()
        {
            SESSION_UPDATE_TIMER?.Dispose();
            SESSION_UPDATE_TIMER = new Timer(this.OnUpdateSessionsCallBack, null, 0, 1000);
            SESSION_STOPWATCH.Restart();
        }

        /// <summary>
        /// Stops the stopwatch, then disposes the timer. Disposing a Timer does not wait for a
        /// callback that is already running, so one last pass may still finish.
        /// </summary>
        public override void Stop()
        {
            SESSION_STOPWATCH?.Stop();
            SESSION_UPDATE_TIMER?.Dispose();
        }

        /// <summary>
        /// Registers the module's menu area and items, wires grid input bindings to the same
        /// commands, and hands collections and commands to UsersViewModel. Each CreateMenu call
        /// pairs a can-execute test with its handler. The Shortcut strings are set on the menu
        /// items, while the grid receives its own KeyBinding and MouseBinding entries further down.
        /// </summary>
        public override void Initialize()
        {
            this.MenuService.CreateMenuArea(KnownMenuArea.UsersModule);

            //login
            IManagerMenuItemViewModel loginUserMenuItem = this.MenuService.CreateMenu(
                KnownMenuArea.UsersModule, "LOGIN-USER", Loc("LOGIN"), false, "appbar_people_arrow_right", OnCanLogin, OnLogin);
            loginUserMenuItem.IsVectorIcon = true;
            loginUserMenuItem.Shortcut = "CTRL+L";

            IManagerMenuItemViewModel logoutUserMenuItem = this.MenuService.CreateMenu(
                KnownMenuArea.UsersModule, "LOGOUT-USER", Loc("LOGOUT"), false, "appbar_people_arrow_left", OnCanLogout, OnLogout);
            logoutUserMenuItem.IsVectorIcon = true;
            logoutUserMenuItem.Shortcut = "CTRL+ALT+L";

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "LOGIN-SEPERATOR-USER", "LOGIN-SEPERATOR").IsSeperator = true;

            //deposits
            IManagerMenuItemViewModel sellMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "SELL", Loc("SELL"), false, "appbar_shopping", OnCanSaleCommand, OnSaleCommand);
            sellMenuItem.IsVectorIcon = true;
            sellMenuItem.Shortcut = "CTRL+S";

            IManagerMenuItemViewModel closeBalanceMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "CLOSE_BALANCE", Loc("CLOSE_BALANCE"), false, "appbar_math_plus_minus", OnCanCloseBalance, OnCloseBalance);
            closeBalanceMenuItem.Shortcut = "CTRL+B";
            closeBalanceMenuItem.IsVectorIcon = true;

            IManagerMenuItemViewModel depositMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "DEPOSIT", Loc("COMMAND_DEPOSIT"), false, "appbar_money", OnCanDepositCommand, OnDepositCommand);
            depositMenuItem.IsVectorIcon = true;
            depositMenuItem.Shortcut = "CTRL+D";
            IManagerMenuItemViewModel withdrawMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "WITHDRAW", Loc("COMMAND_WITHDRAW"), false, null, OnCanWithdrawCommand, OnWithdrawCommand);
            withdrawMenuItem.IsVectorIcon = true;
            withdrawMenuItem.Shortcut = "CTRL+ALT+D";

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "BILLING-OPTIONS", Loc("COMMAND_BILLING_OPTIONS"), false, "appbar_source_fork", OnCanSetBillingOptions, OnSetBillingOptions);
            withdrawMenuItem.IsVectorIcon = true;

            // The allow-credit item is created checkable. ProcessSelectedUserBinders sets its
            // check state from the selected user.
            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-ALLOW-CREDIT", Loc("ALLOW_TIME_CREDIT"), true, null, OnCanSetNegativeBalance, OnSetNegativeBalance);

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "FIN-SEPERATOR-USER", "FIN-SEPERATOR").IsSeperator = true;

            //change
            IManagerMenuItemViewModel addUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-ADD", Loc("ADD"), false, "appbar_add", OnCanAdd, OnAdd);
            addUserMenuItem.IsVectorIcon = true;
            addUserMenuItem.Shortcut = "CTRL+N";

            IManagerMenuItemViewModel editUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-EDIT", Loc("EDIT"), false, "appbar_edit", OnCanEdit, OnEdit);
            editUserMenuItem.IsVectorIcon = true;
            editUserMenuItem.Shortcut = "ENTER";

            IManagerMenuItemViewModel deleteUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-DELETE", Loc("DELETE"), false, "appbar_minus", OnCanDelete, OnDelete);
            deleteUserMenuItem.IsVectorIcon = true;
            deleteUserMenuItem.Shortcut = "DEL";

            IManagerMenuItemViewModel undeleteUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-UNDELETE", Loc("UNDELETE"), false, "appbar_user", OnCanUndelete, OnUndelete);
            undeleteUserMenuItem.IsVectorIcon = true;
            undeleteUserMenuItem.CantExecuteHide = true;
            undeleteUserMenuItem.Shortcut = "CTRL+DEL";


            IManagerMenuItemViewModel removeUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-REMOVE", Loc("REMOVE"), false, "appbar_user_delete", OnCanRemove, OnRemove);
            removeUserMenuItem.IsVectorIcon = true;
            removeUserMenuItem.CantExecuteHide = true;
            removeUserMenuItem.Shortcut = "DEL+ALT+CTRL";

            // The waiting-line item has no execute handler of its own. ProcessSelectedUserBinders
            // rebuilds its children for each selected user.
            IManagerMenuItemViewModel waitingLineSubMenu = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-WAITING-LINE",
                Loc("MENU_HEADER_WAITING_LINES"), false, "appbar_user", OnCanWaitingLineSubMenuCommand, null);
            waitingLineSubMenu.IsVectorIcon = true;
            waitingLineSubMenu.CantExecuteHide = true;

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-ASSET-SEPERATOR", "ASSET-SEPERATOR").IsSeperator = true;

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-CHECKOUT", Loc("CHECK_OUT"), false, "appbar_inbox_out", OnCanCheckOutCommand, OnCheckOutCommand);
            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-CHECKIN", Loc("CHECK_IN"), false, "appbar_inbox_in", OnCanCheckInCommand, OnCheckInCommand);

            this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-EDIT-SEPERATOR", "EDIT-SEPERATOR").IsSeperator = true;

            IManagerMenuItemViewModel disableUserMenuItem = this.MenuService.CreateMenu(KnownMenuArea.UsersModule, "USER-DISABLE", Loc("ACTION_USER_DISABLE"), false, "lock-vector", OnCanDisable, OnDisable);
            disableUserMenuItem.IsVectorIcon = true;
            disableUserMenuItem.Shortcut = "CTRL+X";

            // This separator carries a can-execute test that passes when either reset command can
            // run.
            IMenuItemViewModel resetSeperatorMenuItem = this.MenuService.CreateMenu(
                KnownMenuArea.UsersModule, "USER-RESET-SEPERATOR", "RESET-SEPERATOR", false, null, OnCanResetPasswordOrPersonalInfoCommand, null);
            resetSeperatorMenuItem.IsSeperator = true;
            resetSeperatorMenuItem.CantExecuteHide = true;

            IMenuItemViewModel resetPasswordMenuItem = this.MenuService.CreateMenu(
                KnownMenuArea.UsersModule, "USER-RESET-PASSWORD", Loc("RESET_PASSWORD"), false, "appbar_interface_password", OnCanResetPasswordCommand, OnResetPasswordCommand);
            resetPasswordMenuItem.IsVectorIcon = true;
            resetPasswordMenuItem.CantExecuteHide = true;

            IMenuItemViewModel resetPersonalInfoMenuItem = this.MenuService.CreateMenu(
                KnownMenuArea.UsersModule, "USER-RESET-PERSONAL-INFO", Loc("RESET_PERSONAL_INFO"), false, "appbar_people_profile", OnCanResetPersonalInfoCommand, OnResetPersonalInfoCommand);
            resetPersonalInfoMenuItem.IsVectorIcon = true;
            resetPersonalInfoMenuItem.CantExecuteHide = true;

            // MainView must contain an element named _users_grid_view. If it does not, the as-cast
            // yields null and the next line throws. The grid bindings repeat most menu shortcuts
            // on the grid itself, and a left double-click also runs edit.
            DataGrid listView = this.MainView.FindName("_users_grid_view") as DataGrid;
            listView.InputBindings.Add(new KeyBinding(loginUserMenuItem.Command, new KeyGesture(Key.L, ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(logoutUserMenuItem.Command, new KeyGesture(Key.L, ModifierKeys.Alt | ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(sellMenuItem.Command, new KeyGesture(Key.S, ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(closeBalanceMenuItem.Command, new KeyGesture(Key.B, ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(depositMenuItem.Command, new KeyGesture(Key.D, ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(withdrawMenuItem.Command, new KeyGesture(Key.D, ModifierKeys.Alt | ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(disableUserMenuItem.Command, new KeyGesture(Key.X, ModifierKeys.Control)));
            listView.InputBindings.Add(new KeyBinding(addUserMenuItem.Command, Key.N, ModifierKeys.Control));
            listView.InputBindings.Add(new KeyBinding(editUserMenuItem.Command, Key.Return, ModifierKeys.None));
            listView.InputBindings.Add(new MouseBinding(editUserMenuItem.Command, new MouseGesture(MouseAction.LeftDoubleClick, ModifierKeys.None)));
            listView.InputBindings.Add(new KeyBinding(deleteUserMenuItem.Command, Key.Delete, ModifierKeys.None));
            listView.InputBindings.Add(new KeyBinding(undeleteUserMenuItem.Command, Key.Delete, ModifierKeys.Control));

            // Rebuilds the selected user's waiting-line submenu whenever the waiting lines change.
            WaitingLineModule.WaitingLinesChanged += OnWaitingLinesChanged;

            // MainModule is fetched from the container so its advanced search command can be
            // shared with the users view.
            var mainModule = this.GetExportedValue<MainModule>();

            ViewModel.AddUserCommand = addUserMenuItem.Command;
            // Search fields fall back to None when no configuration is loaded.
            ViewModel.ExtendedUserSearchFields = ConfigurationService.Current?.ExtendedUserSearchFields ?? UserSearchFields.None;
            ViewModel.AdvancedSearchCommand = mainModule.advancedSearchCommand;
            // These localized strings go into static fields of UserGuestViewModel, so every guest
            // view model uses them.
            UserGuestViewModel.SLOT_STRING = Loc("SLOT");
            UserGuestViewModel.GUEST_NAME_STRING = Loc("GUEST");
            ViewModel.Binders = this.MenuService.GetMenus(KnownMenuArea.UsersModule);
            // Selection changes rebuild the menu binders and are re-raised as this module's
            // SelectedChanged event.
            ViewModel.SelectedChanged += OnSelectedChanged;

            // Registering the locks lets WPF read Users and UserGroups while background threads
            // change them inside the same locks.
            BindingOperations.EnableCollectionSynchronization(UserGroups, USER_GROUP_COLLECTION_LOCK);
            BindingOperations.EnableCollectionSynchronization(Users, USER_COLLECTION_LOCK);
            ViewModel.UserGroups = UserGroups;
            // Both views bind to the same UsersViewModel instance.
            this.MainView.DataContext = this.ViewModel;
            this.SideView.DataContext = this.ViewModel;
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one OnBarcodeScanned handler on the
        /// scanner, even though this method runs every time the module is switched in. Nothing is
        /// wired when there is no scanner.
        /// </summary>
        public override void OnSwitchingIn(IManagerPlugableModule previous)
        {
            base.OnSwitchingIn(previous);

            var scanner = DeviceService.BarcodeScanner;
            if (scanner != null)
            {
                scanner.ScanDataEvent -= OnBarcodeScanned;
                scanner.ScanDataEvent += OnBarcodeScanned;
            }
        }

        /// <summary>
        /// Creates or refreshes the view model for one account. A new id gets a UserGuestViewModel
        /// for UserGuest entities and a UserMemberViewModel otherwise, stored in both UsersLookup
        /// and Users. A known id is refreshed in place through FromSource, so the existing row and
        /// its bindings are kept. Group name, credit state and billing options are then derived
        /// outside the user lock, because those helpers take the group lock.
        /// </summary>
        internal UserMemberViewModel Add(UserMember entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }

            UserMemberViewModel user = null;

            lock (USER_COLLECTION_LOCK)
            {
                if (!UsersLookup.TryGetValue(entity.Id, out user))
                {
                    if (entity is UserGuest guest)
                    {
                        user = new UserGuestViewModel(guest);
                    }
                    else
                    {
                        user = new UserMemberViewModel(entity);
                    }

                    UsersLookup.Add(entity.Id, user);

                    // AccessCollection with write access runs the insert under the registered
                    // synchronization lock, so bound views see a consistent list.
                    BindingOperations.AccessCollection(Users, () =>
                    {
                        Users.Add(user);
                    }, true);
                }
                else
                {
                    user.FromSource(entity);
                }
            }

            if (user != null)
            {
                user.GroupName = GetGroupName(entity.UserGroupId);
                ProcessUserCreditState(user);
                ProcessUserBillingOptions(user);
            }

            return user;
        }

        /// <summary>
        /// Returns null when the group id is not in the lookup, for example for a user whose group
        /// has been removed.
        /// </summary>
        private string GetGroupName(int userGroupId)
        {
            lock (USER_GROUP_COLLECTION_LOCK)
            {
                if (UserGroupLookup.TryGetValue(userGroupId, out var group))
                {
                    return group.Name;
                }
            }

            return null;
        }

        /// <summary>
        /// Drops the id from the lookup first, then removes the row if one existed. An unknown id
        /// does nothing.
        /// </summary>
        private void Remove(int itemId)
        {
            UserMemberViewModel user = null;

            lock (USER_COLLECTION_LOCK)
            {
                UsersLookup.TryGetValue(itemId, out user);
                UsersLookup.Remove(itemId);

                if (user == null)
                {
                    return;
                }

                BindingOperations.AccessCollection(Users, () =>
                {
                    Users.Remove(user);
                }, true);
            }
        }

        /// <summary>
        /// Makes the grid's filtered view re-evaluate one user after a change. On the view's
        /// thread, removeUser is set when the filter result and the view's current membership
        /// disagree. Example: a user just marked deleted is still shown, but fails a filter that
        /// hides deleted users, so removeUser is true. The user is then removed from Users and
        /// re-added, which makes the view run its filter again. Nothing happens until the items
        /// view exists.
        /// </summary>
        private void PassFilter(int itemId)
        {
            var user = TryGetViewModel(itemId);
            if (user == null)
            {
                return;
            }

            try
            {
                var removeUser = false;

                if (ViewModel.IsItemsViewCreated)
                {
                    if (ViewModel.ItemsView is ListCollectionView itemsView)
                    {
                        // PassesFilter and Contains must run on the view's own thread, so the
                        // check goes through Dispatcher.Invoke.
                        removeUser = itemsView.Dispatcher.Invoke(() =>
                        {
                            return itemsView.PassesFilter(user) ? !itemsView.Contains(user) : itemsView.Contains(user);
                        });
                    }
                }

                if (removeUser)
                {
                    lock (USER_COLLECTION_LOCK)
                    {
                        // The lookup is checked again under the lock, because the user may have
                        // been removed since TryGetViewModel returned it.
                        if (UsersLookup.ContainsKey(itemId))
                        {
                            BindingOperations.AccessCollection(Users, () =>
                            {
                                Users.Remove(user);
                                Users.Add(user);
                            }, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are only traced, so a filter refresh cannot break the server event
                // handler that called it.
                this.TraceException(e);
            }
        }

        /// <summary>
        /// Copies a server balance snapshot onto the view model. IsUnpaid is true when the invoiced
        /// and uninvoiced usage amounts add up to more than zero. For example, 0 on invoices plus
        /// 2.50 of uninvoiced usage gives 2.50, so the user shows as unpaid. Both arguments must be
        /// non-null.
        /// </summary>
        private void ProcessUserBalance(UserMemberViewModel user, UserBalance balance)
        {
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            if (balance == null)
            {
                throw new System.ArgumentNullException("balance");
            }

            user.Balance = balance.Balance;
            user.Deposits = balance.Deposits;
            user.Points = balance.Points;
            user.AvailableTime = balance.AvailableTime;
            user.AvailableCreditedTime = balance.AvailableCreditedTime;
            user.UsageBalance = balance.UsageBalance;
            user.IsUnpaid = balance.OnInvoices + balance.OnUninvoicedUsage > 0m;
        }

        /// <summary>
        /// Derives credit settings from the user's group. The group's flag is stored separately,
        /// and a per-user IsNegativeBalanceAllowed value overrides it when set. A user with null
        /// inherits a group's true, while a user with false stays disabled even in that group. A
        /// missing group gives no negative balance, a credit limit of 0 and
        /// CreditLimitOptionType.None.
        /// </summary>
        private void ProcessUserCreditState(UserMemberViewModel user)
        {
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            UserGroup group = null;

            lock (USER_GROUP_COLLECTION_LOCK)
            {
                UserGroupLookup.TryGetValue(user.GroupId, out group);
            }

            var negativeBalanceEnabled = group?.IsNegativeBalanceAllowed == true;
            user.IsUserGroupNegativeBalanceEnabled = negativeBalanceEnabled;
            user.NegativeBalanceEnabled = user.IsNegativeBalanceAllowed ?? negativeBalanceEnabled;
            user.CreditLimit = group?.CreditLimit ?? 0m;
            user.CreditLimitOptions = group?.CreditLimitOptions ?? CreditLimitOptionType.None;
        }

        /// <summary>
        /// Copies the group's billing options onto the user. When the group is unknown, the
        /// previous value is left untouched.
        /// </summary>
        private void ProcessUserBillingOptions(UserMemberViewModel user)
        {
            if (user == null)
            {
                throw new System.ArgumentNullException("user");
            }

            lock (USER_GROUP_COLLECTION_LOCK)
            {
                if (UserGroupLookup.TryGetValue(user.GroupId, out var group))
                {
                    user.GroupBillingOptions = group.BillingOptions;
                }
            }
        }

        /// <summary>
        /// Refreshes the menu items that depend on the selected user. The disable item's caption
        /// switches between enable and disable, the allow-credit check mirrors
        /// NegativeBalanceEnabled, and the waiting-line submenu is rebuilt. When no user is
        /// selected it returns early, so the items keep their last state.
        /// </summary>
        void ProcessSelectedUserBinders()
        {
            var user = SelectedItem;

            if (user == null)
            {
                return;
            }

            IManagerMenuItemViewModel disableMenuItem = this.MenuService.GetMenuItem("USER-DISABLE");
            if (disableMenuItem != null)
            {
                disableMenuItem.Header = user.IsDisabled ? Loc("ACTION_USER_ENABLE") : Loc("ACTION_USER_DISABLE");
            }

            IManagerMenuItemViewModel allowCreditMenuItem = this.MenuService.GetMenuItem("USER-ALLOW-CREDIT");
            if (allowCreditMenuItem != null)
            {
                allowCreditMenuItem.IsChecked = user.NegativeBalanceEnabled;
            }

            if (this.MenuService.TryGetMenuItem("USER-WAITING-LINE", out IManagerMenuItemViewModel waitingLineSubMenu) &&
                waitingLineSubMenu is MenuItemViewModel waitingLineMenuItemViewModel)
            {
                // Builds one checkable child per host group. A child is checked when
                // WaitingLineModule holds an entry for this user in that group, and the entry id
                // travels in the parameter. Example: user 7 queued in group 3 with entry 42 gives
                // a checked item whose EntryId is 42, so clicking it removes the user.
                var mnuItems = HostGroupLocator.EnumerableSource.Select(HOST_GROUP =>
                {
                    int? entryId = WaitingLineModule.EnumerableSource.Where(WL => WL.HostGroupId == HOST_GROUP.Id && WL.UserId == user.Id)
                        .Select(WL => (int?)WL.EntryId).FirstOrDefault();
                    var mnu = new MenuItemViewModel(HOST_GROUP.Name)
                    {
                        Command = new SimpleCommand<object, object>(OnCanWaitingLineCommand, OnWaitingLineCommand),
                        IsCheckable = true,
                        IsChecked = entryId != null
                    };
                    mnu.CommandParameter = new WaitingLineParameters { Binder = mnu, EntryId = entryId, HostGroupId = HOST_GROUP.Id, UserId = user.Id };
                    return mnu;
                });
                // ToList runs the deferred query once, so the children reflect the waiting lines
                // as they are at this moment.
                waitingLineMenuItemViewModel.Children = new ObservableCollection<IMenuItemViewModel>(mnuItems.ToList());
            }
        }

        /// <summary>
        /// Sets HasReservedGuest on each host view model returned by the exposers. Hosts are
        /// grouped by id because several exposers can return view models for the same host, and
        /// every copy gets the same flag. A host counts as reserved when some guest is reserved for
        /// it and that guest's session is not active, so a guest who has started a session clears
        /// the mark.
        /// </summary>
        private void UpdateHostResevations()
        {
            foreach (var group in HostExposers.SelectMany(exposer => exposer.Get()).GroupBy(host => host.Id))
            {
                var hasReservedGuest = false;

                lock (USER_GROUP_COLLECTION_LOCK)
                {
                    hasReservedGuest = UsersLookup.Values.OfType<UserGuestViewModel>()
                        .Where(user => user.IsReserved && user.ReservedHostId == group.Key && !user.SessionState.HasFlag(SessionState.Active))
                        .Any();
                }

                foreach (var host in group)
                {
                    host.HasReservedGuest = hasReservedGuest;
                }
            }
        }

        /// <summary>
        /// Performs the full load from the server. Groups go first, because Add reads the group
        /// lookup for names, credit state and billing options. Each user is then added or refreshed
        /// and given attributes, balance, session state, host membership, usage data and
        /// checked-out assets. At the end, reservations are recomputed and the session stopwatch is
        /// restarted, so timer ticks count from the loaded spans.
        /// </summary>
        protected override void OnEnumerate()
        {
            var userGroupsById = CurrentService.UserGroupGet().ToDictionary(x => x.Id, y => y);
            var userGroupsModels = userGroupsById.Values.Select(userGroup => new UserGroupViewModel(userGroup));

            // The new dictionary replaces the lookup, and the view models are appended, inside one
            // hold of the group lock.
            lock (USER_GROUP_COLLECTION_LOCK)
            {
                UserGroupLookup = userGroupsById;
                BindingOperations.AccessCollection(UserGroups, () =>
                {
                    foreach (var userGroupModel in userGroupsModels)
                    {
                        UserGroups.Add(userGroupModel);
                    }
                }, true);
            }

            // Starts empty, so a server without asset support, or a failed call, leaves every user
            // with no assets. Other failures are traced instead of aborting the load.
            IEnumerable<AssetTransactionInfoExtended> assetTransactions = Enumerable.Empty<AssetTransactionInfoExtended>();
            try
            {
                assetTransactions = CurrentService.AssetInfoGet(null);
            }
            catch (OperationNotSupportedException)
            {
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }

            // Keyed by user id. When a user has more than one active usage session, the first of
            // each group is kept and a trace message is written, because ToDictionary on the raw
            // list would throw on the duplicate key. Example: sessions for users 5, 5 and 9 give
            // entries for 5 (the first one) and 9. A server that does not support the call leaves
            // the dictionary empty.
            var usageSessions = new Dictionary<int, UsageSessionInfo>();
            try
            {
                var activeUsageSessions = CurrentService.UsageSessionActiveInfoGet();
                var groupedUsageSessions = activeUsageSessions.GroupBy(us => us.UserId);

                if (groupedUsageSessions.Where(group => group.Count() > 1).Any())
                {
                    this.TraceMessage("Multiple active usage sessions detected");
                    usageSessions = groupedUsageSessions.ToDictionary(group => group.Key, group => group.First());
                }
                else
                {
                    usageSessions = activeUsageSessions.ToDictionary(x => x.UserId, x => x);
                }
            }
            catch (OperationNotSupportedException)
            {
            }

            var userMembers = CurrentService.UserGet();
            var openSessions = CurrentService.UserSessionOpenInfoGet().ToDictionary(x => x.UserId, y => y);
            var balances = CurrentService.UserBalanceGet();
            // ToLookup returns an empty sequence for a user with no attributes, so the indexer
            // below needs no existence check.
            var attributes = CurrentService.UserAttributeGet().ToLookup(x => x.UserId);

            foreach (var userMember in userMembers)
            {
                var user = Add(userMember);

                // The host view model of a reserved guest is resolved only when a host id is
                // stored.
                if (user is UserGuestViewModel guest && guest.IsReserved)
                {
                    if (guest.ReservedHostId.HasValue)
                    {
                        guest.ReservedHost = HostViewModelLocator.TryGetViewModel(guest.ReservedHostId.Value);
                    }
                }

                user.Attributes = attributes[user.Id].ToList();
                var balance = balances[user.Id];
                ProcessUserBalance(user, balance);

                // Session fields are reset before the open-session check, so a refreshed user
                // without an active session does not keep values from an earlier load.
                user.SessionState = SessionState.None;
                user.SessionSpan = 0;
                user.SessionActiveSpan = 0;

                // Only open sessions whose state includes Active place the user on a host and mark
                // the user logged in.
                if (openSessions.TryGetValue(user.Id, out var openSession) && openSession.State.HasFlag(SessionState.Active))
                {
                    var hostId = openSession.HostId;
                    user.HostId = hostId;
                    user.Slot = openSession.Slot;
                    user.SessionState = openSession.State;
                    user.SessionSpan = openSession.Span;
                    user.Host = HostViewModelLocator.TryGetViewModel(hostId);
                    user.State = LoginState.LoggedIn;

                    // The active span is the time since the last activation. Example: Span 600 and
                    // LastActivation 450 give 150 seconds. Without an activation mark, the whole
                    // span counts.
                    if (openSession.LastActivation.HasValue)
                    {
                        user.SessionActiveSpan = openSession.Span - openSession.LastActivation.Value;
                    }
                    else
                    {
                        user.SessionActiveSpan = openSession.Span;
                    }

                    // Every exposer that holds a view model for this host gets the user, so all
                    // host lists include them.
                    foreach (var exposer in HostExposers)
                    {
                        var host = exposer.TryGetViewModel(hostId);
                        if (host != null)
                        {
                            host.AddUser(user);
                        }
                    }
                }

                // Time product and usage type come only from active usage sessions. A refreshed
                // user without one keeps the values already on the view model.
                if (usageSessions.TryGetValue(user.Id, out var usageSession))
                {
                    user.CurrentTimeProduct = usageSession.TimePorduct;
                    user.UsageType = usageSession.CurrentUsageType;
                }

                // Asset transactions whose UsedById is this user become asset entries, with their
                // type resolved through AssetTypeLocator.
                var userAssets = assetTransactions
                    .Where(x => x.UsedById == user.Id)
                    .Select(x => new UserAssetViewModel
                    {
                        AssetId = x.AssetId,
                        AssetType = AssetTypeLocator.TryGetViewModel(x.AssetTypeId)
                    });

                foreach (var asset in userAssets)
                {
                    user.AddAsset(asset);
                }
            }

            UpdateHostResevations();
            SESSION_STOPWATCH.Restart();
        }

        /// <summary>
        /// The grid is unbound during enumeration, so bulk inserts are not shown row by row.
        /// OnEnumerationCompleted binds Users again.
        /// </summary>
        protected override void OnEnumerationStarted()
        {
            ViewModel.SetItemSource(null);
        }

        protected override void OnEnumerationCompleted()
        {
            ViewModel.SetItemSource(Users);
        }

        /// <summary>
        /// Empties users and groups, each under its own lock, clearing the collection and lookup
        /// together. It then resets UsersViewModel.
        /// </summary>
        protected override void OnEnumerationClear()
        {
            base.OnEnumerationClear();

            lock (USER_COLLECTION_LOCK)
            {
                BindingOperations.AccessCollection(Users, () =>
                {
                    Users.Clear();
                }, true);
                UsersLookup.Clear();
            }

            lock (USER_GROUP_COLLECTION_LOCK)
            {
                BindingOperations.AccessCollection(UserGroups, () =>
                {
                    UserGroups.Clear();
                }, true);
                UserGroupLookup.Clear();
            }

            ViewModel.Reset();
        }

        /// <summary>
        /// Applies a login or logout. The user's state changes, and every exposer's view model for
        /// the event's host adds or removes the user. Other states leave the host lists unchanged.
        /// Unknown users are ignored. Afterwards the row is refiltered and command availability is
        /// recomputed.
        /// </summary>
        protected override void OnUserStateChange(object sender, UserStateChangeEventArgs e)
        {
            try
            {
                var user = TryGetViewModel(e.UserId);
                if (user == null)
                {
                    return;
                }

                // UPDATE USER
                user.State = e.NewState;

                foreach (var exposer in HostExposers)
                {
                    var host = exposer.TryGetViewModel(e.HostId);

                    if (host != null)
                    {
                        switch (e.NewState)
                        {
                            case LoginState.LoggedOut:
                                host.RemoveUser(user);
                                break;
                            case LoginState.LoggedIn:
                                host.AddUser(user);
                                break;
                        }
                    }
                }

                PassFilter(e.UserId);
                ViewModel.ResetCommands();
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Applies a session change to the user and the host lists. Host, slot and span are copied
        /// from the event first. Ended then clears all session data, and Initialization moves the
        /// user from the previously recorded host to the event's host in every exposer. Guests also
        /// refresh reservation marks and take the event's slot and host as their reservation. The
        /// method is async void, so exceptions are caught here and traced.
        /// </summary>
        protected override async void OnUserSessionChange(object sender, UserSessionChangedEventArgs e)
        {
            try
            {
                var user = TryGetViewModel(e.UserId);
                if (user == null)
                {
                    return;
                }

                var oldState = user.SessionState;
                // The previous state and host are captured before the fields are overwritten. The
                // host is needed to detach the user on Initialization, and the state is needed to
                // detect a change for the sound.
                var currentHostId = user.HostId;

                user.SessionState = e.State;
                user.SessionActiveSpan = e.Span;
                user.Slot = e.Slot;
                user.HostId = e.HostId;
                user.Host = HostViewModelLocator.TryGetViewModel(e.HostId);

                switch (e.State)
                {
                    case SessionState.Ended:
                        {
                            // Ended also sets SessionState back to None, overriding the value
                            // copied above, so the session timer stops counting this user.
                            user.Host = null;
                            user.HostId = null;
                            user.Slot = null;
                            user.CurrentTimeProduct = null;
                            user.UsageType = ServerService.UsageType.None;
                            user.SessionSpan = 0;
                            user.SessionActiveSpan = 0;
                            user.SessionState = SessionState.None;
                        }
                        break;
                    case SessionState.Initialization:
                        {
                            // The user is detached from the old host only when one was recorded.
                            if (currentHostId != null)
                            {
                                foreach (var host in HostExposers.Select(exposer => exposer.TryGetViewModel(currentHostId.Value)).Where(host => host != null))
                                {
                                    host.RemoveUser(user);
                                }
                            }

                            foreach (var host in HostExposers.Select(exposer => exposer.TryGetViewModel(e.HostId)).Where(host => host != null))
                            {
                                host.AddUser(user);
                            }
                        }
                        break;
                }

                // UPDATE HOST AND USER RESERVATION
                if (user is UserGuestViewModel guest)
                {
                    // Reservation marks are recomputed with the new session state but with the
                    // guest's earlier ReservedHostId, because the reservation fields are assigned
                    // after this call.
                    UpdateHostResevations();

                    guest.ReservedSlot = e.Slot;
                    guest.ReservedHostId = e.HostId;
                    guest.ReservedHost = HostViewModelLocator.TryGetViewModel(e.HostId);
                }
                
                try
                {
                    // A sound is considered only when the state changed and the flag test passes.
                    // A missing configuration or a disabled notification setting skips it, and any
                    // failure in this block is swallowed so it cannot disturb the session update.
                    if (oldState != e.State && e.State.HasFlag(SessionState.Active | SessionState.Pending))
                    {
                        var config = ConfigurationService.GetConfiguration();
                        
                        if (config == null)
                        {
                            return;
                        }

                        if (config.Notifications?.ClientDisconnectSoundEnabled == true)
                        {
                            await this.TryNotifyOfClientDisconnectAsync(config.Notifications.ClientDisconnectSoundFile);
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Plays the configured sound, or an alarm file from the Windows folder's Media subfolder
        /// when none is set, provided the file exists. Task.Yield hands control back to the caller
        /// first. WaitAsync with a zero timeout then takes the single permit or gives up at once,
        /// so a second notification during playback is skipped. PlaySync blocks until the sound
        /// ends, and the finally releases the permit even if playback throws.
        /// </summary>
        private async Task TryNotifyOfClientDisconnectAsync(string soundFile)
        {
            try
            {
                await Task.Yield();

                if (await playLock.WaitAsync(TimeSpan.Zero))
                {
                    try
                    {
                        var soundFileFinal = soundFile;

                        if (string.IsNullOrWhiteSpace(soundFileFinal))
                        {
                            soundFileFinal = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media"), "Alarm03.wav");
                        }

                        if (!string.IsNullOrWhiteSpace(soundFileFinal) && File.Exists(soundFileFinal))
                        {
                            using (var player = new System.Media.SoundPlayer())
                            {
                                player.SoundLocation = soundFileFinal;
                                player.PlaySync();
                            }
                        }
                    }
                    finally
                    {
                        playLock.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Copies the current usage type and time product from the event. Unknown users are ignored
        /// and errors are traced.
        /// </summary>
        protected override void OnUsageSessionChange(object sender, UsageSessionChangedEventArgs e)
        {
            try
            {
                var user = TryGetViewModel(e.UserId);
                if (user == null)
                {
                    return;
                }

                user.UsageType = e.CurrentUsageType;
                user.CurrentTimeProduct = e.CurrentTimeProduct;
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Applies one profile change. Created is the only type accepted for an unknown user, since
        /// it builds the view model through Add; every other type exits when the user is not
        /// loaded. The follow-up steps after the switch depend on the type: guest reservations,
        /// credit and billing recalculation, a selected-user menu refresh, and refiltering.
        /// </summary>
        protected override void OnUserProfileChange(object sender, UserProfileChangeEventArgs e)
        {
            try
            {
                UserMemberViewModel user = null;

                if (e.Type != UserChangeType.Created)
                {
                    user = TryGetViewModel(e.UserId);
                    if (user == null)
                    {
                        return;
                    }
                }

                switch (e.Type)
                {
                    case UserChangeType.Created:
                        // The cast throws when a Created event does not carry
                        // UserProfileEventArgs. A profile that is not a UserMember makes Add throw
                        // ArgumentNullException. Both are caught and traced below.
                        var entity = ((UserProfileEventArgs)e).UserProfile as UserMember;
                        user = Add(entity);
                        break;
                    case UserChangeType.EmailChanged:
                        var emailEv = e as UserEmailChangedEventArgs;

                        user.Email = emailEv.NewEmail;

                        break;
                    case UserChangeType.Enabled:
                        {
                            var enabledEvent = e as UserEnabledChangedEventArgs;
                            user.IsDisabled = enabledEvent.Disabled;
                            user.EnableDate = enabledEvent.EnableDate;
                            user.DisabledDate = enabledEvent.DisabledDate;
                            break;
                        }
                    case UserChangeType.Deleted:
                        user.IsDeleted = true;
                        break;
                    case UserChangeType.Undeleted:
                        user.IsDeleted = false;
                        break;
                    case UserChangeType.Removed:
                        // Removed drops the user from both the lookup and the grid. The local user
                        // variable still refers to the detached view model for the later steps.
                        Remove(e.UserId);
                        break;
                    case UserChangeType.InfoResset:
                        var newUser = ((UserProfileEventArgs)e).UserProfile as UserMember;
                        // InfoResset reloads every field from the new profile, which can change
                        // the group, so the name is taken from the profile's group id.
                        user.FromSource(newUser);
                        user.GroupName = GetGroupName(newUser.UserGroupId);
                        break;
                    case UserChangeType.GroupChanged:
                        var groupEv = e as UserGroupChangedEventArgs;
                        // GroupId is assigned here so that ProcessUserCreditState and
                        // ProcessUserBillingOptions, which run after the switch, read the new
                        // group.
                        user.GroupName = GetGroupName(groupEv.NewGroupId);
                        user.GroupId = groupEv.NewGroupId;
                        break;
                    case UserChangeType.Renamed:
                        var renameEv = e as UserRenamedEventArgs;
                        user.UserName = renameEv.NewUserName;
                        break;
                    case UserChangeType.NegativeBalanceEnabled:
                        UserEnableNegativeBalanceEventArgs enableCreditEventArgs = (UserEnableNegativeBalanceEventArgs)e;
                        user.IsNegativeBalanceAllowed = enableCreditEventArgs.Enabled;
                        break;
                    case UserChangeType.SmartCardAssigned:
                        UserSmartCardChangedEventArgs smEventArgs = (UserSmartCardChangedEventArgs)e;
                        user.SmartCardUID = smEventArgs.SmartCardUID;
                        break;
                    case UserChangeType.BillingOptionsChanged:
                        var billingEventArgs = (BillingOptionsChangedEventArgs)e;
                        user.BillingOptions = billingEventArgs.Options;
                        break;
                    case UserChangeType.PictureChanged:
                        user.PictureTask = null;
                        break;
                }

                if (e.Type == UserChangeType.Created || e.Type == UserChangeType.InfoResset)
                {
                    // UPDATE HOST AND USER RESERVATION
                    if (user is UserGuestViewModel guest)
                    {
                        // Reservation marks and the guest's reserved host view model are refreshed
                        // after a guest is created or reloaded.
                        UpdateHostResevations();
                        if (guest.ReservedHostId.HasValue)
                        {
                            guest.ReservedHost = HostViewModelLocator.TryGetViewModel(guest.ReservedHostId.Value);
                        }
                    }
                }

                // Credit state and billing options depend on GroupId and IsNegativeBalanceAllowed,
                // so they are recomputed for the types that can change either value.
                if (e.Type == UserChangeType.Created || e.Type == UserChangeType.InfoResset || e.Type == UserChangeType.GroupChanged || e.Type == UserChangeType.NegativeBalanceEnabled)
                {
                    ProcessUserCreditState(user);
                    ProcessUserBillingOptions(user);
                }

                // SelectedUserId is null when nothing is selected, so the comparison fails and no
                // menu refresh happens.
                if (e.UserId == SelectedUserId)
                {
                    if (e.Type == UserChangeType.Enabled || e.Type == UserChangeType.NegativeBalanceEnabled)
                    {
                        ProcessSelectedUserBinders();
                    }
                }

                if (e.Type == UserChangeType.Deleted || e.Type == UserChangeType.Undeleted)
                {
                    PassFilter(e.UserId);
                }
                // Command availability is recomputed after every handled change, because most
                // can-execute tests read the selected user's flags.
                ViewModel.ResetCommands();
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Applies a new balance snapshot, refilters the row and refreshes commands. For example,
        /// withdraw becomes available only when Deposits is above zero.
        /// </summary>
        protected override void OnUserBalanceChange(object sender, UserBalanceEventArgs e)
        {
            try
            {
                var user = TryGetViewModel(e.UserId);
                if (user == null)
                {
                    return;
                }

                ProcessUserBalance(user, e.Balance);
                PassFilter(e.UserId);
                ViewModel.ResetCommands();
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Closing a balance refilters guest rows only. Member rows are left as they are.
        /// </summary>
        protected override void OnUserBalanceClose(object sender, UserBalanceCloseEventArgs e)
        {
            try
            {
                var user = TryGetViewModel(e.UserId);
                if (user == null)
                {
                    return;
                }

                if (user.IsGuest)
                {
                    PassFilter(e.UserId);
                }
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Handles entity changes pushed by the server for user groups and asset transactions. A
        /// group replacement upserts the lookup and the view model, then pushes the new name,
        /// credit state and billing options onto every loaded user in that group. Removals drop
        /// both, and additions insert them. Asset additions attach the asset to its user, and
        /// replacements detach it.
        /// </summary>
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            try
            {
                if (e is EntityEventArgs<UserGroup> ev)
                {
                    switch (e.Type)
                    {
                        case EntityEventType.Replaced:
                            foreach (var userGroup in ev.AddedItems)
                            {
                                lock (USER_GROUP_COLLECTION_LOCK)
                                {
                                    // add or replace existing
                                    UserGroupLookup.Remove(userGroup.Id);
                                    // Removing first and then adding makes this an upsert, because
                                    // Dictionary.Add throws on an existing key.
                                    UserGroupLookup.Add(userGroup.Id, userGroup);

                                    BindingOperations.AccessCollection(UserGroups, () =>
                                    {
                                        // SingleOrDefault throws if two view models share this id.
                                        // An existing one is updated in place, so bindings to it
                                        // stay attached.
                                        var existingItem = UserGroups.Where(x => x.Id == userGroup.Id).SingleOrDefault();
                                        if (existingItem != null)
                                        {
                                            // Update current instance
                                            existingItem.FromSource(userGroup);
                                        }
                                        else
                                        {
                                            // Insert new instance
                                            UserGroups.Add(new UserGroupViewModel(userGroup));
                                        }

                                    }, true);
                                }

                                // The matching users are copied under the user lock and processed
                                // after the lock is released, because the processing helpers take
                                // the group lock.
                                List<UserMemberViewModel> users;
                                lock (USER_COLLECTION_LOCK)
                                {
                                    users = UsersLookup.Values.Where(x => x.GroupId == userGroup.Id).ToList();
                                }

                                users.ForEach(user =>
                                {
                                    user.GroupName = userGroup.Name;
                                    ProcessUserCreditState(user);
                                    ProcessUserBillingOptions(user);
                                });

                                // The selected user's menus and the allow-credit command's
                                // availability are refreshed, because both depend on the group
                                // settings that just changed.
                                ProcessSelectedUserBinders();

                                (MenuService.GetMenuItem("USER-ALLOW-CREDIT"))?.Command?.RaiseCanExecuteChanged();
                            }
                            break;
                        // Users of a removed group keep their current group fields. From now on,
                        // GetGroupName returns null for that id.
                        case EntityEventType.Removed:
                            lock (USER_GROUP_COLLECTION_LOCK)
                            {
                                foreach (var userGroup in ev.RemovedItems)
                                {
                                    UserGroupLookup.Remove(userGroup.Id);

                                    BindingOperations.AccessCollection(UserGroups, () =>
                                    {
                                        var existingItem = UserGroups.Where(x => x.Id == userGroup.Id).SingleOrDefault();
                                        if (existingItem != null)
                                        {
                                            UserGroups.Remove(existingItem);
                                        }
                                    }, true);
                                }
                            }
                            break;
                        case EntityEventType.Added:
                            lock (USER_GROUP_COLLECTION_LOCK)
                            {
                                foreach (var userGroup in ev.AddedItems)
                                {
                                    if (!UserGroupLookup.ContainsKey(userGroup.Id))
                                    {
                                        UserGroupLookup.Add(userGroup.Id, userGroup);
                                    }

                                    BindingOperations.AccessCollection(UserGroups, () =>
                                    {
                                        UserGroups.Add(new UserGroupViewModel(userGroup));
                                    }, true);
                                }
                            }
                            break;
                    }
                }

                if (e is EntityEventArgs<AssetTransaction> ev2)
                {
                    switch (e.Type)
                    {
                        case EntityEventType.Added:
                            foreach (var at in ev2.AddedItems)
                            {
                                var user = TryGetViewModel(at.UserId);
                                if (user == null)
                                {
                                    return;
                                }

                                // The asset type is resolved through AssetTypeLocator, the same
                                // way as during the full load.
                                var asset = new UserAssetViewModel
                                {
                                    AssetId = at.AssetId,
                                    AssetType = AssetTypeLocator.TryGetViewModel(at.AssetTypeId)
                                };

                                user.AddAsset(asset);
                            }
                            break;
                        case EntityEventType.Replaced:
                            foreach (var at in ev2.AddedItems)
                            {
                                var user = TryGetViewModel(at.UserId);
                                if (user == null)
                                {
                                    return;
                                }
                                // For Replaced, each added transaction removes its asset from the
                                // user by asset id.
                                user.RemoveAsset(at.AssetId);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        /// <summary>
        /// Returns true, reporting the scan as handled, while any of the three popup flags is set.
        /// Otherwise it returns false.
        /// </summary>
        public bool HandleRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            if (advancedLoginModuleIsVisible || userEditViewModelIsVisible || userPopupIsVisible)
            {
                return true;
            }

            if (UserDetailModule.IsShowingUserDetail)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Scans are ignored unless this module is current. The first loaded user whose name
        /// matches the scan, according to the event's own Match, is opened for editing. No match
        /// does nothing. The method is async void, so errors are traced here.
        /// </summary>
        private async void OnBarcodeScanned(object sender, ScannerDataEventArgs e)
        {
            if (!IsCurrentModule)
            {
                return;
            }
            try
            {
                int? userId = null;
                lock (USER_COLLECTION_LOCK)
                {
                    userId = UsersLookup.Values
                        .Where(user => e.Match(user.UserName, false))
                        .Select(user => 
                        (int?)user.Id).FirstOrDefault();
                }

                if (userId != null)
                {
                    await this.UserHelper.UserEditAsync(userId.Value);
                }
            }
            catch (Exception ex)
            {
                this.TraceException(ex);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Login needs exactly one selected user who is not deleted and not logged in. A guest also
        /// requires the ManageGuests claim. IsSelectedLoggedOut is null when nothing is selected,
        /// and the == true test treats that as false.
        /// </summary>
        bool OnCanLogin(object param)
        {
            if (SelectedItems.Count() != 1)
            {
                return false;
            }

            var selectedUser = SelectedItem;
            if (selectedUser != null && selectedUser.IsGuest && !HasClaim(WelvinexClaimTypes.ManageGuests))
            {
                return false;
            }

            if (SelectedItem?.IsDeleted == true)
            {
                return false;
            }

            return IsSelectedLoggedOut == true;
        }

        /// <summary>
        /// Shows the host picker, then logs the selected user in on the chosen host. The selection
        /// and login state are checked again after the dialog, because they can change while it is
        /// open. A user already logged in gets a warning naming the current host. The dialog export
        /// is released in finally whether or not the dialog was confirmed.
        /// </summary>
        async void OnLogin(object param)
        {
            try
            {
                var dialog = CompositionService.GetExport<FindHostViewModel>();
                try
                {
                    var vm = dialog.Value;
                    vm.Title = Loc("SELECT_HOST_TITLE");
                    if (vm.ShowDialog() == true)
                    {
                        var user = SelectedItem;

                        if (user == null)
                        {
                            return;
                        }

                        if (user.State == LoginState.LoggedIn)
                        {
                            var message = string.Format(Loc("USER_ALREADY_LOGGED_IN_ON"), user.Host?.Name);
                            await MessageService.ShowWarningMessageAsync(message);
                            return;
                        }

                        var host = vm.SelectedItem;

                        if (host == null)
                        {
                            return;
                        }

                        await UserHelper.UserLoginAsync(user, host);
                    }
                }
                finally
                {
                    CompositionService.ReleaseExport(dialog);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Logout is allowed when any user is selected and the primary selection is logged in and
        /// not deleted. OnLogout filters the rest of the selection itself.
        /// </summary>
        bool OnCanLogout(object param)
        {
            if (SelectedItems.Count() == 0)
            {
                return false;
            }

            if (SelectedItem?.IsDeleted == true)
            {
                return false;
            }

            return IsSelectedLoggedIn == true;
        }

        /// <summary>
        /// Logs out every selected user who is not deleted and whose state includes LoggedIn, after
        /// one confirmation whose wording depends on the count. The calls run one after another,
        /// and each result is shown before the next call. An exception stops the remaining logouts.
        /// </summary>
        async void OnLogout(object param)
        {
            try
            {
                var selectedUsersToLogout = SelectedItems.Where(a => !a.IsDeleted && a.State.HasFlag(LoginState.LoggedIn)).ToList();

                if (selectedUsersToLogout.Count > 0)
                {
                    string msg = string.Empty;

                    if (selectedUsersToLogout.Count == 1)
                    {
                        msg = Loc("MESSAGE_CONFIRM_USER_LOGOUT");
                    }
                    else
                    {
                        msg = string.Format(Loc("MESSAGE_CONFIRM_MULTIPLE_USERS_LOGOUT"), selectedUsersToLogout.Count);
                    }

                    // A Negative answer ends the command; any other result goes ahead.
                    if (await MessageService.ShowWarningMessageAsync(msg, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                    {
                        return;
                    }

                    foreach (var user in selectedUsersToLogout)
                    {
                        var logoutResult = await CurrentService.UserLogoutAsync(user.Id);
                        await MessageService.ShowLoginResultAsync(logoutResult);
                    }
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        bool OnCanAdd(object param)
        {
            return true;
        }

        /// <summary>
        /// Runs the add-user dialog. On confirmation it creates the user on the server, resets
        /// personal info when that option is ticked, and adds the view model locally. The follow-up
        /// action from configuration (deposit, credit sale or details) runs only after the dialog
        /// export is released. Its errors are shown separately, so a user who was created is not
        /// reported as a failed add.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Add", Resource = "User")]
        async void OnAdd(object param)
        {
            try
            {
                var insertSuccess = false;
                int? userId = null;
                ManagerConfig config = ConfigurationService.GetConfiguration();

                var dialog = CompositionService.GetExport<UserEditViewModel>();
                try
                {
                    var viewModel = dialog.Value;
                    viewModel.FromSource(new UserMember());
                    lock (USER_GROUP_COLLECTION_LOCK)
                    {
                        // Groups with both NoDeposit and NoUsage set are left out of the choice,
                        // because the & on two bools needs both to be true. The preselected group
                        // is the default one, else the first one, else id 0 when there are no
                        // groups.
                        viewModel.Groups = UserGroupLookup.Where(ug => !(ug.Value.Options.HasFlag(UserGroupOptionType.NoDeposit) & ug.Value.Options.HasFlag(UserGroupOptionType.NoUsage))).ToDictionary(x => x.Key, x => x.Value.Name);
                        var g = UserGroupLookup.Values.Where(x => x.IsDefault).FirstOrDefault();
                        if (g == null)
                        {
                            g = UserGroupLookup.Values.FirstOrDefault();
                        }
                        viewModel.GroupId = g != null ? g.Id : 0;
                    }
                    viewModel.Title = Loc("ADD");
                    if(config!=null)
                    {
                        viewModel.IsUserInfoRequested = config.IsUserInfoRequestedByDefault;
                    }
                    viewModel.HasEditUserGroupClaim = HasClaim(WelvinexClaimTypes.ManageUsersGroup);
                    viewModel.Validate();
                    // Marks the dialog as open for the RFID handler. The finally clears the flag
                    // even if creation fails.
                    userEditViewModelIsVisible = true;
                    if (viewModel.ShowDialog() == true)
                    {
                        // The entity's Id, read after UserCreateAsync, feeds the personal-info
                        // reset, the local Add and the follow-up action.
                        var entity = viewModel.ToSource();

                        await CurrentService.UserCreateAsync(entity);
                        if (viewModel.IsUserInfoRequested)
                        {
                            await CurrentService.UserPersonalInfoResetAsync(entity.Id);
                        }
                        Add(entity);
                        insertSuccess = true;
                        userId = entity.Id;
                    }
                }
                finally
                {
                    userEditViewModelIsVisible = false;
                    CompositionService.ReleaseExport(dialog);
                }

                // userId has a value whenever insertSuccess is true, so the Value reads below
                // cannot throw.
                if (insertSuccess && config != null)
                {
                    try
                    {
                        switch (config.NewUserAction)
                        {
                            case NewUserAction.Deposit:
                                await UserHelper.UserDepositAsync(userId.Value);
                                break;
                            case NewUserAction.CreditSale:
                                await UserHelper.UserSale(userId.Value);
                                break;
                            case NewUserAction.Details:
                                await UserHelper.UserEditAsync(userId.Value, false);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.MessageService.ShowExceptionMessageAsync(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Edit needs exactly one selected row and the view model's single-selection flag.
        /// </summary>
        bool OnCanEdit(object param)
        {
            if (SelectedItems.Count() != 1)
            {
                return false;
            }
            return ViewModel.IsSingleSelected;
        }

        /// <summary>
        /// SelectedItem is dereferenced directly. A null selection throws, and the error is shown
        /// as a message.
        /// </summary>
        async void OnEdit(object param)
        {
            try
            {
                var userId = SelectedItem.Id;
                await UserHelper.UserEditAsync(userId);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Delete needs a selection whose primary user is neither deleted nor a guest. OnDelete
        /// filters the other selected users the same way.
        /// </summary>
        bool OnCanDelete(object param)
        {
            if (!ViewModel.IsItemsSelected)
            {
                return false;
            }

            var user = SelectedItem;

            if (user == null)
            {
                return false;
            }

            if (user.IsDeleted)
            {
                return false;
            }

            if (user.IsGuest)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks for confirmation, using the single-user message with the name or the multiple-user
        /// message with the count. It then deletes, one by one, the selected users who are not
        /// deleted and not guests. The local IsDeleted flag is updated when the Deleted profile
        /// event arrives.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Delete", Resource = "User")]
        async void OnDelete(object param)
        {
            try
            {
                var selectedItems = SelectedItems;
                if (selectedItems.Count() == 1)
                {
                    var selected = SelectedItem;

                    if (await MessageService.ShowDeleteSingleMessageAsync(selected.UserName) != ManagerMessageDialogResult.Affirmative)
                    {
                        return;
                    }
                }
                else
                {
                    if (await MessageService.ShowDeleteMultipleMessageAsync(selectedItems.Count()) != ManagerMessageDialogResult.Affirmative)
                    {
                        return;
                    }
                }

                var selectedUsers = selectedItems.Where(a => !a.IsDeleted && !a.IsGuest);

                foreach (var user in selectedUsers)
                {
                    await CurrentService.UserDeleteAsync(user.Id);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// The claim needed depends on the direction: enabling a disabled user needs UserEnable,
        /// and disabling needs UserDisable. Guests and deleted users cannot be toggled.
        /// </summary>
        bool OnCanDisable(object param)
        {
            var user = SelectedItem;

            if (user == null)
            {
                return false;
            }

            if (user is UserGuestViewModel)
            {
                return false;
            }

            if (user.IsDeleted)
            {
                return false;
            }

            if (user.IsDisabled)
            {
                return HasClaim(WelvinexClaimTypes.UserEnable);
            }

            return HasClaim(WelvinexClaimTypes.UserDisable);
        }

        /// <summary>
        /// The primary selection sets the direction, and every selected user already in the target
        /// state, or who is a guest, is skipped. Example: if the primary user is disabled, disable
        /// is false, so only the disabled non-guests are enabled, in a single UsersDisableAsync
        /// call.
        /// </summary>
        async void OnDisable(object param)
        {
            try
            {
                var selected = SelectedItem;

                if (selected == null)
                {
                    return;
                }

                if (selected.IsDeleted)
                {
                    return;
                }

                var disable = !selected.IsDisabled;

                var selectedUsers = SelectedItems.Where(a => a.IsDisabled != disable && !a.IsGuest);

                await UserHelper.UsersDisableAsync(selectedUsers.Select(a => a.Id), disable);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Undelete needs a selection whose primary user is deleted. OnUndelete restores every
        /// deleted user in the selection.
        /// </summary>
        bool OnCanUndelete(object param)
        {
            return ViewModel.IsItemsSelected && SelectedItem.IsDeleted;
        }

        async void OnUndelete(object param)
        {
            try
            {
                var selectedUsers = SelectedItems;

                foreach (var user in selectedUsers)
                {
                    if (user.IsDeleted)
                    {
                        await CurrentService.UserUndeleteAsync(user.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Forwards to UsersViewModel, which owns the grid selection. SelectedItems forwards in the
        /// same way.
        /// </summary>
        public UserMemberViewModel SelectedItem
        {
            get
            {
                return ViewModel.SelectedItem;
            }
            private set
            {
                ViewModel.SelectedItem = value;
            }
        }

        public IEnumerable<UserMemberViewModel> SelectedItems
        {
            get
            {
                return ViewModel.SelectedItems;
            }
        }

        /// <summary>
        /// Rebuilds the menu binders, then re-raises the change, typed as IUserMemberViewModel, for
        /// subscribers of this module.
        /// </summary>
        void OnSelectedChanged(object sender, SelectedChangeEventArgs<UserMemberViewModel> args)
        {
            ProcessSelectedUserBinders();
            this.SelectedChanged?.Invoke(this, new SelectedChangeEventArgs<IUserMemberViewModel>(args.Current, args.Previous));
        }

        void OnWaitingLinesChanged(object sender, EventArgs e)
        {
            ProcessSelectedUserBinders();
        }

        private bool OnCanRemove(object param)
        {
            var count = SelectedItems.Count();
            return false;
        }

        async void OnRemove(object param)
        {
            try
            {
                var selected = SelectedItem;

                if (await MessageService.ShowDeleteSingleMessageAsync(selected.UserName) != ManagerMessageDialogResult.Affirmative)
                {
                    return;
                }

                await CurrentService.UserRemoveAsync(selected.UserId);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// The waiting-line submenu needs both waiting-line claims plus exactly one selected user
        /// who is not deleted.
        /// </summary>
        private bool OnCanWaitingLineSubMenuCommand(object param)
        {
            if (HasClaim(WelvinexClaimTypes.WaitingLineManagement) && HasClaim(WelvinexClaimTypes.WaitingLineLocate))
            {
                if (SelectedItems.Count() != 1)
                {
                    return false;
                }
                if (SelectedItem.IsDeleted)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Controls the separator above the reset items, which shows when either reset command is
        /// available.
        /// </summary>
        private bool OnCanResetPasswordOrPersonalInfoCommand(object param)
        {
            return this.OnCanResetPasswordCommand(param) || this.OnCanResetPersonalInfoCommand(param);
        }

        /// <summary>
        /// Requires a primary selection that is neither a guest nor deleted, and at least two
        /// selected users in total.
        /// </summary>
        private bool OnCanResetPasswordCommand(object param)
        {
            var user = SelectedItem;

            if (user == null)
            {
                return false;
            }

            if (user is UserGuestViewModel)
            {
                return false;
            }

            if (user.IsDeleted)
            {
                return false;
            }
            if (SelectedItems.Count() < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After one confirmation, resets the password of every selected member who is not deleted,
        /// passing a null password and true. The calls run sequentially, and an error stops the
        /// rest.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "UserPasswordReset", Resource = "User")]
        private async void OnResetPasswordCommand(object param)
        {
            try
            {
                var msg = Loc("QUESTION_USER_PASSWORD_RESET");

                if (await MessageService.ShowWarningMessageAsync(msg, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Affirmative)
                {
                    var selectedUsers = SelectedItems.Where(a => !a.IsDeleted && !a.IsGuest);

                    foreach (var user in selectedUsers)
                    {
                        await CurrentService.UserPasswordSetAsync(user.Id, null, true);
                    }
                }
            }
            catch (Exception ex)
            {
                await this.MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        private bool OnCanResetPersonalInfoCommand(object param)
        {
            var user = SelectedItem;

            if (user == null)
            {
                return false;
            }

            if (user is UserGuestViewModel)
            {
                return false;
            }

            if (user.IsDeleted)
            {
                return false;
            }
            if (SelectedItems.Count() < 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// After one confirmation, resets personal info for every selected member who is not
        /// deleted, one call at a time. An error stops the rest.
        /// </summary>
        private async void OnResetPersonalInfoCommand(object param)
        {
            try
            {
                var msg = Loc("QUESTION_USER_INFO_RESET");

                if (await MessageService.ShowWarningMessageAsync(msg, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Affirmative)
                {
                    var selectedUsers = SelectedItems.Where(a => !a.IsDeleted && !a.IsGuest);

                    foreach (var user in selectedUsers)
                    {
                        await CurrentService.UserPersonalInfoResetAsync(user.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                await this.MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// A sale requires exactly one selected user who is not deleted, plus the single-selection
        /// flag.
        /// </summary>
        private bool OnCanSaleCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }

            return ViewModel.IsSingleSelected;
        }

        /// <summary>
        /// userPopupIsVisible stays set while the sale popup runs and is cleared in finally, so the
        /// RFID handler reports scans as handled during that time.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnSaleCommand(object param)
        {
            try
            {
                var userId = SelectedUserId.Value;
                userPopupIsVisible = true;
                await UserHelper.UserSale(userId);
            }
            catch (Exception ex)
            {
                await this.MessageService.ShowExceptionMessageAsync(ex);
            }
            finally
            {
                userPopupIsVisible = false;
            }
        }

        private bool OnCanDepositCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }

            if (SelectedItem == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deposit and fiscal printer failures get dedicated user-friendly messages; any other
        /// error falls back to the generic error display. The popup flag is held while the deposit
        /// runs.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Deposit", Resource = "Sale")]
        private async void OnDepositCommand(object param)
        {
            try
            {
                var userId = SelectedUserId.Value;
                this.userPopupIsVisible = true;
                await this.UserHelper.UserDepositAsync(userId);
            }
            catch (DepositException ex)
            {
                await UserFriendlyErrors.ShowDepositError(this.MessageService, this.LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
            finally
            {
                this.userPopupIsVisible = false;
            }
        }

        /// <summary>
        /// Withdraw is offered only to a single selected user who is not deleted and has Deposits
        /// above zero.
        /// </summary>
        private bool OnCanWithdrawCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }

            var user = SelectedItem;
            return user != null && user.Deposits > 0;
        }

        /// <summary>
        /// Uses the same error mapping as deposit, but does not set the popup flag.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Withdraw", Resource = "Sale")]
        private async void OnWithdrawCommand(object param)
        {
            try
            {
                var userId = SelectedUserId.Value;
                await UserHelper.UserWithdrawAsync(userId);
            }
            catch (DepositException ex)
            {
                await UserFriendlyErrors.ShowDepositError(this.MessageService, this.LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanCloseBalance(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }

            return ViewModel.IsSingleSelected;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnCloseBalance(object param)
        {
            try
            {
                var userId = SelectedItem.Id;
                await UserHelper.UserCloseBalanceAsync(userId);
            }
            catch (DepositException ex)
            {
                await UserFriendlyErrors.ShowDepositError(this.MessageService, this.LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Allow-credit can be toggled only when the user's credit limit options include Unknown or
        /// Manual. A user whose group is unknown has None and is excluded.
        /// </summary>
        private bool OnCanSetNegativeBalance(object param)
        {
            var user = SelectedItem;
            if (user == null)
            {
                return false;
            }
            if (user.IsDeleted)
            {
                return false;
            }
            return user.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unknown) || user.CreditLimitOptions.HasFlag(CreditLimitOptionType.Manual);
        }

        /// <summary>
        /// Toggles the credit flag for the selection, taking the direction from the primary user's
        /// current value. Users already at the target, or whose options lack both Unknown and
        /// Manual, are skipped. The local flag changes later, through the NegativeBalanceEnabled
        /// profile event.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "AllowTimeCredit", Resource = "Sale")]
        private async void OnSetNegativeBalance(object param)
        {
            var selectedItem = SelectedItem;
            var allow = !selectedItem.NegativeBalanceEnabled;
            var selectedItems = SelectedItems;
            try
            {
                var selectedUsers = selectedItems.Where(a => a.NegativeBalanceEnabled != allow && (a.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unknown) || a.CreditLimitOptions.HasFlag(CreditLimitOptionType.Manual)));

                foreach (var user in selectedUsers)
                {
                    await CurrentService.UserNegativeBalanceEnableAsync(user.Id, allow);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Check-in uses the same rule as check-out: exactly one selected user who is not deleted.
        /// </summary>
        private bool OnCanCheckInCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }
            if (SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        private async void OnCheckInCommand(object param)
        {
            try
            {
                await UserHelper.AssetCheckIn(SelectedUserId.Value);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanCheckOutCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }
            if (SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        private async void OnCheckOutCommand(object param)
        {
            await UserHelper.AssetCheckOut(SelectedUserId.Value);
        }

        /// <summary>
        /// Billing options can be set for any selection whose primary user exists and is not
        /// deleted.
        /// </summary>
        private bool OnCanSetBillingOptions(object param)
        {
            var user = SelectedItem;
            if (user == null)
            {
                return false;
            }
            if (user.IsDeleted)
            {
                return false;
            }
            return true;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "ModifyBillingOptions", Resource = "Sale")]
        private async void OnSetBillingOptions(object param)
        {
            var user = SelectedItem;
            if (user == null)
            {
                return;
            }
            if (user.IsDeleted)
            {
                return;
            }
            var selectedItems = SelectedItems;
            // The primary user and the ids of all selected users go to UsersBillingOptionsSet
            // together.
            await UserHelper.UsersBillingOptionsSet(user, selectedItems.Select(a => a.Id));
        }

        /// <summary>
        /// Requires one selected user who is not deleted and a non-null parameter, which every
        /// submenu child built in ProcessSelectedUserBinders carries.
        /// </summary>
        private bool OnCanWaitingLineCommand(object param)
        {
            if (SelectedItems.Count() != 1 || SelectedItem.IsDeleted)
            {
                return false;
            }
            return param != null;
        }

        /// <summary>
        /// Removal asks for confirmation naming the host group. Adding is refused with a warning
        /// when the user is already logged in on a host of the same group. Waiting-line errors are
        /// shown through their localized error code, and other errors are traced. The submenu is
        /// rebuilt in finally, so the check marks follow the outcome.
        /// </summary>
        private async void OnWaitingLineCommand(object param)
        {
            if (param is WaitingLineParameters wlparam)
            {
                try
                {
                    var hostgroup = HostGroupLocator.TryGetViewModel(wlparam.HostGroupId);
                    if (hostgroup == null)
                    {
                        return;
                    }

                    if (wlparam.EntryId != null) // remove
                    {
                        var msg = Loc("MESSAGE_CONFIRM_WAITING_LINE_REMOVE");
                        msg = string.Format(msg, hostgroup.Name);

                        if (await MessageService.ShowWarningMessageAsync(msg, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        {
                            return;
                        }

                        await this.WaitingLineModule.WaitingLineRemoveUserAsync(wlparam.UserId, wlparam.HostGroupId);
                    }

                    else // add
                    {
                        var user = TryGetViewModel(wlparam.UserId);

                        if (user == null)
                        {
                            return;
                        }

                        // A logged-in user is refused only for the group of their current host;
                        // other groups still accept them.
                        if (user.IsUserLoggedIn)
                        {
                            if (user.Host?.HostGroupId == wlparam.HostGroupId)
                            {
                                var msg = Loc("WARNING_WAITING_LINE_USER_ALREADY_LOGGED_IN");
                                await MessageService.ShowWarningMessageAsync(msg);
                                return;
                            }
                        }

                        await this.WaitingLineModule.WaitingLineAddUserAsync(wlparam.UserId, wlparam.HostGroupId);
                    }
                }
                catch (WaitingLineException ex)
                {
                    string msg = LocalizationService.Loc(ex.ErrorCode);
                    await MessageService.ShowErrorMessageAsync(msg);
                }
                catch (Exception ex)
                {
                    this.TraceException(ex);
                }
                finally
                {
                    this.ProcessSelectedUserBinders();
                }
            }
        }

        #endregion

        #region IUserMemberViewModelLocator

        /// <summary>
        /// These group locator members build new UserGroupViewModel instances from the lookup on
        /// each call. They are separate from the instances held in UserGroups.
        /// </summary>
        IEnumerable<UserGroupViewModel> IViewModelLocator<UserGroupViewModel>.EnumerableSource
        {
            get
            {
                return UserGroupLookup.Values.Select(x => new UserGroupViewModel(x));
            }
        }

        UserGroupViewModel IViewModelLocator<UserGroupViewModel>.TryGetViewModel(int itemId)
        {
            return new UserGroupViewModel(UserGroupLookup[itemId]);
        }

        IEnumerable<UserGroupViewModel> IViewModelLocator<UserGroupViewModel>.Get()
        {
            return UserGroupLookup.Values.Select(x => new UserGroupViewModel(x));
        }

        /// <summary>
        /// These explicit interface members forward to the public TryGetViewModel and Get below.
        /// </summary>
        IUserMemberViewModel IViewModelLocator<IUserMemberViewModel>.TryGetViewModel(int itemId)
        {
            return TryGetViewModel(itemId);
        }

        IEnumerable<IUserMemberViewModel> IViewModelLocator<IUserMemberViewModel>.Get()
        {
            return Get();
        }

        /// <summary>
        /// Returns the live Users collection itself, unlike Get, which returns a copy.
        /// </summary>
        public IEnumerable<IUserMemberViewModel> EnumerableSource
        {
            get
            {
                return Users;
            }
        }

        IList<UserMemberViewModel> IViewModelLocatorList<UserMemberViewModel>.ListSource
        {
            get
            {
                return Users;
            }
        }

        IEnumerable<UserMemberViewModel> IViewModelLocator<UserMemberViewModel>.EnumerableSource
        {
            get
            {
                return Users;
            }
        }

        UserMemberViewModel IViewModelLocator<UserMemberViewModel>.TryGetViewModel(int itemId)
        {
            return TryGetViewModel(itemId);
        }

        IEnumerable<UserMemberViewModel> IViewModelLocator<UserMemberViewModel>.Get()
        {
            return Get();
        }

        /// <summary>
        /// Takes the base DEFAULT_OP_LOCK before the user lock. Other code that holds both must
        /// take them in the same order to avoid deadlock. Returns null for an unknown id.
        /// </summary>
        public UserMemberViewModel TryGetViewModel(int itemId)
        {
            UserMemberViewModel user = null;

            lock (DEFAULT_OP_LOCK)
            {
                lock (USER_COLLECTION_LOCK)
                {
                    UsersLookup.TryGetValue(itemId, out user);
                }
            }

            return user;
        }

        /// <summary>
        /// Returns an array copy, so callers can enumerate it without holding the lock while Users
        /// keeps changing.
        /// </summary>
        public IEnumerable<UserMemberViewModel> Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                lock (USER_COLLECTION_LOCK)
                {
                    return UsersLookup.Values.ToArray();
                }
            }
        }

        /// <summary>
        /// Case-insensitive name match against every loaded user except the one whose UserId equals
        /// excludedUser, so an edited user can keep their own name. Blank names throw.
        /// </summary>
        public bool UserExists(string userName, int excludedUser)
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                throw new ArgumentNullException("userName");
            }

            lock (USER_COLLECTION_LOCK)
            {
                return UsersLookup.Values.Any(x => x.UserId != excludedUser && string.Compare(x.UserName, userName, true) == 0);
            }
        }

        /// <summary>
        /// Case-insensitive email match with the same exclusion rule. Users with no email do not
        /// match a non-empty argument. A blank argument throws.
        /// </summary>
        public bool UserEmailExists(string email, int excludedUser)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException("email");
            }

            lock (USER_COLLECTION_LOCK)
            {
                return UsersLookup.Values.Any(x => x.UserId != excludedUser && string.Compare(x.Email, email, true) == 0);
            }
        }

        /// <summary>
        /// Returns the first user whose stored UID, after trimming, equals the argument exactly and
        /// case-sensitively. Users without a card are skipped. A blank argument throws.
        /// </summary>
        public UserMemberViewModel UserBySmartCard(string smartCardUID)
        {
            if (string.IsNullOrWhiteSpace(smartCardUID))
            {
                throw new ArgumentNullException("smartCardUID");
            }

            lock (USER_COLLECTION_LOCK)
            {
                return UsersLookup.Values.FirstOrDefault(x => x.SmartCardUID != null && x.SmartCardUID.Trim() == smartCardUID);
            }
        }
        #endregion

        #region IUserModuleSelectionProvider

        public event EventHandler<SelectedChangeEventArgs<IUserMemberViewModel>> SelectedChanged;
        IUserMemberViewModel ISingleGetSelectionProvider<IUserMemberViewModel>.SelectedItem
        {
            get
            {
                return SelectedItem;
            }
        }

        /// <summary>
        /// Null when nothing is selected. Handlers that read .Value rely on their can-execute test
        /// having required a selection.
        /// </summary>
        public int? SelectedUserId
        {
            get
            {
                return SelectedItem?.Id;
            }

        }

        /// <summary>
        /// Null when nothing is selected; otherwise tells whether the state has the LoggedIn flag.
        /// IsSelectedLoggedOut is its negation, with the same null case.
        /// </summary>
        public bool? IsSelectedLoggedIn
        {
            get
            {
                var item = SelectedItem;
                return item?.State.HasFlag(LoginState.LoggedIn);
            }
        }

        public bool? IsSelectedLoggedOut
        {
            get
            {
                var item = SelectedItem;
                if (item == null)
                {
                    return null;
                }
                return !item.State.HasFlag(LoginState.LoggedIn);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Runs on a timer thread every second. TryEnter skips the tick when the user lock is busy
        /// instead of blocking. The stopwatch is not restarted in that case, so the next tick adds
        /// the missed time. Example: a skipped tick followed by one about 2 s later adds 2.0
        /// seconds to the SessionActiveSpan of every user whose session state includes Active.
        /// </summary>
        private void OnUpdateSessionsCallBack(object state)
        {
            if (Monitor.TryEnter(USER_COLLECTION_LOCK))
            {
                try
                {
                    var sessionsTimeSpan = SESSION_STOPWATCH.Elapsed;
                    SESSION_STOPWATCH.Restart();

                    UsersLookup.Values.Where(x => x.SessionState.HasFlag(SessionState.Active)).ToList().ForEach(user =>
                    {
                        user.SessionActiveSpan += sessionsTimeSpan.TotalSeconds;
                    });
                }
                catch (Exception e)
                {
                    this.TraceException(e);
                }
                finally
                {
                    Monitor.Exit(USER_COLLECTION_LOCK);
                }
            }
        }
        #endregion
    }
}
