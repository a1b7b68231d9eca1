/*
 * View models for several manager dialogs: a user search that scans can also drive, two guest
 * lists for multi-login, and a billing options dialog. FindUserViewModel listens to the barcode
 * and RFID scanners only between view load and view close, and turns a matched scan into the
 * selected user. It also builds a separate preview copy of that user whose available time is
 * refreshed from the current service. MultiLoginViewModel watches each guest's Selected flag and
 * the chosen guest group to refresh command states and to decide whether the group may still be
 * changed. ReservedGuestViewModel holds the per-slot host, group and user choices that both guest
 * lists share.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.Extensions;
using SharedLib.ViewModels;
using SkinInterfaces;
using ServerService;
using POSDeviceService;

namespace Manager.ViewModels
{
    /// <summary>
    /// A new instance is created for each import, so each dialog gets its own scanner subscriptions
    /// and selection state.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class FindUserViewModel : SearchDialogViewModel<UserMemberViewModel, BaseDialog>
    {
        [ImportingConstructor]
        public FindUserViewModel(BaseDialog dialog) : base(dialog)
        {
            dialog.Content = new FindUserView();
            dialog.MinWidth = 350;
            IsSelectingContained = false;
        }

        [Import] public UserSearchProvider SearchProvider { get; set; }
        [Import] POSDeviceManagerService DeviceService { get; set; }
        [Import] IUserMemberViewModelLocator UserLocator { get; set; }
        [Import] RFIDScannerService RFIDScannerService { get; set; }

        /// <summary>
        /// The item shown in the preview area, set by scans as well as by the search;
        /// OnPropertyChanged casts it to UserMemberViewModel, so it is expected to hold one.
        /// </summary>
        object selectedItemPreview;
        public object SelectedItemPreview
        {
            get { return selectedItemPreview; }
            set { SetProperty(ref selectedItemPreview, value); }
        }

        /// <summary>
        /// A copy of the previewed user whose AvailableTime is refreshed from the service, or null
        /// when nothing is previewed; OnPropertyChanged rebuilds it.
        /// </summary>
        object selectedItemPreviewBalance;
        public object SelectedItemPreviewBalance
        {
            get { return selectedItemPreviewBalance; }
            set { SetProperty(ref selectedItemPreviewBalance, value); }
        }


        IExecutionChangedAwareCommand editCommand;
        public IExecutionChangedAwareCommand EditCommand
        {
            get
            {
                if (editCommand == null)
                    editCommand = new SimpleCommand<object, object>(e => {
                        return false;
                    }, e => {
                    });
                return editCommand;
            }
        }

        /// <summary>
        /// Holds the scanner subscribed in OnViewLoaded, so OnViewClosed unsubscribes that same
        /// instance even if DeviceService later reports another one.
        /// </summary>
        private IPOSDeviceScanner BarcodeScanner { get; set; }

        /// <summary>
        /// When set, balance lookups for the preview are scoped to this host group; when null, the
        /// lookup without a group is used.
        /// </summary>
        public int? HostGroupId { get; set; }

        /// <summary>
        /// Accepting needs a selected user in addition to whatever the base requires.
        /// </summary>
        protected override bool OnCanAcceptCommand(object parameter)
        {
            return base.OnCanAcceptCommand(parameter) && SelectedItem != null;
        }

        /// <summary>
        /// Scanner handlers are attached here and detached in OnViewClosed, so scans reach this
        /// dialog only while its view is open.
        /// </summary>
        protected override void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            base.OnViewLoaded(sender, e);

            IPOSDeviceScanner scanner = DeviceService.BarcodeScanner;
            
            // Without a barcode scanner device, only RFID scans are handled.
            if (scanner != null)
            {
                scanner.ScanDataEvent += OnBarcodeScanned;
                BarcodeScanner = scanner;
            }
            RFIDScannerService.Scan += OnRFIDScannerServiceScan;

        }

        protected override void OnViewClosed(object sender, EventArgs e)
        {
            base.OnViewClosed(sender, e);

            IPOSDeviceScanner scanner = BarcodeScanner;
            
            if (scanner != null)
            {
                scanner.ScanDataEvent -= OnBarcodeScanned;
                BarcodeScanner = null;
            }
            RFIDScannerService.Scan -= OnRFIDScannerServiceScan;

        }

        /// <summary>
        /// Selects the first known user whose user name matches the scanned data; any exception
        /// during the lookup is swallowed, which leaves the current selection untouched.
        /// </summary>
        void OnBarcodeScanned(object sender, ScannerDataEventArgs e)
        {
            try
            {
                UserMemberViewModel user = UserLocator.EnumerableSource.Where(u => e.Match(u.UserName,false)).FirstOrDefault();
                if (user !=null)
                {
                    // Both the selection and the preview are set, so the balance preview is
                    // rebuilt too.
                    this.SelectedItem = user;
                    this.SelectedItemPreview = user;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up a user by the card UID and marks the scan handled only on a match, so an
        /// unknown card stays available to other Scan subscribers.
        /// </summary>
        protected void OnRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            //check if not handled already
            if (e.IsHandled)
                return;

            try
            {
                UserMemberViewModel user = UserLocator.UserBySmartCard(e.UIDString);
                if (user != null)
                {
                    this.SelectedItem = user;
                    this.SelectedItemPreview = user;
                    e.IsHandled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds SelectedItemPreviewBalance whenever SelectedItemPreview changes.
        /// </summary>
        protected override void OnPropertyChanged(object sender, SharedLib.PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            if (args.PropertyName == "SelectedItemPreview")
            {
                if (SelectedItemPreview != null)
                {
                    UserMemberViewModel selected = (UserMemberViewModel)SelectedItemPreview;

                    // A new UserMemberViewModel is filled with the selected user's fields, so
                    // overwriting AvailableTime below leaves the listed user as it was.
                    UserMemberViewModel user = new UserMemberViewModel(new UserMember()) { Host = selected.Host,
                        UserId = selected.UserId,
                        UserName = selected.UserName,
                        GroupName = selected.GroupName,
                        State = selected.State,
                        FirstName = selected.FirstName,
                        LastName = selected.LastName,
                        Deposits = selected.Deposits,
                        Points = selected.Points,
                        Balance = selected.Balance,
                        AvailableTime = selected.AvailableTime
                    };

                    // The balance is refreshed only when the current service is a WelvinexService;
                    // otherwise the copy keeps the selected user's AvailableTime.
                    WelvinexService s = SharedLib.Plugins.ImportComposer.Container.GetExportedValue<IServicesManagerService>().Current as WelvinexService;
                    if (s != null)
                    {
                        UserBalance balance = null;
                        // For example, with HostGroupId 4 the call is UserBalanceGet(userId, 4),
                        // and with HostGroupId null it is UserBalanceGet(userId).
                        if (HostGroupId != null)
                            balance =  s.UserBalanceGet(selected.UserId,HostGroupId.Value);
                        else
                            balance = s.UserBalanceGet(selected.UserId);
                        user.AvailableTime = balance.AvailableTime;
                    }
                    SelectedItemPreviewBalance = user;
                }
                else
                    SelectedItemPreviewBalance = null;
            }
        }
    }

    /// <summary>
    /// A guest list for multi-login whose commands are assigned from outside; ContinueAllCommand
    /// can be set only within its assembly.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class MultiLoginReservedGuestsViewModel : ItemsListViewModelBaseOfType<ReservedGuestViewModel, MultiLoginReservedGuestsView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public MultiLoginReservedGuestsViewModel(MultiLoginReservedGuestsView view) : base(view)
        {
        }

        public IExecutionChangedAwareCommand ContinueCommand { get; set; }
        public IExecutionChangedAwareCommand CloseCommand { get; set; }
        public SimpleCommand<object,object> ContinueAllCommand { get; internal set; }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            // ContinueAllCommand may be unassigned, so it is null-checked before its can-execute
            // state is refreshed.
            ContinueAllCommand?.RaiseCanExecuteChanged();
        }

        public void OnImportsSatisfied()
        {

        }
    }

    /// <summary>
    /// The per-slot state of one guest: the host, the slot, the chosen group and user, and whether
    /// the row is enabled.
    /// </summary>
    public class ReservedGuestViewModel : PropertyChangedBase
    {
        public IManagerHostViewModel Host { get; set; }
        public int HostId { get; set; }
        public int HostNumber { get; set; }
        public string HostName { get; set; }

        private int? slotNumber;
        public int? SlotNumber
        {
            get { return slotNumber; }
            set
            {
                SetProperty(ref slotNumber, value);
                RaisePropertyChanged("SlotDisplayNumber");
            }
        }

        /// <summary>
        /// Shows the zero-based SlotNumber counted from one: slot 0 shows "1" and slot 2 shows "3";
        /// with no slot it also shows "1".
        /// </summary>
        public string SlotDisplayNumber
        {
            get
            {
                if(SlotNumber.HasValue)
                    return (SlotNumber.Value+1).ToString();
                return "1";
            }
        }

        public int? SelectedUserGroupId { get; set; }
        public string SelectedUserGroupName { get; set; }

        private int? selectedUserId;
        public int? SelectedUserId
        {
            get { return selectedUserId; }
            set
            {
                SetProperty(ref selectedUserId, value);
                RaisePropertyChanged("SelectedUserId");
            }
        }

        private UserMemberViewModel user;
        public UserMemberViewModel User
        {
            get { return user; }
            set
            {
                SetProperty(ref user, value);
                RaisePropertyChanged("User");
            }
        }

        private bool enabled = true;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                SetProperty(ref enabled, value);
                RaisePropertyChanged("Enabled");
            }
        }
    }

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class MultiLoginViewModel : ItemsListViewModelBaseOfType<MultiLoginGuestViewModel, MultiLoginView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public MultiLoginViewModel(MultiLoginView dialog) : base (dialog)
        {
            // Item property tracking is turned on so that OnItemPropertyChanged sees changes to
            // each guest's Selected flag.
            IsItemsPropertyChangeTracking = true;
        }

        public SimpleCommand<object,object> SellCommand { get; internal set; }
        public SimpleCommand<object, object> DepositCommand { get; internal set; }

        List<UserGroupViewModel> guestGroups;
        public List<UserGroupViewModel> GuestGroups
        {
            get { return guestGroups; }
            set
            {
                SetProperty(ref guestGroups, value);
                RaisePropertyChanged("GuestGroups");
            }
        }

        UserGroupViewModel selectedGuestGroup;
        public UserGroupViewModel SelectedGuestGroup
        {
            get { return selectedGuestGroup; }
            set
            {
                SetProperty(ref selectedGuestGroup, value);
                RaisePropertyChanged("SelectedGuestGroup");
            }
        }

        bool canChangeGuestGroup = true;
        public bool CanChangeGuestGroup
        {
            get { return canChangeGuestGroup; }
            set
            {
                SetProperty(ref canChangeGuestGroup, value);
                RaisePropertyChanged("CanChangeGuestGroup");
            }
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx e)
        {
            base.OnPropertyChanged(sender, e);

            // A change of guest group calls ResetCommands to refresh the command states.
            if (e.PropertyName == "SelectedGuestGroup")
            {
                ResetCommands();
            }

        }

        protected override void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            // Selecting or clearing a guest also refreshes the command states.
            if(e.PropertyName == "Selected")
            {
                ResetCommands();
            }
        }

        /// <summary>
        /// The group may change only when at least one guest is selected and none of the selected
        /// guests already has a group. Two selected guests without a group give true, one of them
        /// with group 3 gives false, and no selection gives false.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            SellCommand?.RaiseCanExecuteChanged();
            DepositCommand?.RaiseCanExecuteChanged();
			var guestsWhoGotReservation = Items.Where(a => a.Selected);
            if(guestsWhoGotReservation.Count() > 0)
            {
                if(guestsWhoGotReservation.Where(a=>a.SelectedUserGroupId!= null).Count()>0)
                {
					CanChangeGuestGroup = false;
				}
                else
                {
					CanChangeGuestGroup = true;
				}
			}
            else
            {
				CanChangeGuestGroup = false;
			}

		}

        public void OnImportsSatisfied()
        {

        }
    }

    /// <summary>
    /// A guest row with a Selected flag, which MultiLoginViewModel counts when it decides
    /// CanChangeGuestGroup.
    /// </summary>
    public class MultiLoginGuestViewModel : ReservedGuestViewModel
    {
        private bool selected;
		public bool Selected
        {
            get { return selected; }
            set
            {
                SetProperty(ref selected, value);
                RaisePropertyChanged("Selected");
            }
        }
    }

    /// <summary>
    /// A billing options dialog that shows UserBillingOptionsView for the imported payment user;
    /// the three Allow flags are plain properties that raise no change notification.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserBillingOptionsViewModel : DialogViewModelBase<BaseDialog>
    {

        [Import] public PaymentUserViewModel UserViewModel { get; protected set; }

        [ImportingConstructor]
        public UserBillingOptionsViewModel(BaseDialog dialog, UserBillingOptionsView view) : base(dialog)
        {
            dialog.Content = view;
        }

        public bool AllowFixedTime { get; set; }
        public bool AllowTimeOffers { get; set; }
        public bool AllowDeposits { get; set; }

    }
}
