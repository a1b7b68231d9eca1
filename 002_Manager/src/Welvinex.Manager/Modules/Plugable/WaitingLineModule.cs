/*
 * Keeps a local mirror of the server's waiting-line entries and offers commands to add users to a
 * line, reorder entries, remove users from lines and log queued users in. Entries live in two
 * places: ENTRY_STORE, a concurrent dictionary keyed by entry id, and ENTRY_OBSERVABLE, which the
 * views bind to. Adds and removals normally go through the *WithLock helpers while MODIFY_LOCK is
 * held, so both containers change together. Initialize wires menus, commands and the group filter
 * into the view model, and Start runs a one-second timer that refreshes each entry's wait time.
 * EnumerateAsync loads host groups and the initial entries, after which server pushes in
 * OnWaitingLineChange and the command handlers keep the mirror current.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IdentityModel.Services;
using System.Linq;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;

using IntegrationLib;

using Manager.Services;
using Manager.ViewModels;
using Manager.Views;

using ServerService;

using SharedLib;

namespace Manager.Modules {
    /// <summary>
    /// Provides management model of the <see cref="WaitingLine"/>.
    /// </summary>
    [PluginMetadata("MODULE_WAITING_LINE",
            "1",
            Description = "MODULE_WAITING_LINE_DESCRIPTION",
            IconResource = "appbar_group")]
    [ExportMetadata("DisplayOrder", 3)]
    [Export]
    [Export(typeof(IManagerPlugableModule))]
    [Export(typeof(SharedLib.ViewModels.IViewModelLocatorList<
            WaitingLineEntryViewModel>))]
    [ClaimsPrincipalPermission(SecurityAction.Assert, Operation = "*",
            Resource = "WaitingLines")]
    public class WaitingLineModule : PlugableModuleBase, IInitEnumerator, SharedLib.ViewModels.IViewModelLocatorList<
            WaitingLineEntryViewModel>, Services.IRFIDReceiver {
        /// <summary>
        /// The dictionary of merged entries with fast oberservabilty
        /// </summary>
        private readonly ConcurrentDictionary<int, WaitingLineEntryViewModel> ENTRY_STORE =
                new ConcurrentDictionary<int, WaitingLineEntryViewModel>();
        /// <summary>
        /// The observable collection of merged entries
        /// </summary>
        private readonly ObservableCollection<WaitingLineEntryViewModel> ENTRY_OBSERVABLE =
                new ObservableCollection<WaitingLineEntryViewModel>();
        /// <summary>
        /// The lock
        /// </summary>
        private readonly object COLLECTION_LOCK = new object();
        /// <summary>
        /// The modify lock
        /// </summary>
        private readonly SemaphoreSlim MODIFY_LOCK = new SemaphoreSlim(1, 1);
        /// <summary>
        /// The remove binder
        /// </summary>
        private SharedLib.ViewModels.IMenuItemViewModel REMOVE_BINDER;
        /// <summary>
        /// The update timer
        /// </summary>
        private Timer UPDATE_TIMER;
        /// <summary>
        /// The main stopwatch
        /// </summary>
        private System.Diagnostics.Stopwatch STOP_WATCH;

        /// <summary>
        /// The waiting lines changed
        /// </summary>
        public event EventHandler<EventArgs> WaitingLinesChanged;

        /// <summary>
        /// Gets or sets the primary main view model.
        /// </summary>
        /// <value>
        /// The primary main view model.
        /// </value>
        [Import]
        private WaitingLineViewModel Model { get; set; }


        /// <summary>
        /// Gets or sets the user locator.
        /// </summary>
        /// <value>
        /// The user locator.
        /// </value>
        [Import]
        private IUserViewModelLocator UserLocator { get; set; }


        /// <summary>
        /// Gets or sets the side view of this modul to use.
        /// </summary>
        /// <value>
        /// The side view.
        /// </value>
        [Import(typeof(WaitingLineSideView))]
        public override FrameworkElement SideView {
            get {
                return base.SideView;
            }
            protected set {
                base.SideView = value;
            }
        }

        /// <summary>
        /// Gets or sets the main view of this modul.
        /// </summary>
        /// <value>
        /// The main view.
        /// </value>
        [Import(typeof(WaitingLineMainView))]
        public override FrameworkElement MainView {
            get {
                return base.MainView;
            }
            protected set {
                base.MainView = value;
            }
        }

        /// <summary>
        /// Gets or sets the user helper.
        /// </summary>
        /// <value>
        /// The user helper.
        /// </value>
        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            // WPF bindings may read ENTRY_OBSERVABLE while another thread changes it, as long as
            // writers take COLLECTION_LOCK; the AccessCollection calls with writeAccess true in
            // this class do that through the lock registered here.
            BindingOperations.EnableCollectionSynchronization(ENTRY_OBSERVABLE, COLLECTION_LOCK);

            MenuService.CreateMenuArea(KnownMenuArea.WaitingLine);
            MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_ADD_USER,
                    Loc("WAITING_LINE_ADD_USER"), false, "appbar_user_add", OnCanAddUserCommand,
                            OnAddUserCommand);
            // The login menu item is kept so its command can be handed to the view model below,
            // letting the menu and the view share one command object and one can-execute state.
            var LOGIN_MENU = MenuService.CreateMenu(KnownMenuArea.WaitingLine,
                    KnownMenuItem.WAITING_LINE_LOGIN,
                    Loc("WAITING_LINE_LOGIN"), false, "appbar_people_arrow_right", OnCanLoginCommand,
                            OnLoginCommand);
            MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_MOVE_TOP,
                    Loc("WAITING_LINE_MOVE_TO_TOP"), false, "appbar_inbox_out", OnCanMoveToTopCommand,
                            OnMoveToTopCommand);
            MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_MOVE_UP,
                    Loc("WAITING_LINE_MOVE_UP"), false, "appbar_arrow_up", OnCanMoveUpCommand,
                            OnMoveUpCommand);
            MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_MOVE_DOWN,
                    Loc("WAITING_LINE_MOVE_DOWN"), false, "appbar_arrow_down", OnCanDownCommand,
                            OnMoveDownCommand);
            MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_MOVE_BOTTOM,
                    Loc("WAITING_LINE_MOVE_BOTTOM"), false, "appbar_inbox_in", OnCanMoveBottomCommand,
                            OnMoveBottomCommand);
            // Kept in a field because OnSelectedHostroupChanged later swaps this item's header and
            // CommandParameter between "remove" and "remove all".
            REMOVE_BINDER = MenuService.CreateMenu(KnownMenuArea.WaitingLine, KnownMenuItem.WAITING_LINE_REMOVE,
                    Loc("WAITING_LINE_REMOVE"), false, "appbar_user_delete", OnCanRemoveCommand,
                            OnRemoveCommand);

            // Edit and add commands are built here for the view model; login and remove reuse the
            // menu commands created above.
            Model.EditUserCommand = new SkinInterfaces.SimpleCommand<object, object>(OnCanEditUserCommand, OnUserEditCommand);
            Model.AddUserCommand = new SkinInterfaces.ClaimAwareCommand<object, object>(OnCanAddUserCommand, OnAddUserCommand);
            Model.LoginCommand = LOGIN_MENU.Command;
            Model.RemoveCommand = REMOVE_BINDER.Command;
            Model.Binders = MenuService.GetMenus(KnownMenuArea.WaitingLine);

            // Changing the host group refreshes the filtered view and retitles the remove item;
            // changing the entry selection re-evaluates the command states.
            Model.HostGroups.SelectedChanged += OnSelectedHostroupChanged;
            Model.SelectedChanged += OnSelectedWaitingLineChanged;

            // The view model shows the live observable collection, narrowed by OnFilter to the
            // selected host group.
            Model.Items = ENTRY_OBSERVABLE;
            Model.ItemsView.Filter = OnFilter;

            // Both views share the one view model, so selection and filters are the same in each.
            MainView.DataContext = Model;
            SideView.DataContext = Model;
        }

        public override void Start() {
            base.Start();

            // The stopwatch is created on the first Start and reused by later Start/Stop cycles;
            // Restart zeroes it each time.
            STOP_WATCH = STOP_WATCH ?? new System.Diagnostics.Stopwatch();
            STOP_WATCH.Restart();
            // Disposing the previous timer keeps a second Start call from leaving two timers
            // ticking.
            UPDATE_TIMER?.Dispose();
            // The first tick comes after 1000 ms and then every 1000 ms; callbacks run on
            // thread-pool threads, not the UI thread.
            UPDATE_TIMER = new Timer(OnUpdateTimerTick, null, 1000, 1000);
        }

        public override void Stop() {
            base.Stop();

            // The timer is disposed but the field keeps the object; the Dispose call in the next
            // Start is harmless on an already disposed timer.
            STOP_WATCH?.Stop();
            UPDATE_TIMER?.Dispose();
        }
        #region CanExecute Delegates
        /// <summary>
        /// Returns a flag indicating whether <see cref="OnAddUserCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanAddUserCommand(object param) {
            // Always returns true; neither the selection nor any claim is checked here.
            return true;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnLoginCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanLoginCommand(object param) {
            // Only the UsersLogIn claim is checked; no selection is required, so OnLoginCommand
            // itself returns when there is nothing to act on.
            if(!HasClaim(WelvinexClaimTypes.UsersLogIn)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnMoveToTopCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanMoveToTopCommand(object param) {
            // Any non-empty selection enables this, but OnMoveToTopCommand acts only on
            // Model.SelectedItem.
            return Model.IsItemsSelected;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnMoveUpCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanMoveUpCommand(object param) {
            // Stepping up needs exactly one selected entry because the new position comes from
            // that entry's own Position.
            return Model.IsSingleSelected;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnMoveDownCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanDownCommand(object param) {
            // Requires exactly one selected entry, like moving up.
            return Model.IsSingleSelected;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnMoveBottomCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanMoveBottomCommand(object param) {
            // Requires exactly one selected entry; the target is the largest position in that
            // entry's host group.
            return Model.IsSingleSelected;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnRemoveCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanRemoveCommand(object param) {
            // Remove acts on every selected entry, so any non-empty selection enables it.
            return Model.IsItemsSelected;
        }

        /// <summary>
        /// Returns a flag indicating whether <see cref="OnUserEditCommand(object)"/> can be executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        /// <returns>True or false.</returns>
        private bool OnCanEditUserCommand(object param) {
            // Editing opens a single user, so exactly one entry must be selected.
            return Model.IsSingleSelected;
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// Called when the add user command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnAddUserCommand(object param) {
            try {
                // The export is obtained outside the inner try so that finally can always release
                // it; a failure in GetExport itself reaches the outer catch.
                Lazy<FindUserViewModel> EXPORT = CompositionService.GetExport<FindUserViewModel>();
                try {
                    // The target group is read before the dialog opens; null means the "All" item
                    // is selected and the server picks the line.
                    int? TARGET_WAITING_LINE = Model.HostGroups.SelectedHostGroupId;

                    FindUserViewModel VIEWMODEL = EXPORT.Value;
                    VIEWMODEL.Title = Loc("HEADER_WAITING_LINE_ADD");

                    // While this flag is set, HandleRFIDScannerServiceScan reports RFID scans as
                    // handled.
                    findUserViewModelIsVisible = true;
                    // ShowDialog returns a nullable bool, and only an explicit true goes on; false
                    // or null leaves the line unchanged.
                    if(VIEWMODEL.ShowDialog() == true) {
                        var SELECTED_USER = VIEWMODEL.SelectedItem;
                        if(SELECTED_USER == null) {
                            return;
                        }

                        // With a group selected this blocks users already logged in on a host of
                        // that group; with no group (null) it also matches a logged-in user whose
                        // Host or HostGroupId is null.
                        if(SELECTED_USER.IsUserLoggedIn && SELECTED_USER.Host?.HostGroupId == TARGET_WAITING_LINE) {
                            string ERROR_MESSAGE = Loc("WARNING_WAITING_LINE_USER_ALREADY_LOGGED_IN");
                            await MessageService.ShowWarningMessageAsync(ERROR_MESSAGE);

                            return;
                        }

                        if(TARGET_WAITING_LINE != null) {
                            // The server decides whether the user's group is barred from the
                            // target host group; if it is, nothing is added.
                            if(await CurrentService.UserGroupHostDisallowedGetAsync(SELECTED_USER.GroupId, TARGET_WAITING_LINE.Value)) {
                                string ERROR_MESSAGE = Loc("WAITING_LINE_ERROR_DISALLOWED_HOST_GROUP");
                                await MessageService.ShowWarningMessageAsync(ERROR_MESSAGE);

                                return;
                            }

                            // The group-specific overload both asks the server and merges the
                            // returned entries into the local store.
                            await WaitingLineAddUserAsync(SELECTED_USER.Id, TARGET_WAITING_LINE.Value);
                        }
                        else {
                            // Without a target group the server-side overload without a group is
                            // used, and the returned entries are merged the same way.
                            await WaitingLineAddUserAsync(SELECTED_USER.Id);
                        }
                    }
                }
                catch(WaitingLineException EXCEPTION) {
                    // A WaitingLineException carries an ErrorCode that is used directly as the
                    // localization key for the error shown to the user.
                    string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                    await MessageService.ShowErrorMessageAsync(MESSAGE);
                }
                catch(Exception EXCEPTION) {
                    await MessageService.ShowExceptionMessageAsync(EXCEPTION);
                }
                finally {
                    // The flag is reset and the export released on every path, including the early
                    // returns and the failures.
                    findUserViewModelIsVisible = false;
                    CompositionService.ReleaseExport(EXPORT);
                }
            }
            catch(Exception EXC) {
                // An exception that leaves an async void handler cannot reach the caller and is
                // raised on the synchronization context, so anything that gets this far is only
                // traced.
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the login command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        private async void OnLoginCommand(object param) {
            try {
                int USER_ID;
                int HOST_ID;
                // When the command parameter is an entry, its estimated host is used without
                // asking; an entry with no estimated host does nothing.
                var ENTRY = param as WaitingLineEntryViewModel;
                if(ENTRY != null) {
                    if(ENTRY.EstimatedHostId == null) return;
                    USER_ID = ENTRY.UserId;
                    HOST_ID = ENTRY.EstimatedHostId ?? -1;
                }
                else {
                    // Without an entry parameter, the selected entry supplies the user and a host
                    // picker dialog supplies the host; cancelling or choosing nothing ends the
                    // command.
                    var SELECTED_ENTRY = Model.SelectedItem;
                    if(SELECTED_ENTRY == null) {
                        return;
                    }

                    USER_ID = SELECTED_ENTRY.UserId;
                    var EXPORT = CompositionService.GetExport<FindHostViewModel>();
                    try {
                        var VIEWMODEL = EXPORT.Value;
                        VIEWMODEL.Title = Loc("SELECT_HOST_TITLE");
                        if(VIEWMODEL.ShowDialog() == true) {
                            var SELECTED_HOST = VIEWMODEL.SelectedItem;
                            if(SELECTED_HOST == null) {
                                return;
                            }

                            HOST_ID = SELECTED_HOST.Id;
                        }
                        else {
                            return;
                        }
                    }
                    finally {
                        // The export is released whether the dialog was confirmed, cancelled or
                        // threw.
                        if(EXPORT != null) {
                            CompositionService.ReleaseExport(EXPORT);
                        }
                    }
                }
                // Both paths end here with a user id and a host id; failures are traced by the
                // catch below.
                await UserHelper.UserLoginAsync(USER_ID, HOST_ID);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the move to top command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnMoveToTopCommand(object param) {
            try {
                var SELECTED_ENTRY = Model.SelectedItem;
                if(SELECTED_ENTRY != null) {
                    // Positions start at 1, so 1 is the head of the line. Position is not set
                    // locally here; it changes when server data is applied again through
                    // AddEntryWithLock.
                    await CurrentService.WaitingLineEntryMoveToAsync(SELECTED_ENTRY.EntryId, 1);
                }
            }
            catch(WaitingLineException EXCEPTION) {
                string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                await MessageService.ShowErrorMessageAsync(MESSAGE);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the move up command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnMoveUpCommand(object param) {
            try {
                var CURRENT_ENTRY = Model.SelectedItem;
                if(CURRENT_ENTRY != null) {
                    // Example: an entry at position 3 moves to 2. An entry at position 1 would get
                    // 0, so the method returns without calling the server.
                    int NEW_POSITION = CURRENT_ENTRY.Position - 1;
                    if(NEW_POSITION <= 0) {
                        return;
                    }

                    await CurrentService.WaitingLineEntryMoveToAsync(CURRENT_ENTRY.EntryId, NEW_POSITION);
                    // Position is set locally only after the server call succeeds, so a quick
                    // second click starts from the new value before any server update arrives.
                    CURRENT_ENTRY.Position = NEW_POSITION;
                }
            }
            catch(WaitingLineException EXCEPTION) {
                string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                await MessageService.ShowErrorMessageAsync(MESSAGE);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the move down command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnMoveDownCommand(object param) {
            try {
                var CURRENT_ENTRY = Model.SelectedItem;
                if(CURRENT_ENTRY != null) {
                    // Find the most bottom position.
                    int BOTTOM_MOST_POSITION = GetBottomMostPosition(CURRENT_ENTRY.HostGroupId);
                    int NEW_POSITION = CURRENT_ENTRY.Position + 1;

                    // Already at the bottom.
                    if(NEW_POSITION > BOTTOM_MOST_POSITION) {
                        return;
                    }

                    await CurrentService.WaitingLineEntryMoveToAsync(CURRENT_ENTRY.EntryId, NEW_POSITION);
                    CURRENT_ENTRY.Position = NEW_POSITION;
                }
            }
            catch(WaitingLineException EXCEPTION) {
                string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                await MessageService.ShowErrorMessageAsync(MESSAGE);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the move to bottom command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnMoveBottomCommand(object param) {
            try {
                var CURRENT_ENTRY = Model.SelectedItem;
                if(CURRENT_ENTRY != null) {
                    // The target is the largest position held in the entry's own host group; an
                    // entry already there is still sent to the server with its current position.
                    int HIGHEST_POSITION = GetBottomMostPosition(CURRENT_ENTRY.HostGroupId);

                    await CurrentService.WaitingLineEntryMoveToAsync(CURRENT_ENTRY.EntryId, HIGHEST_POSITION);
                    CURRENT_ENTRY.Position = HIGHEST_POSITION;
                }
            }
            catch(WaitingLineException EXCEPTION) {
                string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                await MessageService.ShowErrorMessageAsync(MESSAGE);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the remove command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        [ClaimsPrincipalPermission(
                SecurityAction.Demand, Operation = "Manage",
                Resource = "WaitingLines")]
        private async void OnRemoveCommand(object param) {
            // The selection is copied before the awaited confirmation, so changing the selection
            // while the dialog is open does not change what gets removed.
            var REMOVED_ENTRIES = Model.SelectedItems.Select(ENTRY => new {
                ENTRY.UserId,
                ENTRY.EntryId,
                ENTRY.HostGroupId,
                ENTRY.Position
            }).ToList();

            try {
                // The remove menu item passes a bool CommandParameter (true meaning all lines);
                // any other parameter falls back to "all" only when no host group is selected.
                bool? FROM_ALL = param as bool?;
                if(FROM_ALL == null) {
                    FROM_ALL = Model.HostGroups.SelectedHostGroupId == null;
                }

                string MESSAGE_ID = FROM_ALL == true
                    ? "MESSAGE_CONFIRM_WAITING_LINE_REMOVE_ALL"
                    : "MESSAGE_CONFIRM_WAITING_LINE_REMOVE";
                string MESSAGE = Loc(MESSAGE_ID);

                // Only format if we don't remove from all
                if(FROM_ALL != true) {
                    // Only the single-group message is formatted, with the selected group's
                    // display name (or the localized "UNKNOWN") as its argument.
                    MESSAGE = string.Format(
                            MESSAGE,
                            (Model.HostGroups.SelectedItem?.DisplayValue ?? Loc("UNKNOWN")));
                }

                var RESULT = await MessageService.ShowWarningMessageAsync(MESSAGE, ManagerMessageDialogStyle.AffirmativeAndNegative);
                // Only a Negative answer cancels; any other result goes on with the removal.
                if(RESULT == ManagerMessageDialogResult.Negative) {
                    return;
                }

                // One server call is started per snapshot entry and they run concurrently. "All"
                // removes the user from every line; otherwise only the entry's own host group is
                // used. Each call returns the entry ids it removed.
                var REMOVE_TASKS = REMOVED_ENTRIES.Select(async ENTRY => FROM_ALL == true
                    ? await CurrentService.WaitingLineRemoveUserAsync(
                                    ENTRY.UserId)
                    : await CurrentService.WaitingLineRemoveUserAsync(
                                    ENTRY.UserId, ENTRY.HostGroupId)
                ).ToArray();
                // If any call throws, awaiting WhenAll rethrows its exception and none of the
                // returned ids are removed locally.
                var PROCESSED_LINES = await Task.WhenAll(REMOVE_TASKS);
                var PROCESSED_IDS = PROCESSED_LINES.SelectMany(ITEM => ITEM);

                // Ids returned by more than one call are harmless, because RemoveEntryWithLock
                // does nothing for an id that is no longer stored.
                foreach(int ID in PROCESSED_IDS) {
                    RemoveEntry(ID);
                }
            }
            catch(WaitingLineException EXCEPTION) {
                string MESSAGE = LocalizationService.Loc(EXCEPTION.ErrorCode);
                await MessageService.ShowErrorMessageAsync(MESSAGE);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        /// <summary>
        /// Called when the user edit command is executed.
        /// </summary>
        /// <param name="param">The parameter passed to the command.</param>
        private async void OnUserEditCommand(object param) {
            var SELECTED_ENTRY = Model.SelectedItem;
            if(SELECTED_ENTRY == null) {
                return;
            }

            try {
                // Opening the editor is left to SharedFunctionsModule; this handler only supplies
                // the user id.
                await UserHelper.UserEditAsync(SELECTED_ENTRY.UserId);
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }
        #endregion

        #region Logic
        private void AddEntry(WaitingEntryInfo info) {
            if(info == null) {
                throw new ArgumentNullException(nameof(info));
            }
            // MODIFY_LOCK is a one-slot SemaphoreSlim and is not reentrant, so code that already
            // holds it must call AddEntryWithLock directly; calling this instead would block
            // forever. Wait also blocks the calling thread.
            MODIFY_LOCK.Wait();
            try {
                AddEntryWithLock(info);
            }
            catch {
                throw;
            }
            finally {
                MODIFY_LOCK.Release();
            }
        }

        private void AddEntryWithLock(WaitingEntryInfo info) {
            if(info == null) {
                throw new ArgumentNullException(nameof(info));
            }

            // Only Idle entries are added or refreshed. Entries in any other state are neither
            // added nor removed here, so an existing entry keeps its last Idle data.
            if(info.State == WaitingLineState.Idle) {
                // The factory runs only for new ids: it builds the view model, fills it and
                // appends it to the observable collection. FromSource is then applied again to
                // whatever GetOrAdd returns, so existing entries are updated too. Callers hold
                // MODIFY_LOCK, which matters because GetOrAdd may run the factory more than once
                // when calls race, and each run would append to ENTRY_OBSERVABLE.
                ENTRY_STORE.GetOrAdd(info.EntryId, (int key) => {
                    var ENTRY_MODEL = CompositionService.GetExportedValue<WaitingLineEntryViewModel>();
                    ENTRY_MODEL.FromSource(info);
                    // writeAccess true makes the Add run under COLLECTION_LOCK, so bound views on
                    // the UI thread never see a half-made change.
                    BindingOperations.AccessCollection(ENTRY_OBSERVABLE, () => ENTRY_OBSERVABLE.Add(ENTRY_MODEL), true);
                    return ENTRY_MODEL;
                }).FromSource(info);
            }
        }

        private void RemoveEntry(int entryId) {
            // The same non-reentrancy rule as AddEntry applies: callers that already hold the lock
            // use RemoveEntryWithLock.
            MODIFY_LOCK.Wait();
            try {
                RemoveEntryWithLock(entryId);
            }
            catch {
                throw;
            }
            finally {
                MODIFY_LOCK.Release();
            }
        }

        private void RemoveEntryWithLock(int entryId) {
            WaitingLineEntryViewModel ENTRY_MODEL;
            // An unknown id is ignored; the observable entry is removed only when the store
            // actually held it, which keeps both containers the same.
            if(ENTRY_STORE.TryRemove(entryId, out ENTRY_MODEL)) {
                BindingOperations.AccessCollection(ENTRY_OBSERVABLE, () => ENTRY_OBSERVABLE.Remove(ENTRY_MODEL), true);
            }
        }
        /// <summary>
        /// Both public overloads route to one implementation, with a null group meaning the line is
        /// left to the server.
        /// </summary>
        public Task WaitingLineAddUserAsync(int userId) { return WaitingLineAddUserAsyncInternal(userId, null); }

        public Task WaitingLineAddUserAsync(int userId, int hostGroupId) { return WaitingLineAddUserAsyncInternal(userId, hostGroupId); }

        private async Task WaitingLineAddUserAsyncInternal(int userId, int? hostGroupId) {
            IEnumerable<HostGroupWaitingLineEntry> PROCESSED_LINE = Enumerable.Empty<
                    HostGroupWaitingLineEntry>();
            if(hostGroupId != null) {
                // The server returns the entries it created or changed; they are merged into the
                // local store below.
                PROCESSED_LINE = await CurrentService.WaitingLineAddUserAsync(userId, hostGroupId.Value);
            }
            else {
                PROCESSED_LINE = await CurrentService.WaitingLineAddUserAsync(userId);
            }
            // The lock is taken only after the server call, so it is not held across the network
            // await.
            await MODIFY_LOCK.WaitAsync();
            try {
                foreach(var ENTRY in PROCESSED_LINE) {
                    var INFO = new WaitingEntryInfo {
                        CreatedTime = ENTRY.CreatedTime,
                        EntryId = ENTRY.Id,
                        HostGroupId = ENTRY.HostGroupId,
                        IsManualPosition = ENTRY.IsManualPosition,
                        Position = ENTRY.Position,
                        State = ENTRY.State,
                        TimeInLine = ENTRY.TimeInLine,
                        ReadyTime = ENTRY.ReadyTime,
                        UserId = ENTRY.UserId,
                        IsReadyTimedOut = ENTRY.IsReadyTimedOut
                    };
                    AddEntryWithLock(INFO);
                }
            }
            catch(Exception EXC) {
                // Errors while merging are traced and not rethrown, so the caller sees success
                // even if the local merge failed partway.
                TraceException(EXC);
            }
            finally {
                MODIFY_LOCK.Release();
            }
        }

        public async Task WaitingLineRemoveUserAsync(int userId, int hostGroupId) {
            // The server returns the ids of the entries it removed, and each is removed locally
            // under the lock.
            var PROCESSED_LINE = await CurrentService.WaitingLineRemoveUserAsync(userId, hostGroupId);
            await MODIFY_LOCK.WaitAsync();
            try {
                foreach(int ID in PROCESSED_LINE) {
                    RemoveEntryWithLock(ID);
                }
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
            finally {
                MODIFY_LOCK.Release();
            }
        }

        public int GetBottomMostPosition(int hostGroupId) {
            // Example: positions 2, 5 and 3 in the group give 5. DefaultIfEmpty makes a group with
            // no stored entries give 0 instead of throwing.
            return ENTRY_STORE.Values.Where(ENTRY => ENTRY.HostGroupId == hostGroupId)
                    .Select(ITEM => ITEM.Position)
                    .DefaultIfEmpty().Max();
        }

        private void ResetCommands() {
            try {
                // The view model's commands are re-evaluated first, then every menu command in the
                // waiting-line area raises CanExecuteChanged so buttons follow the new selection
                // or claims.
                Model.ResetCommands();

                //Reset all commands.
                MenuService.GetMenus(KnownMenuArea.WaitingLine)
                        .Where(MENU => MENU.Command != null)
                        .Select(MENU => MENU.Command)
                        .ToList()
                        .ForEach(COMMAND => COMMAND.RaiseCanExecuteChanged());
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        private void OnSelectedWaitingLineChanged(object sender, SharedLib.SelectedChangeEventArgs<WaitingLineEntryViewModel> e) {
            // The Is*Selected flags that the can-execute delegates read change with the selection,
            // so every command is re-evaluated.
            ResetCommands();
        }

        private void OnSelectedHostroupChanged(object sender, SharedLib.SelectedChangeEventArgs<WaitingLineHostGroupDisplayViewModel> e) {
            // OnFilter reads the selected group each time it runs, so a group change takes effect
            // in the list only once the item view is refreshed.
            Model.DeferrRefresh();

            if(REMOVE_BINDER != null) {
                // The "All" item built in EnumerateAsync has no Value, so a null value means
                // remove-from-all: the header changes and CommandParameter true goes to
                // OnRemoveCommand.
                if(e.Current?.Value == null) {
                    REMOVE_BINDER.Header = Loc("WAITING_LINE_REMOVE_ALL");
                    REMOVE_BINDER.CommandParameter = true;
                }
                else {
                    REMOVE_BINDER.Header = Loc("WAITING_LINE_REMOVE");
                    REMOVE_BINDER.CommandParameter = false;
                }
            }
        }

        private bool OnFilter(object obj) {
            var ENTRY = obj as WaitingLineEntryViewModel;
            // Non-entry objects are hidden. With no group selected every entry is shown; otherwise
            // only entries of the selected group pass.
            if(ENTRY != null) {
                int? SELECTED_HOST_GROUP = Model.HostGroups.SelectedHostGroupId;
                if(SELECTED_HOST_GROUP == null) {
                    return true;
                }

                return ENTRY.HostGroupId == SELECTED_HOST_GROUP;
            }

            return false;
        }
        #endregion

        #region Update

        private void OnUpdateTimerTick(object o) {
            // The stopwatch is restarted on each tick.
            var TIME_SINCE_LAST_UPDATE = STOP_WATCH.Elapsed;
            STOP_WATCH.Restart();

            // The lock keeps the update loop from running alongside a merge or removal that is
            // changing the store.
            MODIFY_LOCK.Wait();
            try {
                foreach(var ENTRY in ENTRY_STORE.Values) {
                    // WaitTime is the number of seconds since the entry was created, by
                    // InternalDate.Now; an entry created 90 seconds ago shows 90.
                    ENTRY.WaitTime = (InternalDate.Now.Subtract(ENTRY.CreatedTime).TotalSeconds);
                }
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
            finally {
                MODIFY_LOCK.Release();
            }
        }


        #endregion
        public IEnumerable<WaitingLineEntryViewModel> EnumerableSource {
            get {
                // Both properties return the live collection bound to the views, not a copy.
                return ENTRY_OBSERVABLE;
            }
        }

        public System.Collections.Generic.IList<WaitingLineEntryViewModel> ListSource {
            get {
                return ENTRY_OBSERVABLE;
            }
        }

        public WaitingLineEntryViewModel TryGetViewModel(int itemId) {
            WaitingLineEntryViewModel OUT;
            // Returns null when the id is not in the store.
            ENTRY_STORE.TryGetValue(itemId, out OUT);
            return OUT;
        }

        public IEnumerable<WaitingLineEntryViewModel> Get() {
            // ToList returns a snapshot, so callers can enumerate it while the store keeps
            // changing.
            return ENTRY_STORE.Values.ToList();
        }

        protected override async void OnWaitingLineChange(object sender,
                WaitingLineEventArgs e) {
            try {
                // Yield lets the event raiser return first; after ConfigureAwait(false) the rest
                // may run on a thread-pool thread, which is why collection changes still go
                // through AccessCollection.
                await Task.Yield();
                await MODIFY_LOCK.WaitAsync().ConfigureAwait(false);
                try {
                    // ConcurrentDictionary.Values is a snapshot, so CURRENT_SET keeps the entries
                    // from before this merge even after removals below. When the event names a
                    // host group, only that group's entries are reconciled; otherwise all are.
                    var CURRENT_SET = ENTRY_STORE.Values.AsQueryable();
                    if(e.HostGroupId != null) {
                        CURRENT_SET = CURRENT_SET.Where(ENTRY => ENTRY.HostGroupId == e.HostGroupId.Value);
                    }

                    var REMOVED_SET = CURRENT_SET.Select(ENTRY => ENTRY.EntryId);
                    var NEW_SET = e.ActiveEntries
                                    .Select(ENTRY => ENTRY.EntryId);
                    // Example: stored ids 1, 2 and 3 with incoming active ids 2, 3 and 4 remove id
                    // 1; then 2, 3 and 4 are updated or added below.
                    var MERGED_SET = REMOVED_SET.Where(ENTRY_ID => !NEW_SET.Contains(ENTRY_ID));

                    foreach(var ENTRY_ID in MERGED_SET) {
                        RemoveEntryWithLock(ENTRY_ID);
                    }

                    //check who became ready
                    var NON_READY_SET = CURRENT_SET
                                        .Where(ENTRY => ENTRY.EstimatedWaitTime != 0)
                                        .ToDictionary(ENTRY => ENTRY.EntryId, ENTRY => ENTRY.UserId);

                    // ToDictionary throws on duplicate entry ids in ActiveEntries; that ends the
                    // merge, the lock is still released and the outer catch traces it.
                    var READY_SET = e.ActiveEntries
                                .Where(ENTRY => ENTRY.EstimatedWaitTime == 0)
                                .ToDictionary(ENTRY => ENTRY.EntryId, ENTRY => ENTRY.UserId)
                                .Where(KV => NON_READY_SET.ContainsKey(KV.Key))
                                .Select(KV => new { EntryId = KV.Key, UserId = KV.Value })
                                .ToList();


                    foreach(var ENTRY in READY_SET) {
                        TraceMessage($"User {ENTRY.UserId} is now ready");
                    }

                    // Every active entry goes through AddEntryWithLock, which keeps only the Idle
                    // ones.
                    foreach(var ENTRY in e.ActiveEntries) {
                        AddEntryWithLock(ENTRY);
                    }
                }
                catch {
                    throw;
                }
                finally {
                    // The lock is released before WaitingLinesChanged is raised, so handlers can
                    // call methods that take it. The event is raised even when the merge failed,
                    // and handler exceptions are traced separately.
                    MODIFY_LOCK.Release();
                    try {
                        WaitingLinesChanged?.Invoke(this, new EventArgs());
                    }
                    catch(Exception EXC) {
                        TraceException(EXC);
                    }
                }

            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        protected override async void OnEntityEvent(object sender, IEntityEventArgs e) {
            // The base handler runs before the first Yield, so it runs before the event raiser
            // continues.
            base.OnEntityEvent(sender, e);

            await Task.Yield();
            try {
                var HOST_GROUP_ARGS = e as EntityEventArgs<HostGroup>;
                if(HOST_GROUP_ARGS != null) {
                    await Task.Yield();
                    await MODIFY_LOCK.WaitAsync().ConfigureAwait(false);
                    try {
                        // Removed host groups are dropped from the group selector, and every
                        // stored entry belonging to them is removed from both containers.
                        var REMOVED_HOST_GROUPS = HOST_GROUP_ARGS.RemovedItems.Select(HostGroup => HostGroup.Id).ToList();

                        // Remove outdated HostGroupModels
                        var HOST_GROUP_MODELS = Model.HostGroups.Items.Where(HOST_GROUP_MODEL => REMOVED_HOST_GROUPS.Any(HostGroupId => HostGroupId == HOST_GROUP_MODEL.Value)).ToList();
                        Model.HostGroups.RemoveRange(HOST_GROUP_MODELS);

                        // The ids are collected with ToList before anything is removed, so the
                        // loop does not enumerate a query over the store it is changing.
                        foreach(var ENTRY_ID in ENTRY_STORE.Values.Where(Entry => REMOVED_HOST_GROUPS.Any(HostGroupId => Entry.HostGroupId == HostGroupId)).Select(Entry => Entry.EntryId).ToList()) {
                            RemoveEntryWithLock(ENTRY_ID);
                        }
                    }
                    catch(Exception EXC) {
                        TraceException(EXC);
                    }
                    finally {
                        MODIFY_LOCK.Release();
                    }
                }
                else if(e is EntityEventArgs<UserPermission>) {
                    // Permission changes can alter claim checks such as UsersLogIn, so the view
                    // model's commands are re-evaluated.
                    Model.ResetCommands();
                }
            }
            catch(Exception EXC) {
                TraceException(EXC);
            }
        }

        public override void OnSwitchingIn(IManagerPlugableModule previous) {
            base.OnSwitchingIn(previous);
            // Commands are re-evaluated when the module becomes active, so button states match the
            // current selection and claims.
            ResetCommands();
        }

        /// <summary>
        /// Set only by OnAddUserCommand while its find-user dialog is open.
        /// </summary>
        private bool findUserViewModelIsVisible = false;

        public bool HandleRFIDScannerServiceScan(object sender, Manager.RFIDScanEventArgs e) {
            // Returns true only while the find-user dialog is open, and false at all other times.
            if(findUserViewModelIsVisible) {
                return true;
            }

            return false;
        }

        public Task ClearAsync() { return ClearAsync(default(CancellationToken)); }

        public Task ClearAsync(CancellationToken ct) {
            // Both containers are cleared without taking MODIFY_LOCK; the token is not consulted.
            ENTRY_STORE.Clear();
            BindingOperations.AccessCollection(ENTRY_OBSERVABLE, () => ENTRY_OBSERVABLE.Clear(), true);
            return Task.CompletedTask;
        }

        public Task EnumerateAsync() { return EnumerateAsync(default(CancellationToken)); }

        public async Task EnumerateAsync(CancellationToken ct) {
            // Returns without changing anything when the service cannot be called, so existing
            // entries are kept.
            if(!CanCallCurrentService) {
                return;
            }

            // The local mirror is emptied before reloading, so entries missing from the fresh
            // server data do not survive.
            ENTRY_STORE.Clear();
            BindingOperations.AccessCollection(ENTRY_OBSERVABLE, () => ENTRY_OBSERVABLE.Clear(), true);
            var CURRENT_SERVICE = CurrentService;

            var HOST_GROUPS = await CURRENT_SERVICE.HostGroupGetAsync();
            // Initialize host group data
            await Model.HostGroups.ResetAsync();
            var HOST_GROUP_MODELS = HOST_GROUPS.Select(HG => {
                var MODEL = GetExportedValue<WaitingLineHostGroupDisplayViewModel>();
                MODEL.DisplayValue = HG.Name;
                MODEL.Value = HG.Id;
                return MODEL;
            }).ToList();

            // The "All" item gets only a display name; its Value stays unset, which
            // OnSelectedHostroupChanged reads as remove-from-all.
            var ALL_MODEL = GetExportedValue<WaitingLineHostGroupDisplayViewModel>();
            ALL_MODEL.DisplayValue = Loc("ALL");

            // "All" is placed at index 0, ahead of the named host groups.
            HOST_GROUP_MODELS.Insert(0, ALL_MODEL);

            Model.HostGroups.Items = new ObservableCollection<WaitingLineHostGroupDisplayViewModel>(HOST_GROUP_MODELS);

            // Select the FIRST host group
            Model.HostGroups.SelectFirstOrDefault();
            
            // Then we actually add the initial entries
            var ENTRIES = await CURRENT_SERVICE.WaitingLineEntryInfoGetAsync();
            foreach(var WAITING_ENTRY in ENTRIES) {
                // AddEntry takes MODIFY_LOCK for each entry because this method does not hold it;
                // non-Idle entries are skipped as in every merge.
                AddEntry(WAITING_ENTRY);
            }
        }
    }
}
