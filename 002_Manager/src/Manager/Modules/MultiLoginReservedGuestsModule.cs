/*
 * Shows a dialog that lists one slot per reserved guest who has no active session and lets the
 * operator log guests in one at a time or all at once, or close a guest's balance. Start builds
 * the slots from the given hosts, shows the dialog and waits on TCS until the dialog is accepted
 * or cancelled. OnImportsSatisfied must run first, because it wires the view model's commands and
 * the dialog's content. Logins from the single and bulk paths share ASYNC_ACTION_LOCK, so only one
 * login runs at a time. After each successful login or balance close the slot is disabled and the
 * commands are re-evaluated.
 */
namespace Manager.Modules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IdentityModel.Services;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Permissions;
    using System.Threading;
    using System.Threading.Tasks;
    using Welvinex.DAL.Entities;
    using Welvinex.Server.Exceptions;
    using IntegrationLib;
    using Manager.Controls;
    using Manager.ViewModels;
    using Manager.Views;
    using SharedLib;
    using SharedLib.ViewModels;
    using SkinInterfaces;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MultiLoginReservedGuestsModule : ModuleBase
    {
        /// <summary>
        /// Completed by the Accept and Cancel commands to end the wait in Start; a
        /// TaskCompletionSource completes only once and nothing in this class replaces it.
        /// </summary>
        private TaskCompletionSource<bool> TCS = new TaskCompletionSource<bool>();
        /// <summary>
        /// Capacity of one; callers try it with a zero timeout, so a login requested while another
        /// is in flight is dropped rather than queued.
        /// </summary>
        private SemaphoreSlim ASYNC_ACTION_LOCK = new SemaphoreSlim(1, 1);

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        private MultiLoginReservedGuestsViewModel Model { get; set; }

        [Import]
        private IUserMemberViewModelLocator UserLocator { get; set; }

        [Import]
        private IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        [Import]
        private ManagerDialog Dialog { get; set; }

        /// <summary>
        /// Set only by the Accept command; cancelling or closing the dialog leaves it false, which
        /// is what tells accept from cancel since both complete TCS with false.
        /// </summary>
        public bool Complete { get; private set; }

        private bool OnCanAcceptCommand(object param)
        {
            return true;
        }

        private void OnAcceptCommand(object param)
        {
            this.Complete = true;
            this.TCS.TrySetResult(false);
        }

        private bool OnCanContinueCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Logs in the guest chosen for one slot on that slot's host and seat; on success the slot
        /// is disabled, which also takes it out of the Continue All selection.
        /// </summary>
        private async void OnContinueCommand(object param)
        {
            if (param == null)
            {
                return;
            }

            var slot = param as ReservedGuestViewModel;
            var targetUserId = slot.SelectedUserId;

            if (targetUserId == null)
            {
                return;
            }

            // A zero timeout makes this a try-acquire: a second click while the first login is
            // pending returns false and does nothing.
            if (await this.ASYNC_ACTION_LOCK.WaitAsync(TimeSpan.Zero))
            {
                try
                {
                    // The fifth flag is false here, whereas the bulk path passes true; the other
                    // arguments match.
                    var result = await this.UserHelper.UserLoginAsync(targetUserId.Value, slot.HostId, slot.SlotNumber, false, false, true);

                    if (result == LoginResult.Success)
                    {
                        slot.Enabled = false;
                        this.Model.ResetCommands();
                    }
                }
                catch (Exception ex)
                {
                    await this.ShowErrorMessageAsync(ex);
                }
                finally
                {
                    this.ASYNC_ACTION_LOCK.Release();
                }
            }
        }

        private bool OnCanCloseCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Demands that the current claims principal holds a claim for resource "Sale" with any
        /// operation before the balance is closed.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnCloseCommand(object param)
        {
            try
            {
                if (param == null)
                {
                    return;
                }

                var slot = param as ReservedGuestViewModel;
                var targetUserId = slot.SelectedUserId;

                if (targetUserId == null)
                {
                    return;
                }

                // The dialog is hidden while the balance is closed, and the finally block shows it
                // again. That block also runs on the early returns above, when the dialog was
                // never hidden, and RestoreAsync swallows InvalidOperationException.
                await this.SupressAsync();
                var closeResult = await this.UserHelper.UserCloseBalanceAsync(targetUserId.Value);

                // On success the slot loses its user and selected id as well as being disabled, so
                // neither Continue nor Close can act on it again.
                if (closeResult)
                {
                    //Refresh changes
                    slot.Enabled = false;
                    slot.User = null;
                    slot.SelectedUserId = null;

                    this.Model.ResetCommands();
                }
            }
            catch (DepositException ex)
            {
                // Deposit failures get their own friendly message; any other exception falls to
                // the generic handler below.
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
            finally
            {
                await this.RestoreAsync();
            }
        }

        private bool OnCanContinueAllCommand(object param)
        {
            // True when at least one enabled slot has a user chosen; a slot with a user but no
            // group enables the command yet is skipped by OnContinueAllCommand.
            return this.Model.Items.Where(a => a.Enabled && a.SelectedUserId != null).Count() > 0;
        }

        /// <summary>
        /// Splits the ready slots by balance before logging in. Example: with enabled slots A (has
        /// time), B (no time, group allows below zero) and C (no time, group does not), A is logged
        /// in, B only if the operator confirms, and C is skipped with a warning after the logins.
        /// </summary>
        private async void OnContinueAllCommand(object param)
        {
            try
            {
                var successSlots = this.Model.Items.Where(a => a.Enabled && a.SelectedUserId != null && a.SelectedUserGroupId != null).ToList();

                // Zero available time counts as insufficient, and only users without negative
                // balance enabled are checked.
                var errorSlots = successSlots.Where(a => !a.User.NegativeBalanceEnabled && a.User.AvailableTime <= 0).ToList();

                var errorSlotsNotAllowedToGoBelowZero = new List<ReservedGuestViewModel>();
                var errorSlotsToConfirmToGoBelowZero = new List<ReservedGuestViewModel>();
                foreach (var slot in errorSlots)
                {
                    var group = this.UserGroupLocator.TryGetViewModel(slot.SelectedUserGroupId.Value);

                    // Either below-zero login option on the group is enough to offer confirmation
                    // instead of refusing.
                    if (group.CreditLimitOptions.HasFlag(CreditLimitOptionType.LoginSystemTimeBelowZero) || group.CreditLimitOptions.HasFlag(CreditLimitOptionType.LoginSessionTimeBelowZero))
                    {
                        errorSlotsToConfirmToGoBelowZero.Add(slot);
                    }
                    else
                    {
                        errorSlotsNotAllowedToGoBelowZero.Add(slot);
                    }
                }

                // Slots with no balance problem, logged in without any prompt.
                var errorSlotsAllowedToContinueAnyway = successSlots.Where(a => !errorSlotsToConfirmToGoBelowZero.Contains(a) && !errorSlotsNotAllowedToGoBelowZero.Contains(a)).ToList();

                //Prompt for users whose group allows going below zero
                bool isConfirmed = false;

                if (errorSlotsToConfirmToGoBelowZero.Count > 0)
                {
                    // One prompt covers every slot in this list; declining leaves all of them out.
                    isConfirmed = await this.UserGroupNegativePrompt();
                }

                var logins = new List<ReservedGuestViewModel>();
                logins.AddRange(errorSlotsAllowedToContinueAnyway);

                if (isConfirmed)
                {
                    logins.AddRange(errorSlotsToConfirmToGoBelowZero);
                }

                foreach (var slot in logins)
                {
                    // The lock is taken per slot; if a single Continue login holds it at that
                    // moment, this slot is skipped silently, not retried.
                    if (await this.ASYNC_ACTION_LOCK.WaitAsync(TimeSpan.Zero))
                    {
                        try
                        {
                            var result = await this.UserHelper.UserLoginAsync(slot.SelectedUserId.Value, slot.HostId, slot.SlotNumber, false, true, true);

                            if (result == LoginResult.Success)
                            {
                                slot.Enabled = false;
                                this.Model.ResetCommands();
                            }
                        }
                        catch (Exception ex)
                        {
                            await this.ShowErrorMessageAsync(ex);
                        }
                        finally
                        {
                            this.ASYNC_ACTION_LOCK.Release();
                        }
                    }
                }
                // The warning is shown once after all logins, however many slots were refused.
                if (errorSlotsNotAllowedToGoBelowZero.Count > 0)
                {
                    var message = this.Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
                    await this.MessageService.ShowWarningMessageAsync(message);
                }
            }
            catch (Exception ex)
            {
                // Only failures outside the per-slot try, such as in the grouping or the prompt,
                // land here and end the whole operation.
                await this.MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// The Cancel command only completes TCS, leaving Complete false, and the dialog's own
        /// close button reuses it.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.Model.CancelCommand = new SimpleCommand<object, object>(x => true, y => this.TCS.TrySetResult(false));
            this.Dialog.CloseCommand = this.Model.CancelCommand;

            this.Dialog.Title = this.Loc("GUESTS_MULTIPLE");
            this.Dialog.Content = this.Model.ViewCore;
            this.Dialog.DialogSettings.AnimateHide = false;
            this.Dialog.DialogSettings.AnimateShow = false;

            this.Model.ContinueCommand = new ClaimAwareCommand<object, object>(this.OnCanContinueCommand, this.OnContinueCommand);
            this.Model.CloseCommand = new ClaimAwareCommand<object, object>(this.OnCanCloseCommand, this.OnCloseCommand);
            this.Model.AcceptCommand = new SimpleCommand<object, object>(this.OnCanAcceptCommand, this.OnAcceptCommand);
            this.Model.ContinueAllCommand = new SimpleCommand<object, object>(this.OnCanContinueAllCommand, this.OnContinueAllCommand);
        }

        /// <summary>
        /// Guests whose reserved host is not among the given hosts are not listed; slots follow the
        /// host order given and, within a host, ascending reserved slot.
        /// </summary>
        public async Task Start(IEnumerable<IManagerHostViewModel> hosts)
        {
            var slots = new List<ReservedGuestViewModel>();
            // Only guest users, and only those without the Active session flag, are offered.
            var users = this.UserLocator.EnumerableSource.Where(a => a.IsGuest).OfType<UserGuestViewModel>().Where(a => !a.SessionState.HasFlag(SessionState.Active)).ToList();

            foreach (var host in hosts)
            {
                foreach (var user in users.Where(a => a.ReservedHostId == host.Id).OrderBy(a => a.ReservedSlot))
                {
                    slots.Add(new ReservedGuestViewModel
                    {
                        //Load user and host
                        Host = host,

                        HostId = host.Id,
                        HostNumber = host.Number,
                        HostName = host.Name,

                        //Predefine selctable user group, if any
                        SlotNumber = user.ReservedSlot,
                        SelectedUserGroupId = user.GroupId,
                        SelectedUserGroupName = user.GroupName,
                        SelectedUserId = user.UserId,

                        User = user,
                    });
                }
            }

            this.Model.Items = slots;

            await this.MessageService.ShowMetroDialogAsync(this.Dialog);
            // Commands are re-evaluated once the items are in place, so Continue All reflects the
            // new slots.
            this.Model.ResetCommands();

            // Blocks until Accept or Cancel completes TCS; only then is the dialog hidden.
            await this.Dialog.WaitForCloseAsync(this.TCS);
            await this.MessageService.HideMetroDialogAsync(this.Dialog);
        }

        /// <summary>
        /// Hides the dialog, ignoring InvalidOperationException; any other exception is rethrown
        /// unchanged by the bare throw.
        /// </summary>
        private async Task SupressAsync()
        {
            try
            {
                await this.MessageService.HideMetroDialogAsync(this.Dialog);
            }
            catch (InvalidOperationException)
            {
                // supress transient error
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Mirror of SupressAsync: shows the dialog again, ignoring InvalidOperationException.
        /// </summary>
        private async Task RestoreAsync()
        {
            try
            {
                await this.MessageService.ShowMetroDialogAsync(this.Dialog);
            }
            catch (InvalidOperationException)
            {
                // supress transient error
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Joins three localized texts on separate lines; any answer other than Negative counts as
        /// confirmation.
        /// </summary>
        private async Task<bool> UserGroupNegativePrompt()
        {
            string messageText = this.LocalizationService.Loc("CONDITION_LOGIN_NOT_MET");
            messageText += Environment.NewLine;
            string messageText1 = this.LocalizationService.Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
            messageText = $"{messageText}{messageText1} {Environment.NewLine}";
            string messageText2 = this.LocalizationService.Loc("CONDTION_LOGIN_CLEAR_CONFIRM");
            messageText = $"{messageText}{messageText2}";

            if (await this.MessageService.ShowWarningMessageAsync(messageText, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
            {
                return false;
            }
            return true;
        }
    }
}
