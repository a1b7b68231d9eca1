/*
 * Holds the state of one numbered slot, where an operator picks either a registered user from a
 * shared user list or the slot's reserved guest. Once MEF has filled the imports,
 * OnImportsSatisfied binds the item list to the user locator's list source. The toggle command is
 * built here on first read, while the other commands are assigned from outside. Changes to the
 * mode, the guest group or the selection re-query every command's can-execute state, and each
 * selection change copies the user's id into SelectedUserId.
 */
using SharedLib;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using SkinInterfaces;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so each slot keeps its own mode,
    /// selection and reserved guest.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class SlotViewModel
        : ItemsListViewModelBase<UserMemberViewModel, NullView>,
        IPartImportsSatisfiedNotification
    {
        int numebr;
        IExecutionChangedAwareCommand saleCommand;
        IExecutionChangedAwareCommand depositCommand;
        IExecutionChangedAwareCommand loginCommand;
        IExecutionChangedAwareCommand logoutCommand;
        IExecutionChangedAwareCommand closeCommand;
        IExecutionChangedAwareCommand continueCommand;
        IExecutionChangedAwareCommand toggleModeCommand;
        SlotMode slotMode;
        /// <summary>
        /// The guest that becomes the selection when the slot switches to Guest mode; only code in
        /// this assembly can assign it.
        /// </summary>
        UserMemberViewModel reservedGuest;
        int? selectedUserId;
        int? selectedGuestGroupId;
        int? hostGroupId;

        [Import]
        IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }

        [Import]
        IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        [Import]
        public Services.NonGuestSearchProvider SearchProvider { get; set; }

        [Import]
        Manager.Modules.MainModule MainModule { get; set; }

        public IExecutionChangedAwareCommand SaleCommand
        {
            get { return saleCommand; }
            set { SetProperty(ref saleCommand, value); }
        }
        public IExecutionChangedAwareCommand CloseCommand
        {
            get { return closeCommand; }
            set { SetProperty(ref closeCommand, value); }
        }
        public IExecutionChangedAwareCommand LoginCommand
        {
            get { return loginCommand; }
            set { SetProperty(ref loginCommand, value); }
        }
        public IExecutionChangedAwareCommand LogoutCommand
        {
            get { return logoutCommand; }
            set { SetProperty(ref logoutCommand, value); }
        }
        public IExecutionChangedAwareCommand DepositCommand
        {
            get { return depositCommand; }
            set { SetProperty(ref depositCommand, value); }
        }
        public IExecutionChangedAwareCommand ContinueCommand
        {
            get { return continueCommand; }
            set { SetProperty(ref continueCommand, value); }
        }
        public IExecutionChangedAwareCommand ToggleModeCommand
        {
            get
            {
                // Built once on first read, so the getter never returns null. It can run only when
                // the user holds the VIEW_SLOT claim and the selected item's session state lacks
                // the Issue flag; an empty selection counts as having no issue.
                if (toggleModeCommand == null)
                {
                    toggleModeCommand = new SimpleCommand<object, object>
                        (
                            command => MainModule.HasClaim(ServerService.WelvinexClaimTypes.VIEW_SLOT) && !(SelectedItem?.SessionState.HasFlag(SessionState.Issue) ?? false),
                            command =>
                            {
                                // Switching to User mode clears the selection only if it is a
                                // guest, so a registered user stays selected. Switching to Guest
                                // mode always replaces the selection with ReservedGuest, which may
                                // be null. The selection changes before the mode, and each change
                                // raises its own command refresh.
                                var nextState = SlotMode == SlotMode.User ? SlotMode.Guest : SlotMode.User;
                                if (nextState == SlotMode.User)
                                {
                                    if (SelectedItem?.IsGuest ?? false)
                                        SelectedItem = null;
                                }
                                else
                                    SelectedItem = ReservedGuest;

                                SlotMode = nextState;
                            }
                         );
                }
                return toggleModeCommand;
            }
        }

        public int Number
        {
            get { return numebr; }
            set
            {
                SetProperty(ref numebr, value);
                // DisplayNumber is computed, so its change is raised by hand; Number is zero-based
                // and DisplayNumber one-based, so Number 0 shows as 1.
                RaisePropertyChanged("DisplayNumber");
            }
        }

        public int DisplayNumber =>
            Number + 1;

        public SlotMode SlotMode
        {
            get { return slotMode; }
            set { SetProperty(ref slotMode, value); }
        }

        public UserMemberViewModel ReservedGuest
        {
            get { return reservedGuest; }
            internal set { SetProperty(ref reservedGuest, value); }
        }

        public int? SelectedUserId
        {
            get { return selectedUserId; }
            // Only derived types can set this; OnSelectedItemChangedCompleted keeps it equal to
            // the selected user's id, or null when nothing is selected.
            protected set { SetProperty(ref selectedUserId, value); }
        }

        public int? SelectedGuestGroupId
        {
            get { return selectedGuestGroupId; }
            set { SetProperty(ref selectedGuestGroupId, value); }
        }

        public IEnumerable<UserGroupViewModel> GuestGroups
        {
            get
            {
                // A group qualifies if it carries either guest flag. The list is rebuilt on every
                // read, so it reflects the current HostGroupId.
                var groups = UserGroupLocator.EnumerableSource.Where(GROUP =>
                    GROUP.Options.HasFlag(UserGroupOptionType.GuestGroup)
                    || GROUP.Options.HasFlag(UserGroupOptionType.ReservedGuestGroup)).ToList();

                // With HostGroupId 5, any group whose DisallowedHostGroups contains 5 is dropped;
                // a null HostGroupId applies no host filter.
                if (HostGroupId != null)
                    groups = groups.Where(a => a.DisallowedHostGroups.Contains(HostGroupId.Value) == false).ToList();

                return groups;
            }
        }

        public int? HostGroupId
        {
            get { return hostGroupId; }
            set { SetProperty(ref hostGroupId, value); }
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // These commands are assigned from outside and may still be null, hence the
            // null-conditional calls.
            ContinueCommand?.RaiseCanExecuteChanged();
            LoginCommand?.RaiseCanExecuteChanged();
            LogoutCommand?.RaiseCanExecuteChanged();
            CloseCommand?.RaiseCanExecuteChanged();
            DepositCommand?.RaiseCanExecuteChanged();
            SaleCommand?.RaiseCanExecuteChanged();
            EditCommand?.RaiseCanExecuteChanged();
            ToggleModeCommand?.RaiseCanExecuteChanged();
        }

        protected override void OnSelectedItemChangedCompleted(UserMemberViewModel newItem, UserMemberViewModel oldItem)
        {
            // Runs before the base handler, so the id is already current when the base completes
            // the selection change.
            SelectedUserId = newItem?.UserId;
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // These three properties feed the commands' can-execute checks, so a change to any of
            // them re-queries every command.
            if (args.PropertyName.Equals(nameof(SlotMode)) ||
               args.PropertyName.Equals(nameof(SelectedGuestGroupId)) ||
               args.PropertyName.Equals(nameof(SelectedItem)))
                ResetCommands();
        }

        public void OnImportsSatisfied()
        {
            // The user locator is only available after MEF sets the imports, so the item source is
            // bound here and not in a constructor.
            SetItemSource(UserLocator.ListSource);
        }
    }
}
