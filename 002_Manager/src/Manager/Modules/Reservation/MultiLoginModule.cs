/*
 * Runs a modal dialog where an operator picks user slots across a set of hosts and a guest user
 * group. The operator then either accepts the selection, or reserves guest users on free slots and
 * goes on to a multi-user sale or deposit. Start builds one row per host slot from current users
 * and guest reservations, preselects the first free slot of each host, fills the view model, and
 * waits on TCS until the dialog ends. OnImportsSatisfied wires the commands and dialog before
 * Start can use them. Sell and deposit share the same reserve-then-project steps and differ in
 * their final helper call and the leading all-users row.
 */
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Shared;
using Manager.Controls;
using Manager.Services;
using Manager.ViewModels;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq;
using System.Threading.Tasks;

namespace Manager.Modules
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MultiLoginModule : ModuleBase
    {
        /// <summary>
        /// Cancel and accept complete this to end the dialog wait in Start; only the first
        /// TrySetResult takes effect.
        /// </summary>
        private TaskCompletionSource<bool> TCS = new TaskCompletionSource<bool>();

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        private MultiLoginViewModel Model { get; set; }

        [Import]
        private IUserMemberViewModelLocator UserLocator { get; set; }

        [Import]
        private IEntityLocator<HostGroup> HostGroupLocator { get; set; }

        [Import]
        private IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        [Import]
        private ManagerDialog Dialog { get; set; }

        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        /// <summary>
        /// Set only by OnAcceptCommand and left null on cancel; HostSlots is a deferred query over
        /// Model.Items, so it reflects the Selected flags at the moment it is enumerated.
        /// </summary>
        public UserGroupViewModel SelectedGuestGroup { get; private set; }
        public IEnumerable<MultiLoginGuestViewModel> HostSlots { get; private set; }
        /// <summary>
        /// Set by Start from the first target host's group; null when that host has no group, which
        /// skips the disallowed-group filter and the group default.
        /// </summary>
        public HostGroup HostGroup { get; private set; }

        /// <summary>
        /// Accept is enabled only when a guest group is chosen and at least one slot row is
        /// selected.
        /// </summary>
        private bool OnCanAcceptCommand(object param)
        {
            if(Model.SelectedGuestGroup == null)
                return false;

            if (Model.Items.Where(a => a.Selected).Count() == 0)
                return false;

            return true;
        }

        private void OnAcceptCommand(object param)
        {
            SelectedGuestGroup = Model.SelectedGuestGroup;
            HostSlots = Model.Items.Where(a => a.Selected);
            // Completes TCS so the dialog wait in Start ends.
            TCS.TrySetResult(false);
        }

        /// <summary>
        /// Sell needs a chosen group and a selection, and every selected slot that already has a
        /// user must carry no group or the chosen group; free slots pass because they will be
        /// reserved into it. Example: with group 5 chosen, a selected slot held by a group 7 user
        /// disables the command.
        /// </summary>
        private bool OnCanSellCommand(object param)
        {
            if (Model.SelectedGuestGroup == null)
                return false;

            IEnumerable<MultiLoginGuestViewModel> selected = Model.Items.Where(a => a.Selected);
            if (selected.Count() == 0)
                return false;

            foreach(MultiLoginGuestViewModel item in selected.Where(a => a.SelectedUserId != null))
            {
                if(item.SelectedUserGroupId != null && item.SelectedUserGroupId != Model.SelectedGuestGroup.Id)
                    return false;
            }

            return true;
        }

        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnSellCommand(object param)
        {
            try
            {
                IEnumerable<MultiLoginGuestViewModel> selected = Model.Items.Where(a => a.Selected);

                if (selected.Count() > 0)
                {
                    // Only free selected slots are reserved; occupied ones keep their user. The
                    // first failed reservation shows its result and returns, and slots reserved
                    // earlier in the loop stay reserved.
                    foreach(MultiLoginGuestViewModel item in selected.Where(a => a.SelectedUserId == null))
                    {
                        ServerService.GuestReserveResult reserveResult = await UserHelper.UserGuestReserveAsync(item.HostId, item.SlotNumber, Model.SelectedGuestGroup.Id);

                        if (reserveResult.Result != UserReserveResult.Success)
                        {
                            await MessageService.ShowReservationResultAsync(reserveResult.Result);
                            Model.ResetCommands();
                            return;
                        }

                        // Record the new guest on the row so the projection below and the
                        // can-execute checks treat the slot as occupied by the chosen group.
                        item.SelectedUserGroupId = Model.SelectedGuestGroup.Id;
                        item.SelectedUserGroupName = Model.SelectedGuestGroup.Name;
                        item.SelectedUserId = reserveResult.UserId;
                        item.User = UserLocator.TryGetViewModel(reserveResult.UserId.Value);
                    }

                    Model.ResetCommands();

                    string slotString = LocalizationService.Loc("SLOT");
                    // selected is a deferred query, so this re-reads Model.Items and sees the
                    // SelectedUserId values the loop just filled in for free slots.
                    List<MultiUserSaleViewModel> USERS =  selected.Select(a => new MultiUserSaleViewModel(slotString)
                    {
                        HostId = a.HostId,
                        HostName = a.HostName,
                        HostNumber = a.HostNumber,
                        SlotNumber = a.SlotNumber,
                        UserId = a.SelectedUserId,
                        User = UserLocator.TryGetViewModel(a.SelectedUserId.Value),
                        UserGroupName = a.SelectedUserGroupName
                    }).ToList();

                    // A row with HostId -1 and only the group name is inserted at index 0, ahead
                    // of the per-slot rows.
                    MultiUserSaleViewModel allUsersEntry = new MultiUserSaleViewModel(slotString) { HostId = -1, UserGroupName = Model.SelectedGuestGroup.Name };
                    USERS.Insert(0, allUsersEntry);

                    // When HostGroup is null the sale receives a null group id.
                    await UserHelper.MultipleUserSale(HostGroup?.Id, Model.SelectedGuestGroup, USERS);
                }
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Same rule as OnCanSellCommand.
        /// </summary>
        private bool OnCanDepositCommand(object param)
        {
            if (Model.SelectedGuestGroup == null)
                return false;

            IEnumerable<MultiLoginGuestViewModel> selected = Model.Items.Where(a => a.Selected);
            if (selected.Count() == 0)
                return false;

            foreach (MultiLoginGuestViewModel item in selected.Where(a => a.SelectedUserId != null))
            {
                if (item.SelectedUserGroupId != null && item.SelectedUserGroupId != Model.SelectedGuestGroup.Id)
                    return false;
            }

            return true;
        }

        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "Deposit", Resource = "Sale")]
        private async void OnDepositCommand(object param)
        {
            try
            {
                IEnumerable<MultiLoginGuestViewModel> selected = Model.Items.Where(a => a.Selected);

                if (selected.Count() > 0)
                {
                    // Same reservation step as in OnSellCommand: free slots get a guest of the
                    // chosen group, and the first failure stops the whole deposit.
                    foreach (MultiLoginGuestViewModel item in selected.Where(a => a.SelectedUserId == null))
                    {
                        ServerService.GuestReserveResult reserveResult = await UserHelper.UserGuestReserveAsync(item.HostId, item.SlotNumber, Model.SelectedGuestGroup.Id);

                        if (reserveResult.Result != UserReserveResult.Success)
                        {
                            await MessageService.ShowReservationResultAsync(reserveResult.Result);
                            Model.ResetCommands();
                            return;
                        }

                        item.SelectedUserGroupId = Model.SelectedGuestGroup.Id;
                        item.SelectedUserGroupName = Model.SelectedGuestGroup.Name;
                        item.SelectedUserId = reserveResult.UserId;
                        item.User = UserLocator.TryGetViewModel(reserveResult.UserId.Value);
                    }

                    Model.ResetCommands();

                    string slotString = LocalizationService.Loc("SLOT");
                    List<MultiUserSaleViewModel> USERS = selected.Select(a => new MultiUserSaleViewModel(slotString)
                    {
                        HostId = a.HostId,
                        HostName = a.HostName,
                        HostNumber = a.HostNumber,
                        SlotNumber = a.SlotNumber,
                        UserId = a.SelectedUserId,
                        User = UserLocator.TryGetViewModel(a.SelectedUserId.Value),
                        UserGroupName = a.SelectedUserGroupName
                    }).ToList();

                    // Unlike the sale, no all-users row is added and only the group name is
                    // passed.
                    await UserHelper.MultipleUserDeposit(Model.SelectedGuestGroup.Name, USERS);
                }
            }
            catch (Welvinex.Server.Exceptions.FiscalPrinterException ex)
            {
                // Fiscal printer failures get their own localized message; every other exception
                // goes to the generic handler below.
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Cancel can always execute and only completes TCS; it is also the dialog's close
            // command, so closing the window ends the wait the same way.
            Model.CancelCommand = new SimpleCommand<object, object>(x => true, x => {
                TCS.TrySetResult(false);
            });

            Dialog.CloseCommand = Model.CancelCommand;
            Dialog.Title = Loc("GUESTS_MULTIPLE");
            Dialog.Content = Model.ViewCore;
            Dialog.DialogSettings.AnimateHide = false;
            Dialog.DialogSettings.AnimateShow = false;

            Model.AcceptCommand = new SimpleCommand<object, object>(OnCanAcceptCommand, OnAcceptCommand);
            Model.SellCommand = new ClaimAwareCommand<object, object>(OnCanSellCommand, OnSellCommand);
            Model.DepositCommand = new ClaimAwareCommand<object, object>(OnCanDepositCommand, OnDepositCommand);
        }

        public async Task Start(IEnumerable<IManagerHostViewModel> targetHosts)
        {
            // The host group comes from the first target host only; an empty targetHosts makes
            // First throw.
            if (targetHosts.First().HostGroupId != null)
                HostGroup = await HostGroupLocator.GetAsync(targetHosts.First().HostGroupId.Value);

            // Keeps groups whose Options value has bit 8 or bit 16 set (24 = 8 + 16); for example
            // Options 16 passes and Options 4 is dropped.
            List<UserGroupViewModel> userGroups = UserGroupLocator.EnumerableSource.Where(GROUP => ((int)GROUP.Options & 24) > 0).ToList(); //moze biti GUEST ili BUSINESS GUESTS groups

            // Groups that list this host group as disallowed are removed.
            if (HostGroup != null)
                userGroups = userGroups.Where(a => !a.DisallowedHostGroups.Contains(HostGroup.Id)).ToList();

            // Default is the host group's default guest group if it survived the filters, else the
            // first remaining group, or null when none remain.
            UserGroupViewModel DEFAULT_USER_GROUP = userGroups.Where(a => a.Id == (HostGroup?.DefaultGuestGroupId ?? null)).FirstOrDefault();
            if (DEFAULT_USER_GROUP == null)
                DEFAULT_USER_GROUP = userGroups.FirstOrDefault();

            List<MultiLoginGuestViewModel> guestsModels = new List<MultiLoginGuestViewModel>();

            IEnumerable<UserMemberViewModel> userMembers = UserLocator.EnumerableSource;
            List<UserGuestViewModel> userGuests = userMembers.Where(a => a.IsGuest).OfType<UserGuestViewModel>().ToList();

            foreach (IManagerHostViewModel host in targetHosts)
            {
                bool isAdded = false;

                // One row per slot index, from 0 to MaximumUsers - 1.
                for (int i = 0; i < host.MaximumUsers; i++)
                {
                    UserMemberViewModel userForSlot = userMembers.Where(x => x.HostId == host.Id && x.Slot == i).FirstOrDefault();

                    // A guest reservation on this host and slot takes precedence over a user
                    // signed into it; either one marks the slot occupied and disabled.
                    UserMemberViewModel user = userGuests.Where(a => a.ReservedHostId == host.Id && a.ReservedSlot == i).FirstOrDefault() ?? userForSlot;
                    bool enabled = user == null;

                    // Only the first free slot of each host is preselected, since isAdded resets
                    // per host. Example: three slots with slot 0 taken give Selected false, true,
                    // false.
                    bool selected = enabled && !isAdded;
                    if (selected)
                        isAdded = true;

                    // Single-user hosts get a null SlotNumber, while multi-slot hosts carry the
                    // index; an empty group name stands in when the slot has no user.
                    guestsModels.Add(new MultiLoginGuestViewModel()
                    {
                        Host = host,
                        HostId = host.Id,
                        HostNumber = host.Number,
                        HostName = host.Name,
                        SlotNumber = host.MaximumUsers == 1 ? null : (int?)i,
                        SelectedUserGroupId = user?.GroupId,
                        SelectedUserGroupName = user?.GroupName ?? string.Empty,
                        Enabled = enabled,
                        Selected = selected,
                        SelectedUserId = user?.UserId,
                        User = user
                    });
                }
            }

            Model.GuestGroups = userGroups;
            Model.SelectedGuestGroup = DEFAULT_USER_GROUP;
            Model.InitFrom(guestsModels);

            await MessageService.ShowMetroDialogAsync(Dialog);
            // Commands are re-evaluated once the dialog is shown with the populated model.
            Model.ResetCommands();

            // Waits until cancel or accept completes TCS, then hides the dialog; sell and deposit
            // do not complete TCS, so the dialog stays open after them.
            await Dialog.WaitForCloseAsync(TCS);
            await MessageService.HideMetroDialogAsync(Dialog);
        }

    }
}
