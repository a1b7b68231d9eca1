/*
 * Keeps a side-panel list of users whose sessions changed to Reserved, and lets an operator pay
 * off, edit, check assets in for, or dismiss each entry, with an optional sound on each new entry.
 * Server events drive the list: a Reserved session adds an entry through AddUser unless the user
 * is suppressed, while session end, balance close, profile deletion and disconnection remove
 * entries. Initialize must run before any entry is added, because each entry receives the four
 * command objects it creates. One semaphore limits sound playback to one sound at a time.
 */
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using IntegrationLib;
using Manager.ViewModels;
using Manager.Views;
using ServerService;
using SharedLib;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.IO;
using System.Linq;
using System.Media;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

namespace Manager.Modules
{
    [Export]
    [Export(typeof(IManagerSideModule))]
    [PluginMetadata(Name = "MODULE_USER_LOGOUTS", Description = "MODULE_USER_LOGOUTS")]
    public class UserLogoutsModule : ManagerSideModuleBase
    {
        [Import]
        public UserLogoutsViewModel ViewModel { get; set; }
        [Import]
        private IUserViewModelLocator UserLocator { get; set; }
        [Import]
        private IHostViewModelLocator HostLocator { get; set; }
        [Import]
        private Lazy<SharedFunctionsModule> SharedFunctions { get; set; }

        /// <summary>
        /// Created in Initialize and copied into every entry; before that they are null.
        /// </summary>
        IExecutionChangedAwareCommand payCommand;
        IExecutionChangedAwareCommand editCommand;
        IExecutionChangedAwareCommand dismissCommand;
        IExecutionChangedAwareCommand checkInCommand;

        /// <summary>
        /// Edit acts on the selected item rather than the parameter, so it is enabled only with
        /// exactly one row selected.
        /// </summary>
        bool OnCanEditCommand(object param)
        {
            return ViewModel.IsSingleSelected;
        }

