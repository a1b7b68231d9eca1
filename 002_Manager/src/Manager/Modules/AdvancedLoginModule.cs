/*
 * Runs a per-host login dialog made of numbered slots. Each slot is a SlotViewModel that can log a
 * registered user or a guest in or out, and can open sale, deposit, close-balance or edit popups
 * for the slot's user. Start picks a default guest group, builds one slot per MaximumUsers, shows
 * the dialog and waits on TCS, which Cancel or a successful edit completes. The command handlers
 * share ASYNC_ACTION_LOCK, or hide the dialog with SupressAsync and bring it back with
 * RestoreAsync. Server events and RFID scans refresh slots through UpdateSlot under
 * DEFAULT_OP_LOCK. OnImportsSatisfied must run before Start, because Start copies the command
 * fields into every slot.
 */
using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Manager.Controls;
using Manager.ViewModels;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Manager.Modules
{
    /// <summary>
    /// Non-shared export, so each import gets a fresh module with its own slots, TCS, lock and
    /// popup flag.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AdvancedLoginModule : ModuleBase
    {
        #region Properties

        /// <summary>
        /// Non-shared as well, so the slot list and host held by this view model belong to this
        /// module instance only.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        private AdvancedUserLoginViewModel Model { get; set; }

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }

        [Import]
        private IEntityLocator<HostGroup> HostGroupEntityLocator { get; set; }

        [Import]
        private IUserMemberViewModelLocator UserLocator { get; set; }

        [Import]
        private IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        /// <summary>
        /// Performs the server-side login, guest reservation, sale, deposit, edit and close-balance
        /// calls that the command handlers start.
        /// </summary>
        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        /// <summary>
        /// The dialog that shows Model.ViewCore; it is hidden and shown again around every popup
        /// action.
        /// </summary>
        [Import]
        private ManagerDialog Dialog { get; set; }

        #endregion Properties

        #region Implementation

        // Generic CanExecute for the SlotViewModel based commands.
        // This will check if the passed param is a valid SlotViewModel
        private bool OnCanExecuteGeneric(object param, out SlotViewModel slot)
        {
            // The out parameter must be assigned on every path, so it starts as null before any
            // early return.
            slot = null;
            if (param == null)
                return false;

            // A parameter of any other type becomes null here, so the command is disabled instead
            // of throwing a cast error.
            slot = param as SlotViewModel;
            if (slot == null)
                return false;

            return true;
        }

        /// <summary>
        /// Enabled only for a Guest-mode slot whose selected user already exists as a guest.
        /// Continue resumes that guest account by id rather than reserving a new one.
        /// </summary>
        private bool OnCanContinueCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SlotMode != SlotMode.Guest)
                return false;

            if (slot.SelectedUserId == null)
                return false;

            var user = slot.SelectedItem;
            if (user.IsGuest == false)
            {
                return false;
            }

            return true;
        }

        private async void OnContinueCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            // The type pattern checks for null and unboxes the nullable id in one step, giving a
            // plain int.
            if (slot.SelectedUserId is not int targetUserId)
                return;

            // A zero timeout returns false at once when no permit is free, so a click made while
            // all permits are taken is dropped rather than queued. After Start, up to MaximumUsers
            // actions can hold permits at the same time.
            if (await ASYNC_ACTION_LOCK.WaitAsync(TimeSpan.Zero))
            {
                try
                {
                    // Marks the slot as busy while the server call runs; the finally block clears
                    // it even when the call fails.
                    slot.IsEnumerating = true;

                    await UserHelper.UserLoginAsync(userId: targetUserId,
                    hostId: Model.Host.Id,
                    slot: slot.Number
                    );

                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
                finally
                {
                    // Releasing in finally keeps a failed login from holding a permit for good,
                    // which would leave later clicks silently ignored.
                    ASYNC_ACTION_LOCK.Release();

                    slot.IsEnumerating = false;
                }
            }
        }

        /// <summary>
        /// User mode needs a selected user. Guest mode needs a guest group and no reserved guest,
        /// since a reserved guest is resumed with Continue instead. In either mode, an already
        /// active session disables Login. Example: a Guest slot with group 3 and no reservation is
        /// enabled; the same slot with a reserved guest is not.
        /// </summary>
        private bool OnCanLoginCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId == null && slot.SlotMode == SlotMode.User)
                return false;

            if (slot.SlotMode == SlotMode.Guest)
            {
                if (slot.ReservedGuest != null)
                    return false;

                if (slot.SelectedGuestGroupId == null)
                    return false;
            }

            var user = slot.SelectedItem;
            if (user?.SessionState.HasFlag(SessionState.Active) == true)
                return false;

            return true;
        }

        private async void OnLoginCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            // Host id, user id and slot number are read once into locals, so a server event that
            // changes the slot during the awaits below cannot change which user the login is for.
            var hostId = HostId;
            var targetUserId = slot.SelectedUserId;
            var slotNumber = slot.Number;

            if (slot.SlotMode == SlotMode.User)
            {
                // Only User mode requires an id; a Guest-mode slot reaches the guest branch below
                // with a null id.
                if (slot.SelectedUserId == null) return;//For a Guest slot we can have the SelectedUserId = null.
            }

            if (await ASYNC_ACTION_LOCK.WaitAsync(TimeSpan.Zero))

            {
                try
                {
                    slot.IsEnumerating = true;


                    // A null id means a new guest, created in the slot's selected guest group. The
                    // group is read from the slot at this point, not captured earlier with the
                    // other values.
                    if (targetUserId == null)
                    {
                        // guest login
                        await UserHelper.GuestLoginAsync(hostId, slot.SelectedGuestGroupId, slotNumber);
                    }
                    else
                    {
                        // registered user login
                        await UserHelper.UserLoginAsync(userId: targetUserId.Value,
                            hostId: hostId,
                            slot: slotNumber
                            );
                    }

                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
                finally
                {
                    ASYNC_ACTION_LOCK.Release();

                    slot.IsEnumerating = false;
                }
            }
        }

        /// <summary>
        /// A non-null id is not enough: the selected user must also have an active session. The "!=
        /// true" comparison treats a null SelectedItem as not active.
        /// </summary>
        private bool OnCanLogoutCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId == null)
                return false;

            var user = slot.SelectedItem;
            if (user?.SessionState.HasFlag(SessionState.Active) != true)// In case the parameter passed is coming from a Guest slot
                return false;

            return true;
        }

        private async void OnLogoutCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            if (slot.SelectedUserId is not int targetUserId)
                return;

            if (await ASYNC_ACTION_LOCK.WaitAsync(TimeSpan.Zero))
            {
                try
                {
                    slot.IsEnumerating = true;

                    // Logout goes straight to the server service by user id only; host and slot
                    // are not passed.
                    await CurrentService.UserLogoutAsync(targetUserId);
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
                finally
                {
                    ASYNC_ACTION_LOCK.Release();

                    slot.IsEnumerating = false;
                }
            }
        }

        /// <summary>
        /// Enabled when a user is selected, or when a Guest-mode slot has a group that a guest
        /// could be reserved in. OnSaleCommand then reserves that guest on demand.
        /// </summary>
        private bool OnCanSaleCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId != null)
                return true;

            if (slot.SlotMode == SlotMode.Guest)
            {
                if (slot.SelectedGuestGroupId != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The claims demand requires the current principal to be authorized for any operation on
        /// the Sale resource.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnSaleCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            try
            {
                // save the target user
                int? targetUserId = slot.SelectedUserId;

                // Hides the login dialog so the sale popup can be shown. The finally block
                // restores it on every exit, including the early return after a failed
                // reservation.
                await SupressAsync();


                if (targetUserId is null)//In case of a Guest slot the SelectedUserId of the SlotViewModel is null and therefore we need to call
                //UserGuestReserveAsync to obtain the Guest UserId linked to that slot.
                {
                    // Reserves a guest user for this host, slot and guest group. Any result other
                    // than Ok is shown to the operator and ends the action without a sale.
                    ServerService.GuestReserveResult reserveResult = await UserHelper.UserGuestReserveAsync(HostId, slot.Number, slot.SelectedGuestGroupId);
                    if (reserveResult.Result != SharedLib.UserReserveResult.Ok)
                    {
                        await MessageService.ShowReservationResultAsync(reserveResult.Result);
                        return;
                    }
                    else
                    {
                        targetUserId = reserveResult.UserId;
                    }

                }

                // While this flag is set, RFID scans are ignored, so a scanned card cannot fill a
                // slot behind the open popup.
                userPopupIsVisible = true;

                await UserHelper.UserSale(targetUserId.Value);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                userPopupIsVisible = false;
                await RestoreAsync();
            }
        }

        /// <summary>
        /// Closing a balance needs an existing user id; a Guest-mode slot without a user has
        /// nothing to close.
        /// </summary>
        private bool OnCanCloseCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId == null)
                return false;

            return true;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnCloseCommand(object param)
        {
            try
            {
                if (!OnCanExecuteGeneric(param, out var slot))
                    return;

                if (slot.SelectedUserId is not int targetUserId)
                    return;

                // Unlike sale and deposit, this path does not set userPopupIsVisible, so RFID
                // scans are still handled while the close popup is open.
                await SupressAsync();
                await UserHelper.UserCloseBalanceAsync(targetUserId);
            }
            catch (DepositException ex)
            {
                // Deposit and fiscal-printer failures get localized, operator-friendly messages.
                // These catches must stay ahead of the general Exception catch, or they would
                // never be reached.
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                await RestoreAsync();
            }
        }

        /// <summary>
        /// Same rule as OnCanSaleCommand: a selected user, or a guest group to reserve a guest in.
        /// </summary>
        private bool OnCanDepositCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId != null)
                return true;

            if (slot.SlotMode == SlotMode.Guest)
            {
                if (slot.SelectedGuestGroupId != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both demands must pass: any Sale operation and the specific Deposit operation.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Deposit", Resource = "Sale")]
        private async void OnDepositCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            try
            {
                // save the target user
                int? targetUserId = slot.SelectedUserId;

                await SupressAsync();

                // The guest path deposits to the newly reserved guest and returns early. The
                // finally block still clears the popup flag and restores the dialog.
                if (targetUserId is null)//In case of a Guest slot the SelectedUserId of the SlotViewModel is null and therefore we need to call
                                         //UserGuestReserveAsync to obtain the Guest UserId linked to that slot.
                {
                    ServerService.GuestReserveResult reserveResult = await UserHelper.UserGuestReserveAsync(HostId, slot.Number, slot.SelectedGuestGroupId);
                    if (reserveResult.Result == SharedLib.UserReserveResult.Ok)
                    {
                        userPopupIsVisible = true;
                        await UserHelper.UserDepositAsync(reserveResult.UserId.Value);
                    }
                    else
                    {
                        // A failed reservation only shows its result, and no deposit is attempted.
                        await MessageService.ShowReservationResultAsync(reserveResult.Result);
                    }
                    return;
                }
                userPopupIsVisible = true;
                await UserHelper.UserDepositAsync(targetUserId.Value);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                userPopupIsVisible = false;
                await RestoreAsync();
            }
        }

        /// <summary>
        /// Editing needs an existing user id; guest slots without a user are excluded.
        /// </summary>
        private bool OnCanEditCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return false;

            if (slot.SelectedUserId == null)
                return false;

            return true;
        }

        private async void OnEditCommand(object param)
        {
            if (!OnCanExecuteGeneric(param, out var slot))
                return;

            try
            {
                // save the target user
                if (slot.SelectedUserId is not int targetUserId)
                    return;

                await SupressAsync();

                // A true result completes TCS, which ends Start's wait so the dialog is hidden and
                // the module finishes. A false or null result leaves the dialog open, because the
                // "is true" check rejects both.
                var recharged = await UserHelper.UserEditAsync(userId: targetUserId);
                if (recharged is true)
                {
                    TCS.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                await RestoreAsync();
            }
        }

        #endregion Implementation

        #region Protected Override Functions

        /// <summary> Gets the current host id from the model</summary>
        public int HostId
        {
            // Falls back to 0 when no host is set. Start sets Model.Host before creating slots, so
            // the handlers and UpdateSlot see the real id.
            get
            {
                return Model.Host?.Id ?? 0;
            }
        }

        #endregion Protected Override Functions

        #region ModuleBase Implementation

        /// <summary>
        /// Completed by Cancel and by a successful edit. TrySetResult ignores any call after the
        /// first instead of throwing, so both can fire safely.
        /// </summary>
        TaskCompletionSource<bool> TCS = new TaskCompletionSource<bool>();

        // Commands are defined in it's entirety here. all the bind commands use ClaimAwareCommand.
        System.Threading.SemaphoreSlim ASYNC_ACTION_LOCK = new System.Threading.SemaphoreSlim(1, 1); // async lock

        private IExecutionChangedAwareCommand continueCommand;

        private IExecutionChangedAwareCommand editCommand;

        private IExecutionChangedAwareCommand loginCommand;

        private IExecutionChangedAwareCommand logoutCommand;

        private IExecutionChangedAwareCommand closeCommand;

        private IExecutionChangedAwareCommand depositCommand;

        private IExecutionChangedAwareCommand saleCommand;

        /// <summary>
        /// Read by the RFID scan handler, and set only while a sale or deposit popup is open.
        /// </summary>
        private bool userPopupIsVisible = false;

        /// <summary>
        /// MEF calls this once every import is set. It builds the command objects here, because
        /// Start hands these same instances to each slot.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Cancel can always run. It completes TCS with false, which ends Start's wait and
            // hides the dialog.
            Model.CancelCommand = new SimpleCommand<object, object>(
                x =>
                {
                    return true;
                },
                y =>
                {
                    TCS.TrySetResult(false);
                });

            // The dialog's own close button shares the Cancel command, so both paths end the
            // session the same way.
            Dialog.CloseCommand = Model.CancelCommand;
            Dialog.Title = Loc("LOGIN");
            Dialog.Content = Model.ViewCore;
            // Animations are off, so the hide and show that run around every popup action take
            // effect without an animation.
            Dialog.DialogSettings.AnimateHide = false;
            Dialog.DialogSettings.AnimateShow = false;

            // Each kind of command is a single instance shared by all slots. The slot is passed as
            // the command parameter, and every handler reads its state from that parameter.
            continueCommand = new ClaimAwareCommand<object, object>(OnCanContinueCommand, OnContinueCommand);
            editCommand = new ClaimAwareCommand<object, object>(OnCanEditCommand, OnEditCommand);
            loginCommand = new ClaimAwareCommand<object, object>(OnCanLoginCommand, OnLoginCommand);
            logoutCommand = new ClaimAwareCommand<object, object>(OnCanLogoutCommand, OnLogoutCommand);
            closeCommand = new ClaimAwareCommand<object, object>(OnCanCloseCommand, OnCloseCommand);
            saleCommand = new ClaimAwareCommand<object, object>(OnCanSaleCommand, OnSaleCommand);
            depositCommand = new ClaimAwareCommand<object, object>(OnCanDepositCommand, OnDepositCommand);
        }

        /// <summary>
        /// When a guest's balance is closed, every slot that reserves that guest loses the
        /// reservation, and its selection too if it shows the same user. Non-guest users are
        /// ignored.
        /// </summary>
        protected override void OnUserBalanceClose(object sender, ServerService.UserBalanceCloseEventArgs e)
        {
            base.OnUserBalanceClose(sender, e);
            try
            {
                var userModel = UserLocator.TryGetViewModel(e.UserId);
                if (userModel == null)
                    return;

                if (userModel.IsGuest)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        // ToList takes a snapshot before the slots are changed. The lock is the
                        // one UpdateSlot uses, so both never change slots at the same time.
                        foreach (var x in Model.Items.Where(slot => slot.ReservedGuest?.UserId == e.UserId).ToList())
                        {
                            x.ReservedGuest = null;

                            if (x.SelectedItem?.UserId == e.UserId)
                            {
                                x.SelectedItem = null;
                            }

                            x.ResetCommands();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are traced but not rethrown, so one bad event does not break the
                // service's event dispatch.
                TraceException(exc);
            }
        }

        protected override void OnUserSessionChangeCompleted(object sender, ServerService.UserSessionChangedEventArgs e)
        {
            base.OnUserSessionChangeCompleted(sender, e);

            try
            {
                // check if relevant to my host
                if (e.HostId == HostId)
                {
                    // Only session changes on this module's host matter; the affected slot is
                    // rebuilt from the current user list.
                    UpdateSlot(e.Slot);
                }
            }
            catch (Exception exc)
            {
                TraceException(exc);
            }
        }

        /// <summary>
        /// A profile change matters only for a guest reserved on this host with a known slot. That
        /// slot is refreshed so its reservation and guest group stay current.
        /// </summary>
        protected override void OnUserProfileChangeCompleted(object sender, ServerService.UserProfileChangeEventArgs e)
        {
            base.OnUserProfileChangeCompleted(sender, e);

            try
            {
                var userModel = UserLocator.TryGetViewModel(e.UserId);
                if (userModel == null)
                    return;

                if (userModel.IsGuest)
                {
                    if (userModel is UserGuestViewModel guestModel)
                    {
                        if (guestModel.ReservedHostId == HostId)
                        {
                            if (guestModel.ReservedSlot is int guestSlot)
                            {
                                UpdateSlot(guestSlot);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                TraceException(exc);
            }
        }

        /// <summary>
        /// Sets up the host's slots, shows the dialog and returns only after TCS completes.
        /// </summary>
        public async Task Start(int hostId)
        {
            // get the host default group
            int? defaultGuestGroupId = null;
            // The default guest group comes first from the host's host group, when the host has
            // one and that group sets a default.
            var host = HostLocator.TryGetViewModel(hostId);
            if (host?.HostGroupId != null)
            {
                var hostGroup = await HostGroupEntityLocator.TryGetAsync(host.HostGroupId.Value);
                defaultGuestGroupId = hostGroup?.DefaultGuestGroupId;
            }

            // filter guest groups
            if (defaultGuestGroupId == null)
            {
                // Otherwise the first group flagged as a guest group, or as needing guest
                // membership, is used. When the host has a host group, groups that disallow it are
                // skipped. Example: host group 5 with no default, and groups A (disallows 5) then
                // B, gives B's id.
                var guestGroups = UserGroupLocator.EnumerableSource
                    .Where(ug => ug.Options.HasFlag(UserGroupOptionType.IsGuestGroup) || ug.Options.HasFlag(UserGroupOptionType.IsGuestMembershipRequired));

                if (host?.HostGroupId != null)
                {
                    defaultGuestGroupId = guestGroups
                        .Where(ug => !ug.DisallowedHostGroups.Contains(host.HostGroupId.GetValueOrDefault()))
                        .Select(ug => (int?)ug.Id).FirstOrDefault();
                }
                else
                {
                    defaultGuestGroupId = guestGroups.Select(ug => (int?)ug.Id).FirstOrDefault();
                }
            }

            Model.Host = host;

            // One slot per allowed user, and the action lock gets the same number of permits.
            // Example: MaximumUsers 2 creates slots 0 and 1 and allows two concurrent actions.
            var capacity = host.MaximumUsers;
            ASYNC_ACTION_LOCK = new SemaphoreSlim(capacity, capacity);

            // isert slots
            var preferUserSlotSearch = ConfigurationService?.Current?.PreferUserSearch == true;
            Enumerable.Range(0, capacity)
                .ToList()
                .ForEach(
                    slot =>
                    {
                        var slotModel = CompositionService.GetExportedValue<SlotViewModel>();
                        slotModel.Number = slot;
                        slotModel.HostGroupId = host?.HostGroupId;
                        slotModel.SelectedGuestGroupId = defaultGuestGroupId;
                        slotModel.ContinueCommand = continueCommand;
                        slotModel.EditCommand = editCommand;
                        slotModel.CloseCommand = closeCommand;
                        slotModel.LoginCommand = loginCommand;
                        slotModel.LogoutCommand = logoutCommand;
                        slotModel.SaleCommand = saleCommand;
                        slotModel.DepositCommand = depositCommand;
                        Model.Add(slotModel);

                        // Called after Model.Add because UpdateSlot finds the slot by Number in
                        // Model.Items. Calling it earlier would leave it with no slot to fill.
                        UpdateSlot(slot);

                        // A slot with an active session keeps the mode UpdateSlot gave it. Any
                        // other slot gets the preferred search mode, replacing UpdateSlot's Guest
                        // default.
                        if (slotModel.SelectedItem?.SessionState.HasFlag(SessionState.Active) != true)
                            slotModel.SlotMode = preferUserSlotSearch == true ? SlotMode.User : SlotMode.Guest;

                    });

            // show dialog
            await MessageService.ShowMetroDialogAsync(Dialog);
            // Refreshes every command's enabled state once the dialog is on screen. The module
            // then waits for TCS and hides the dialog.
            Model.ResetCommands();

            // exit logic
            await Dialog.WaitForCloseAsync(TCS);
            await MessageService.HideMetroDialogAsync(Dialog);

        }

        /// <summary>
        /// Places the user found by card UID into the first slot with no selection.
        /// </summary>
        protected override void OnRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            base.OnRFIDScannerServiceScan(sender, e);

            // Scans already handled elsewhere, and scans made while a sale or deposit popup is
            // open, are ignored.
            if (e.IsHandled)
                return;

            if (userPopupIsVisible == true)
                return;

            try
            {
                var user = UserLocator.UserBySmartCard(e.UIDString);
                if (user != null)
                {
                    foreach (var slotModel in Model.Items)
                    {
                        if (slotModel.SelectedItem == null)
                        {
                            slotModel.SelectedItem = user;
                            break;
                        }
                    }
                    // Marked handled whenever a user is found, even when every slot is occupied
                    // and the user was not placed.
                    e.IsHandled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds one slot from the user list. The slot must already be in Model.Items.
        /// SingleOrDefault allows at most one guest reserved for this host and slot; more than one
        /// throws.
        /// </summary>
        void UpdateSlot(int slotNumber)
        {
            lock (DEFAULT_OP_LOCK)
            {
                var slot = Model.Items.Where(slotModel => slotModel.Number == slotNumber).SingleOrDefault();
                var slotActive = UserLocator.EnumerableSource.Where(x => x.HostId == HostId && x.Slot == slotNumber).ToList();
                var guest = UserLocator.EnumerableSource
                    .OfType<UserGuestViewModel>()
                    .Where(user => user.IsGuest)
                    .Where(user => user.ReservedHostId == HostId && user.ReservedSlot == slot.Number)
                    .SingleOrDefault();

                // The reservation is recorded first, so it stays visible even when an active user
                // takes the slot below.
                slot.ReservedGuest = guest;

                // take an active user if there is one
                var others = slotActive.Where(user => user.SessionState.HasFlag(SessionState.Active)).ToList();
                // An active session wins: the slot shows that user, in Guest or User mode to
                // match. A user that is not a UserMemberViewModel becomes a null selection.
                if (others.Any())
                {
                    var activeUser = others.FirstOrDefault();
                    slot.SlotMode = activeUser?.IsGuest == true ? SlotMode.Guest : SlotMode.User;
                    slot.SelectedItem = activeUser as UserMemberViewModel;
                }
                else
                {
                    // With no active session, the slot falls back to the reserved guest, or to
                    // nothing, in Guest mode. A reserved guest's group replaces the default group
                    // so Login uses the guest's own group.
                    slot.SelectedItem = guest;
                    slot.ReservedGuest = guest;
                    slot.SlotMode = SlotMode.Guest;
                    if (guest != null)
                    {
                        slot.SelectedGuestGroupId = guest.GroupId;
                    }
                }
                // The slot's commands are refreshed after the change, so their enabled state
                // matches the new selection and mode.
                slot.ResetCommands();
            }
        }


        /// <summary>
        /// Hides the login dialog before a popup action. An InvalidOperationException, raised when
        /// the dialog is already hidden by another action, is ignored; any other error goes to the
        /// caller.
        /// </summary>
        private async Task SupressAsync()
        {
            try
            {
                await MessageService.HideMetroDialogAsync(Dialog);
            }
            catch (InvalidOperationException)
            {
                // This can happen if two or more actions try to suppress the main login window. That's fine.
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Shows the login dialog again after a popup action. An InvalidOperationException, raised
        /// when the dialog is already shown, is ignored.
        /// </summary>
        private async Task RestoreAsync()
        {
            try
            {
                await MessageService.ShowMetroDialogAsync(Dialog);
            }
            catch (InvalidOperationException)
            {
                // This can happen if two or more actions try to restore the main login window that is shown already. That's fine.
            }
            catch
            {
                throw;
            }
        }

        #endregion ModuleBase Implementation
    }
}