        async void OnEditCommand(object param)
        {
            var user = ViewModel.SelectedItem;

            try
            {
                await SharedFunctions.Value.UserEditAsync(user.UserId, false);
            }
            catch (Exception ex)
            {
                // A failure from the edit call is shown to the operator instead of leaving the
                // async void handler.
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Pay and dismiss act on the row passed as parameter, so they are enabled for any entry
        /// object whatever the selection.
        /// </summary>
        bool OnCanPayCommand(object param)
        {
            return param is UserLogoutViewModel;
        }

        /// <summary>
        /// The permission attribute demands the Sale resource claim for any operation.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        async void OnPayCommand(object param)
        {
            var user = param as UserLogoutViewModel;

            if (user != null)
            {
                try
                {
                    var success = await SharedFunctions.Value.UserCloseBalanceAsync(user.UserId);

                    // The entry stays in the list when closing the balance reports false, so the
                    // operator can try again.
                    if (success)
                    {
                        ViewModel.Remove(user);
                    }
                }
                catch (DepositException dex)
                {
                    // Deposit and fiscal printer failures get dedicated messages; any other
                    // exception falls to the generic dialog.
                    await UserFriendlyErrors.ShowDepositError(this.MessageService, this.LocalizationService, dex);
                }
                catch (FiscalPrinterException fex)
                {
                    await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, fex);
                }
                catch (Exception ex)
                {
                    await MessageService.ShowExceptionMessageAsync(ex);
                }
            }
        }

        bool OnCanDismissCommand(object param)
        {
            return param is UserLogoutViewModel;
        }

        /// <summary>
        /// Dismiss only removes the row locally; no server call is made.
        /// </summary>
        void OnDismissCommand(object param)
        {
            UserLogoutViewModel user = param as UserLogoutViewModel;

            if (user != null)
            {
                ViewModel.Remove(user);
            }
        }

        /// <summary>
        /// Check-in is always enabled and works on the selected item, not the parameter.
        /// </summary>
        bool OnCanCheckInCommand(object param)
        {
            return true;
        }

        async void OnCheckInCommand(object param)
        {
            UserLogoutViewModel user = ViewModel.SelectedItem;

            try
            {
                await SharedFunctions.Value.AssetCheckIn(user.UserId);
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Removes every entry for the user; matches are copied with ToList first because removing
        /// from Items while enumerating it would throw.
        /// </summary>
        void RemoveUser(int userId)
        {
            foreach (UserLogoutViewModel user in ViewModel.Items
                .Where(x => x.UserId == userId).ToList())
            {
                ViewModel.Remove(user);
            }
        }

        /// <summary>
        /// Builds an entry only when the user locator knows the user; an unknown host just leaves
        /// Host null. Sounds: a guest with balance -2 hears the guest sound when it is enabled and
        /// its balance option is Any or not; a guest with balance 0 hears it only when the option
        /// is Any. Members follow the same rule with the member settings.
        /// </summary>
        async Task AddUser(int userId, int hostId, int slot)
        {
            var userView = UserLocator.TryGetViewModel(userId);
            var hostView = HostLocator.TryGetViewModel(hostId);

            /* HostView is intentionally not checked here.  We will allow a 
             * logout entry to be created even if the host for some reason is 
             * not in the application. */
            if (userView != null)
            {
                var user = new UserLogoutViewModel()
                {
                    UserId = userView.Id,

                    User = userView,
                    Host = hostView,
                    Slot = slot,
                    Time = DateTime.Now,
                    PayCommand = payCommand,
                    EditCommand = editCommand,
                    DismissCommand = dismissCommand,
                    CheckInCommand = checkInCommand
                };

                ViewModel.Add(user);

                // A null configuration skips both sound checks but keeps the new entry.
                var config = this.ConfigurationService.GetConfiguration();

                if (config != null)
                {
                    if ((config.Notifications?.GuestLogoutSoundEnabled ?? false) &&
                        userView.IsGuest &&
                        (config.Notifications?.GuestLogoutSoundBalance == SoundNotificationBalanceOptions.Any ||
                         (userView as UserGuestViewModel).Balance < 0))
                    {
                        await this.TryNotifyOfLogoutAsync(config.Notifications.GuestLogoutSoundFile);
                    }

                    if ((config.Notifications?.MemberLogoutSoundEnabled ?? false) &&
                        !userView.IsGuest &&
                        (config.Notifications?.MemberLogoutSoundBalance == SoundNotificationBalanceOptions.Any ||
                         (userView as UserMemberViewModel).Balance < 0))
                    {
                        await this.TryNotifyOfLogoutAsync(config.Notifications.MemberLogoutSoundFile);
                    }
                }
            }
        }

        /// <summary>
        /// Users in this set get no entry when their session becomes Reserved; every access takes
        /// SUPRESS_LOCK.
        /// </summary>
        HashSet<int> supressedUsers = new HashSet<int>();
        readonly object SUPRESS_LOCK = new object();

        /// <summary>
        /// One-slot semaphore: at most one logout sound plays at a time.
        /// </summary>
        SemaphoreSlim playLock = new SemaphoreSlim(1, 1);

        public bool IsSupressed(int userId)
        {
            lock (SUPRESS_LOCK)
            {
                return supressedUsers.Contains(userId);
            }
        }

        /// <summary>
        /// Returns true only if the user was not already suppressed; Unsupress likewise returns
        /// true only if the user was present.
        /// </summary>
        public bool Supress(int userId)
        {
            lock (SUPRESS_LOCK)
            {
                return supressedUsers.Add(userId);
            }
        }

        public bool Unsupress(int userId)
        {
            lock (SUPRESS_LOCK)
            {
                return supressedUsers.Remove(userId);
            }
        }

        /// <summary>
        /// Plays the given file, falling back to Alarm03.wav in the Windows Media folder when the
        /// setting is blank; every exception is traced and none reaches AddUser.
        /// </summary>
        private async Task TryNotifyOfLogoutAsync(string soundFile)
        {
            try
            {
                // Yield makes the method hand an incomplete task back to its caller before any
                // file check or playback runs.
                await Task.Yield();

                // A zero timeout takes the slot without waiting: if another sound is playing, this
                // notification is dropped rather than queued, and Release is not reached.
                if (await playLock.WaitAsync(TimeSpan.Zero))
                {
                    try
                    {
                        var filePath = soundFile;

                        if (string.IsNullOrWhiteSpace(filePath))
                        {
                            filePath = Path.Combine(
                                Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.Windows),
                                    "Media"),
                                "Alarm03.wav");
                        }

                        // A path that does not exist plays nothing and raises no error.
                        if (!string.IsNullOrWhiteSpace(filePath) &&
                            File.Exists(filePath))
                        {
                            try
                            {
                                using (var player = new SoundPlayer())
                                {
                                    player.SoundLocation = filePath;
                                    // PlaySync blocks until the sound ends, so the semaphore stays
                                    // held for the whole playback.
                                    player.PlaySync();
                                }
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // Released only on the path where WaitAsync succeeded, so the count never
                        // rises above one.
                        this.playLock.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }

        #region ISideModule implementation

        public override object View
        {
            get { return ViewModel.View; }
        }
        public override string HeaderTemplate
        {
            get { return "_USER_LOGOUTS_HEADER_TEMPLATE"; }
        }

        #endregion ISideModule implementation

        #region PluginBase implementation

        /// <summary>
        /// Commands must exist before any entry is built, since AddUser copies these references
        /// into each entry.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            payCommand = new ClaimAwareCommand<object, object>(OnCanPayCommand, OnPayCommand);
            editCommand = new ClaimAwareCommand<object, object>(OnCanEditCommand, OnEditCommand);
            dismissCommand = new ClaimAwareCommand<object, object>(OnCanDismissCommand, OnDismissCommand);
            checkInCommand = new ClaimAwareCommand<object, object>(OnCanCheckInCommand, OnCheckInCommand);

            ViewModel.EditCommand = editCommand;
            // Newest entries first by Time.
            ViewModel.ItemsView.SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));

            //this need to be here *after* the SortDescription
            ViewModel.LiveShapingView.LiveSortingProperties.Add("Time");
            ViewModel.LiveShapingView.IsLiveSorting = true;
        }

        #endregion PluginBase implementation

        #region EventHandlers

        protected override void OnUserProfileChange(object sender, UserProfileChangeEventArgs e)
        {
            base.OnUserProfileChange(sender, e);

            // A deleted user's entries are dropped.
            if (e.Type == UserChangeType.Delete)
            {
                RemoveUser(e.UserId);
            }
        }

        protected override void OnUserBalanceChangeCompleted(object sender, UserBalanceEventArgs e)
        {
            base.OnUserBalanceChangeCompleted(sender, e);
        }

        protected override void OnUserBalanceClose(object sender, UserBalanceCloseEventArgs e)
        {
            base.OnUserBalanceClose(sender, e);
            // Once a balance is closed, by this module's pay command or elsewhere, the user's
            // entries leave the list.
            RemoveUser(e.UserId);
        }

        protected override void OnServiceConnectionStateChanged(object sender, SharedLib.Dispatcher.DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);

            // Losing the server connection clears the whole list; a failure while clearing is
            // traced, not shown.
            if (!e.IsConnected)
            {
                try
                {
                    ViewModel.Reset();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
            }
        }

        /// <summary>
        /// Any state carrying the End flag removes the user's entries; only a state exactly equal
        /// to Reserved adds one, so Reserved combined with other flags adds nothing. Suppressed
        /// users are skipped before AddUser.
        /// </summary>
        protected override async void OnUserSessionChangeCompleted(object sender, UserSessionChangedEventArgs e)
        {
            base.OnUserSessionChangeCompleted(sender, e);

            if (e.State.HasFlag(SessionState.End))
            {
                RemoveUser(e.UserId);
            }
            else if (e.State == SessionState.Reserved)
            {
                if (IsSupressed(e.UserId))
                {
                    return;
                }

                await AddUser(e.UserId, e.HostId, e.Slot);
            }
        }

        #endregion EventHandlers
    }
}
