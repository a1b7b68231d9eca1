/*
 * Builds the hosts screen of the manager. It registers the host context menu and keyboard
 * shortcuts, wires the hosts view model and its filtered collection views, and turns each command
 * into calls on CurrentService or into ManagerToServiceOpType operations sent per host. Layout
 * groups are loaded into a dictionary during enumeration. They are applied to host positions and
 * the background image when the selected group changes or an update event arrives, and written
 * back through a 5-second debounced save after icons move. Entity events keep that dictionary, the
 * image cache and the host-group map current, and open dialogs set flags so RFID scans can be
 * deferred.
 */
using NetLib;
using Welvinex.Server;
using Welvinex.Server.Exceptions;
using CoreLib;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using IntegrationLib;
using Manager.Services;
using DataInterfaces;
using Manager.ViewModels;
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using SharedLib.Extensions;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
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
using System.Windows.Media.Imaging;
using TransformLib;

namespace Manager.Modules
{
    /// <summary>
    /// The class is exported under every contract listed, so other parts reach host view models,
    /// host groups and host layout groups through this single module. The plugin metadata names
    /// localized resource keys for the title and description plus an icon resource, and
    /// DisplayOrder 0 is exposed as export metadata for whoever reads it.
    /// </summary>
    [PluginMetadata(
       nameof(Properties.Resources.MODULE_HOSTS),
       "1",
       nameof(Properties.Resources.MODULE_HOSTS_DESCRIPTION),
       IconResource = "appbar_monitor")]
    [ExportMetadata("DisplayOrder", 0)]
    [Export(typeof(IHostViewModelExposer))]
    [Export(typeof(IManagerPlugableModule))]
    [Export(typeof(IViewModelLocatorList<IManagerHostViewModel>))]
    [Export(typeof(IHostViewModelLocator))]
    [Export(typeof(IEntityLocator<HostGroup>))]
    [Export(typeof(IEntityLocator<HostLayoutGroup>))]
    [Export]
    public class HostsModule : PlugableMultiHostModuleBase<IManagerHostViewModel>, IHostViewModelLocator, IViewModelLocatorList<IManagerHostViewModel>, IEntityLocator<HostGroup>, IEntityLocator<HostLayoutGroup>, IRFIDReceiver
    {
        #region Fields

        /// <summary>
        /// Backing store for HostLayoutGroups, keyed by layout group id. It is created lazily by
        /// the property, replaced wholesale in OnEnumerate, and edited in place by layout entity
        /// events.
        /// </summary>
        private Dictionary<int, HostLayoutGroup> hostLayoutGroups;
        /// <summary>
        /// One-shot debounce timer for layout saves. It is created on the first DeferLayoutSave
        /// call, re-armed on each layout change, and disarmed while a layout change or a rectangle
        /// drag is in progress.
        /// </summary>
        private Timer layoutSaveTimer;
        /// <summary>
        /// Non-null while the user has picked someone to move and has not yet clicked a target
        /// host.
        /// </summary>
        private IUserMemberViewModel movingUser;
        /// <summary>
        /// Menu items shown as the view's binders when no host is selected (reset layout, lock,
        /// snap to grid, and the background commands), as switched in OnSelectionChanged.
        /// </summary>
        private List<IMenuItemViewModel> layoutMenuBinders = new List<IMenuItemViewModel>();
        private readonly List<IMenuItemViewModel> mainMenuBinders = new List<IMenuItemViewModel>();
        /// <summary>
        /// Background image bytes per layout group id. Entries are filled on first apply and
        /// overwritten by image entity events. A null result from the service is stored as well, so
        /// that group is not fetched again.
        /// </summary>
        private readonly Dictionary<int, byte[]> layoutImageCache = new Dictionary<int, byte[]>();
        /// <summary>
        /// Guards creation and re-arming of layoutSaveTimer and is held by the timer callback for
        /// the whole save, so overlapping saves cannot run and a DeferLayoutSave call waits while a
        /// save is in progress.
        /// </summary>
        private readonly object LAYOUT_LOCK = new object();
        /// <summary>
        /// Spacing added between icons when OnResetLayout packs hosts into a grid. It is readonly
        /// and not set in the constructor shown, so it keeps its default value.
        /// </summary>
        private readonly int ICON_MARGIN;
        /// <summary>
        /// Set by the advanced-login and edit commands while their dialog is awaited.
        /// HandleRFIDScannerServiceScan reads it.
        /// </summary>
        private bool advancedLoginModuleIsVisible;
        /// <summary>
        /// True while the find-user dialog of OnUserLogin is open, so RFID scans are claimed by
        /// this module instead of starting a login.
        /// </summary>
        private bool findUserViewModelIsVisible;
        /// <summary>
        /// True while a sale, deposit or multi-guest login popup is awaited. It is cleared in each
        /// handler's finally block.
        /// </summary>
        private bool userPopupIsVisible;
        /// <summary>
        /// Kept so that OnCanGuestLogin can switch the header between the single-guest and
        /// multiple-guest texts each time can-execute is queried.
        /// </summary>
        private IManagerMenuItemViewModel guest_login_root;
        /// <summary>
        /// Default icon size in layout units. It is applied to hosts without a stored layout, to
        /// new layout rows and to every row on reset.
        /// </summary>
        private int ICON_WIDTH = 72;
        private int ICON_HEIGHT = 72;
        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless importing constructor. All dependencies arrive through the [Import]
        /// properties after construction, so nothing here may touch ViewModel, MenuService or the
        /// views.
        /// </summary>
        [ImportingConstructor]
        public HostsModule()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shared helper that performs the login, move, sale, deposit, withdraw, asset and billing
        /// dialogs and service calls for the commands below.
        /// </summary>
        [Import]
        private SharedFunctionsModule UserHelper
        {
            get;
            set;
        }

        [Import]
        private HostsViewModel ViewModel
        {
            get;
            set;
        }

        [Import]
        private HostLayoutGroupViewModel LayoutGroupsViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Used to resolve a user id from a server event into its view model, so the host it sits
        /// on can be found.
        /// </summary>
        [Import]
        private IViewModelLocator<UserGroupViewModel> UserGroupLocator
        {
            get;
            set;
        }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator
        {
            get;
            set;
        }

        /// <summary>
        /// Target of the reserve command. The selected hosts are handed to its editor as a
        /// prefilled reservation.
        /// </summary>
        [Import]
        public ReservationsModule ReservationsModule
        {
            get;
            protected set;
        }

        /// <summary>
        /// Selection comes from the hosts view model. The can-execute predicates and handlers below
        /// read these on every query, so they reflect the current UI selection rather than a
        /// snapshot.
        /// </summary>
        protected override IManagerHostViewModel SelectedItem => ViewModel.SelectedItem;

        protected override IEnumerable<IManagerHostViewModel> SelectedItems => ViewModel.SelectedItems;

        private Dictionary<int, byte[]> LayoutImageCache => layoutImageCache;

        /// <summary>
        /// Double-checked lazy creation under the inherited DEFAULT_OP_LOCK, so concurrent first
        /// readers share one dictionary. The setter replaces the whole map without taking the lock.
        /// </summary>
        private Dictionary<int, HostLayoutGroup> HostLayoutGroups
        {
            get
            {
                if (hostLayoutGroups == null)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        if (hostLayoutGroups == null)
                        {
                            hostLayoutGroups = new Dictionary<int, HostLayoutGroup>();
                        }
                    }
                }
                return hostLayoutGroups;
            }
            set => hostLayoutGroups = value;
        }

        /// <summary>
        /// Derived from MovingUser. The MovingUser setter raises its change notification by hand so
        /// bindings on this flag update.
        /// </summary>
        private bool IsMovingUser => MovingUser != null;

        public IUserMemberViewModel MovingUser
        {
            get => movingUser;
            // SetProperty notifies for MovingUser itself. The extra RaisePropertyChanged covers
            // the computed IsMovingUser, which would otherwise never notify.
            protected set
            {
                _ = SetProperty(ref movingUser, value);
                RaisePropertyChanged(nameof(IsMovingUser));
            }
        }

        [Import(typeof(HostsSideView))]
        public override FrameworkElement SideView
        {
            get;
            protected set;
        }

        [Import(typeof(HostsMainView))]
        public override FrameworkElement MainView
        {
            get;
            protected set;
        }

        [Import]
        private ShellView ShellView
        {
            get;
            set;
        }

        /// <summary>
        /// A second import of the main view typed as HostsMainView, used to reach its named
        /// children (graphical_view and _hosts_data_grid) for cursors and the drag-rectangle event.
        /// </summary>
        [Import(typeof(HostsMainView))]
        private HostsMainView View
        {
            get;
            set;
        }

        #endregion

        #region Methods

        #region IPlugableModule

        /// <summary>
        /// Builds every hosts context-menu entry in display order, then the layout-only menu,
        /// keyboard and mouse bindings, view model defaults, the three state views, and the shell
        /// event hooks. It sets the DataContexts last, once the view model is fully configured.
        /// </summary>
        public override void Initialize()
        {
            // The menu area must exist before items are created in KnownMenuArea.HostsModule
            // below.
            _ = MenuService.CreateMenuArea(KnownMenuArea.HostsModule);
            IManagerMenuItemViewModel login = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "LOGIN",
                header: Loc("LOGIN"));
            // The Shortcut strings are only labels. The working key gestures are the KeyBindings
            // added to MainView further down.
            login.Shortcut = "CTRL+L";
            login.IconResource = "appbar_people_arrow_right";
            login.Command = new ClaimAwareCommand<object, object>(OnCanUserLogin, OnUserLogin);

            IManagerMenuItemViewModel logout = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "LOGOUT",
                header: Loc("LOGOUT"));
            logout.Shortcut = "CTRL+ALT+L";
            logout.IconResource = "appbar_people_arrow_left";
            logout.Command = new ClaimAwareCommand<object, object>(OnCanUserLogout, OnUserLogout);

            // Kept in a field because its header is rewritten by OnCanGuestLogin depending on how
            // many hosts are selected.
            guest_login_root = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "GUEST-LOGIN",
                header: Loc("GUEST"));
            guest_login_root.IconResource = "appbar_people_arrow_right";
            guest_login_root.Command = new ClaimAwareCommand<object, object>(OnCanGuestLogin, OnGuestLogin);

            IMenuItemViewModel guest_login_advanced = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "ADVANCED-LOGIN",
                header: Loc("ADVANCED"));
            guest_login_advanced.IconResource = "appbar_group";
            guest_login_advanced.Command = new ClaimAwareCommand<object, object>(OnCanAdvancedLogin, OnAdvancedLogin);

            // Separators are ordinary menu entries flagged IsSeperator. The keys only need to be
            // unique within the area.
            IMenuItemViewModel sep1 = MenuService.CreateMenu(
               area: KnownMenuArea.HostsModule,
               key: "HOSTS-MOVE-SEP",
               header: "Hosts-Seperator");
            sep1.IsSeperator = true;

            IMenuItemViewModel user_move = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "USER-MOVE",
                header: Loc("MOVE"));
            user_move.IconResource = "appbar_reply_people";
            user_move.Command = new ClaimAwareCommand<object, object>(OnCanUserMove, OnUserMove);

            IManagerMenuItemViewModel sep2 = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "HOSTS-LOGIN_SEP",
                header: "Hosts-Seperator");
            sep2.IsSeperator = true;

            // A fresh GUID key per item keeps these entries unique without naming them. Only items
            // looked up later get fixed keys.
            IManagerMenuItemViewModel sale = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("SELL"),
                checkable: false,
                icon: "appbar_shopping",
                canExecute: OnCanSaleCommand,
                execute: OnSaleCommand);
            sale.Shortcut = "CTRL+S";

            IManagerMenuItemViewModel close_balance = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("CLOSE_BALANCE"),
                checkable: false,
                icon: "appbar_math_plus_minus",
                canExecute: OnCanCloseBalance,
                execute: OnCloseBalance);
            close_balance.Shortcut = "CTRL+B";

            IManagerMenuItemViewModel deposit = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("COMMAND_DEPOSIT"),
                checkable: false,
                icon: "appbar_money",
                canExecute: OnCanDepositCommand,
                execute: OnDepositCommand);
            deposit.Shortcut = "CTRL+D";

            IManagerMenuItemViewModel withdraw = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("COMMAND_WITHDRAW"),
                checkable: false,
                canExecute: OnCanWithdrawCommand,
                execute: OnWithdrawCommand);
            withdraw.Shortcut = "CTRL+ALT+D";

            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("COMMAND_BILLING_OPTIONS"),
                checkable: false,
                icon: "appbar_source_fork",
                canExecute: OnCanSetBillingOptions,
                execute: OnSetBillingOptions);

            withdraw.IsVectorIcon = true;

            // Created with the fixed KnownMenuItem.Hosts_Allow_Negative key so OnSelectionChanged
            // and the user event handlers can find it with TryGetMenuItem and set its check mark.
            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: KnownMenuItem.Hosts_Allow_Negative,
                header: Loc("ALLOW_TIME_CREDIT"),
                checkable: true,
                canExecute: OnCanSetNegativeBalance,
                execute: OnSetNegativeBalance);

            IManagerMenuItemViewModel sep3 = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(), header: "HOST-ASSET-SEPERATOR");
            sep3.IsSeperator = true;

            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("CHECK_OUT"),
                checkable: false,
                icon: "appbar_inbox_out",
                canExecute: OnCanCheckOutCommand,
                execute: OnCheckOutCommand);

            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("CHECK_IN"),
                checkable: false,
                icon: "appbar_inbox_in",
                canExecute: OnCanCheckInCommand,
                execute: OnCheckInCommand);

            IManagerMenuItemViewModel sep4 = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: "FIN-SEPERATOR");
            sep4.IsSeperator = true;

            // The three power entries share one command pair and differ only by CommandParameter,
            // which OnCanSetHostPowerState and OnSetHostPowerState switch on.
            IManagerMenuItemViewModel turn_on = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-turn-on",
                header: Loc("TURN_ON"));
            turn_on.IconResource = "appbar_power";
            turn_on.CommandParameter = PowerStates.Start;
            turn_on.Command = new ClaimAwareCommand<object, object>(OnCanSetHostPowerState, OnSetHostPowerState);
            turn_on.Shortcut = "CTRL+T";

            IManagerMenuItemViewModel turn_off = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-turn-off",
                header: Loc("TURN_OFF"));
            turn_off.IconResource = "appbar_moon";
            turn_off.CommandParameter = PowerStates.Off;
            turn_off.Command = new ClaimAwareCommand<object, object>(OnCanSetHostPowerState, OnSetHostPowerState);
            turn_off.Shortcut = "CTRL+ALT+T";

            IManagerMenuItemViewModel restart = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-restart",
                header: Loc("RESTART"));
            restart.IconResource = "appbar_reset";
            restart.CommandParameter = PowerStates.Restart;
            restart.Command = new ClaimAwareCommand<object, object>(OnCanSetHostPowerState, OnSetHostPowerState);
            restart.Shortcut = "CTRL+R";

            IManagerMenuItemViewModel sep5 = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-power_sep",
                header: "Power-Seperator");
            sep5.IsSeperator = true;

            // Control and view share the same handler. The boolean parameter is the isViewed flag
            // passed to the remote desktop module, false for control and true for view-only.
            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("CONTROL"),
                checkable: false,
                icon: "appbar_hardware_mouse",
                canExecute: OnCanRemoteControlCommand,
                execute: OnRemoteControlCommand,
                commandParameter: false);

            _ = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: Guid.NewGuid().ToString(),
                header: Loc("VIEW"),
                checkable: false,
                icon: "appbar_eye",
                canExecute: OnCanRemoteControlCommand,
                execute: OnRemoteControlCommand,
                commandParameter: true);

            IManagerMenuItemViewModel remote_sep = MenuService.CreateMenu(
               area: KnownMenuArea.HostsModule,
               key: "remote-sep",
               header: "Remote-Seperator");
            remote_sep.IsSeperator = true;

            IManagerMenuItemViewModel reserve = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-add-to-reservation",
                header: Loc("RESERVE"));
            reserve.IconResource = "appbar_calendar";
            reserve.Command = new ClaimAwareCommand<object, object>(OnCanSetHostToReservation, OnSetHostToReservation);

            IManagerMenuItemViewModel sep6 = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "reservation-sep",
                header: "Reservation-Seperator");
            sep6.IsSeperator = true;

            // Parent entry for the module submenu. Its own execute does nothing, and its
            // can-execute enables it when the operator holds either the restart-module claim or
            // the maintenance claim.
            IManagerMenuItemViewModel module = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "HOSTS-MODULE",
                header: Loc("MODULE"),
                checkable: false,
                canExecute: _ => HasClaim(WelvinexClaimTypes.HOST_CONTROL_RESTART_MODULE) || HasClaim(WelvinexClaimTypes.HOST_MAINTENANCE),
                execute: _ => { });

            // Children of this entry are created with area set to maintenance.Key, which nests
            // them under it.
            IManagerMenuItemViewModel maintenance = MenuService.CreateMenu(
                area: module.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("MAINTENANCE"),
                checkable: false,
                icon: "appbar_monitor_to",
                canExecute: _ => HasClaim(WelvinexClaimTypes.HOST_CONTROL_RESTART_MODULE),
                execute: _ => { });

            // Enter and exit maintenance pass true and false. OnCanSetMaintenance casts the
            // parameter to bool, so it must stay a bool here.
            MenuService.CreateMenu(
                area: maintenance.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("ENTER"),
                checkable: false,
                icon: "appbar_door_enter",
                canExecute: OnCanSetMaintenance,
                execute: OnSetMaintenance,
                commandParameter: true);

            MenuService.CreateMenu(
                area: maintenance.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("EXIT"),
                checkable: false,
                icon: "appbar_door_leave",
                canExecute: OnCanSetMaintenance,
                execute: OnSetMaintenance,
                commandParameter: false);

            // The literal "HOSTS-MODULE" matches the key of the module entry above, which places
            // restart and terminate in that submenu.
            MenuService.CreateMenu(
                area: "HOSTS-MODULE",
                key: Guid.NewGuid().ToString(),
                header: Loc("RESTART"),
                checkable: false,
                icon: "icon-computer",
                canExecute: OnCanSetModuleState,
                execute: OnSetModuleState,
                commandParameter: ModuleManagement.Restart);

            MenuService.CreateMenu(
                area: "HOSTS-MODULE",
                key: Guid.NewGuid().ToString(),
                header: Loc("TERMINATE"),
                checkable: false,
                icon: "icon-computer",
                canExecute: OnCanSetModuleState,
                execute: OnSetModuleState,
                commandParameter: ModuleManagement.ApplicationTerminate);

            IManagerMenuItemViewModel system = MenuService.CreateMenu(
               area: KnownMenuArea.HostsModule,
               key: "HOSTS-SYSTEM",
               header: Loc("SYSTEM"));
            system.IconResource = "appbar_cog";

            // Lock and unlock pass true and false. OnSetHostLockState parses param.ToString(), so
            // any value whose text is "True" or "False" works.
            IManagerMenuItemViewModel system_lock = MenuService.CreateMenu(
                area: system.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("LOCK"),
                checkable: false,
                icon: "appbar_lock",
                canExecute: OnCanSetHostLockState,
                execute: OnSetHostLockState,
                commandParameter: true);
            system_lock.IsVectorIcon = true;

            IManagerMenuItemViewModel system_unlock = MenuService.CreateMenu(
                area: system.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("UNLOCK"),
                checkable: false,
                icon: "appbar_unlock",
                canExecute: OnCanSetHostLockState,
                execute: OnSetHostLockState,
                commandParameter: false);
            system_unlock.IsVectorIcon = true;

            // The order-state entries pass isOutOfOrder: false marks hosts in order and true marks
            // them out of order.
            _ = MenuService.CreateMenu(
                area: system.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("IN_ORDER"),
                checkable: false,
                icon: "appbar_thumbs_up",
                canExecute: OnCanSetHostOrderState,
                execute: OnSetHostOrderState,
                commandParameter: false);

            IManagerMenuItemViewModel system_out_of_order = MenuService.CreateMenu(
                area: system.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("OUT_OF_ORDER"),
                checkable: false,
                icon: "appbar_thumbs_down",
                canExecute: OnCanSetHostOrderState,
                execute: OnSetHostOrderState,
                commandParameter: true);
            system_out_of_order.IsVectorIcon = true;

            // The security parent is gated by the HOST_SECURITY claim. Its children send
            // SetHostSecurityState with enable true or false.
            IManagerMenuItemViewModel security = MenuService.CreateMenu(
                area: KnownMenuArea.HostsModule,
                key: "hosts-security",
                header: Loc("SECURITY"),
                checkable: false,
                icon: "appbar_shield",
                canExecute: _ => HasClaim(WelvinexClaimTypes.HOST_SECURITY),
                execute: _ => { });

            _ = MenuService.CreateMenu(
                area: security.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("ENABLE"),
                checkable: false,
                icon: "appbar_shield",
                canExecute: OnCanSetHostSecurityState,
                execute: OnSetHostSecurityState,
                commandParameter: true);

            _ = MenuService.CreateMenu(
                area: security.Key,
                key: Guid.NewGuid().ToString(),
                header: Loc("DISABLE"),
                checkable: false,
                icon: "appbar_shield_alert",
                canExecute: OnCanSetHostSecurityState,
                execute: OnSetHostSecurityState,
                commandParameter: false);

            // These items are created outside any area and collected in layoutMenuBinders. They
            // are shown only when no host is selected.
            ManagerMenuItemViewModel menu;

            menu = MenuService.CreateMenuItem(
                header: Loc("MH_RESET_LAYOUT"),
                checkable: false,
                canExecute: OnCanResetLayout,
                execute: OnResetLayout);
            layoutMenuBinders.Add(menu);

            menu = MenuService.CreateMenuItem(
                header: Loc("MH_LOCK_LAYOUT"),
                checkable: true,
                canExecute: OnCanLockLayout,
                execute: OnLockLayout);
            // The checked states start true to match IsLayoutLocked and IsSnappingToGrid, which
            // are set to true further down.
            menu.IsChecked = true;
            layoutMenuBinders.Add(menu);

            menu = MenuService.CreateMenuItem(
                header: Loc("MH_SNAP_TO_GRID"),
                checkable: true,
                canExecute: OnCanSnapToGrid,
                execute: OnSnapToGrid);
            menu.IsVectorIcon = true;
            menu.IsChecked = true;
            layoutMenuBinders.Add(menu);

            menu = MenuService.CreateMenuItem();
            menu.IsSeperator = true;
            layoutMenuBinders.Add(menu);

            // Both background entries call OnSetBackground. False opens a file picker, and true
            // clears the image.
            menu = MenuService.CreateMenuItem(
                header: Loc("MH_SET_BACKGROUND"),
                checkable: false,
                canExecute: OnCanSetBackground,
                execute: OnSetBackground,
                commandParameter: false);
            layoutMenuBinders.Add(menu);

            menu = MenuService.CreateMenuItem(
                header: Loc("MH_RESET_BCKGROUND"),
                checkable: false,
                canExecute: OnCanSetBackground,
                execute: OnSetBackground,
                commandParameter: true);
            layoutMenuBinders.Add(menu);

            // Keyboard shortcuts are attached to MainView, so they fire only while focus is inside
            // the hosts view.
            MainView.InputBindings.Add(new KeyBinding(login.Command, new KeyGesture(Key.L, ModifierKeys.Control)));
            MainView.InputBindings.Add(new KeyBinding(logout.Command, new KeyGesture(Key.L, ModifierKeys.Alt | ModifierKeys.Control)));
            MainView.InputBindings.Add(new KeyBinding(sale.Command, new KeyGesture(Key.S, ModifierKeys.Control)));
            MainView.InputBindings.Add(new KeyBinding(close_balance.Command, new KeyGesture(Key.B, ModifierKeys.Control)));
            MainView.InputBindings.Add(new KeyBinding(deposit.Command, new KeyGesture(Key.D, ModifierKeys.Control)));
            MainView.InputBindings.Add(new KeyBinding(withdraw.Command, new KeyGesture(Key.D, ModifierKeys.Alt | ModifierKeys.Control)));
            // A KeyBinding does not inherit the menu item's CommandParameter. Without copying it,
            // the power commands would receive null and OnCanSetHostPowerState would return false.
            KeyBinding turn_on_binding = new KeyBinding(turn_on.Command, new KeyGesture(Key.T, ModifierKeys.Control));
            turn_on_binding.CommandParameter = turn_on.CommandParameter;
            MainView.InputBindings.Add(turn_on_binding);
            KeyBinding turn_off_binding = new KeyBinding(turn_off.Command, new KeyGesture(Key.T, ModifierKeys.Alt | ModifierKeys.Control));
            turn_off_binding.CommandParameter = turn_off.CommandParameter;
            MainView.InputBindings.Add(turn_off_binding);
            KeyBinding restart_binding = new KeyBinding(restart.Command, new KeyGesture(Key.R, ModifierKeys.Control));
            restart_binding.CommandParameter = restart.CommandParameter;
            MainView.InputBindings.Add(restart_binding);

            // Initial view state: overview mode, layout locked and snapping on, consistent with
            // the check marks of the layout menu items.
            ViewModel.CurrentViewType = HostsViewType.Overview;
            ViewModel.IsLayoutLocked = true;
            ViewModel.IsSnappingToGrid = true;
            ViewModel.SelectionChanged += OnSelectionChanged;
            // The view model shares the module's Items collection, so host additions and removals
            // show up without extra wiring.
            ViewModel.SetItemSource(Items);

            // Hosts are sorted by Number. Live filtering on IsDeleted drops deleted hosts from the
            // view as soon as the flag changes, without a manual refresh.
            ViewModel.ItemsView.SortDescriptions.Add(new SortDescription(nameof(IHostViewModel.Number), ListSortDirection.Ascending));
            ViewModel.LiveShapingView.IsLiveFiltering = true;
            ViewModel.LiveShapingView.LiveFilteringProperties.Add(nameof(HostViewModelBase.IsDeleted));
            ViewModel.ItemsView.Filter = OnHostFilter;

            ViewModel.EditCommand = new ClaimAwareCommand<object, object>(OnCanUserEditCommand, OnUserEditCommand);
            // A left double-click anywhere in the main view runs the edit command, which opens
            // advanced login for the single selected host.
            MainView.InputBindings.Add(new MouseBinding(ViewModel.EditCommand, new MouseGesture(MouseAction.LeftDoubleClick)));

            // Starts with the layout menu, because nothing is selected yet. OnSelectionChanged
            // swaps the binders later.
            ViewModel.Binders = layoutMenuBinders;
            ViewModel.LayoutChanged += OnLayoutChanged;
            ViewModel.LayoutChanging += OnLayoutChanging;

            // Changing the selected layout group reapplies positions and background through
            // OnHostLayoutGroupsSelectedChanged.
            ViewModel.LayoutGroups.SelectedChanged += OnHostLayoutGroupsSelectedChanged;

            // Free Hosts
            var free = new ListCollectionView(Items)
            {
                IsLiveFiltering = true,
                Filter = OnFreeHostFilter
            };
            // Live filtering re-runs OnFreeHostFilter for an item whenever one of the listed
            // properties changes on it.
            free.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.IsDeleted));
            free.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.UsersCount));
            ViewModel.Free = free;

            // In Use Hosts
            var inUse = new ListCollectionView(Items)
            {
                IsLiveFiltering = true,
                Filter = OnInUseHostFilter
            };
            // The in-use view refilters when a host's user count or deleted flag changes.
            inUse.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.IsDeleted));
            inUse.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.UsersCount));
            ViewModel.InUse = inUse;

            // Out Of Order
            var outOfOrder = new ListCollectionView(Items)
            {
                IsLiveFiltering = true,
                Filter = OnOutOfOrderHostFilter
            };
            // The out-of-order view refilters on IsOutOfOrder and IsDeleted. A host can appear
            // here and in the in-use view at the same time.
            outOfOrder.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.IsDeleted));
            outOfOrder.LiveFilteringProperties.Add(nameof(HostEndpointViewModel.IsOutOfOrder));
            ViewModel.OutOfOrder = outOfOrder;

            // Hooks on the whole shell, so Escape and a click anywhere can finish or cancel a
            // pending user move even outside the hosts view.
            ShellView.PreviewKeyDown += OnShellPreviewKeyDown;
            ShellView.PreviewMouseDown += OnShellViewPreviewMouseDown;

            // Starting a rectangle drag in the graphical view stops any pending layout save and
            // cancels a user move.
            View.graphical_view.IsDraggingRect += OnGraphicalViewIsDraggingRect;

            SideView.DataContext = ViewModel;
            MainView.DataContext = ViewModel;
        }

        /// <summary>
        /// Clears view model state after the base stop logic has run.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            ViewModel.Reset();
        }

        /// <summary>
        /// Builds the argument array for a manager-to-service operation: operation type, host id,
        /// then the extra values flattened in. For example, (Power, 5, [Start]) gives [Power, 5,
        /// Start].
        /// </summary>
        private object[] CreateHostOpParams(ManagerToServiceOpType opType, int hostId, params object[] parameters)
        {
            return new object[] { opType, hostId }.Concat(parameters).ToArray();
        }

        /// <summary>
        /// Starts one operation per host without awaiting any of them. Failures are only traced by
        /// OnTaskFault, so callers return immediately and never see an error. The hosts sequence is
        /// enumerated once, at call time.
        /// </summary>
        private void AsyncExecute(IEnumerable<IHostViewModel> hosts, ManagerToServiceOpType opType, params object[] parameters)
        {
            foreach (var host in hosts)
            {
                // The continuation runs only when the task faults. Its state array carries the op
                // type, host and parameters in that order for the trace message.
                _ = StartOperationAsync(CreateHostOpParams(opType, host.Id, parameters))
                    .ContinueWith(OnTaskFault, new object[] { opType, host, parameters }, TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        /// <summary>
        /// Unpacks the state array built in AsyncExecute: index 0 op type, 1 host, 2 the parameter
        /// array.
        /// </summary>
        private void OnTaskFault(Task t, object state)
        {
            object[] temp = (object[])state;
            object opType = temp[0];
            object host = temp[1];
            object parameters = temp[2];

            Trace.WriteLine((string.Format("Operation : {0} failed for {1} with {2}", opType, host, t.Exception.Message)));
        }

        /// <summary>
        /// Runs the synchronous dispatcher operation on a thread-pool thread and blocks there until
        /// it completes. An exception from StartEx or WaitCompleteEx faults the returned task.
        /// </summary>
        private Task StartOperationAsync(params object[] parameters)
        {
            return Task.Run(() =>
            {
                ISyncOperation operation = CurrentService.Dispatcher.CreateSyncOperation(CommandType.ManagerToService, parameters);
                operation.StartEx();
                operation.WaitCompleteEx();
            });
        }

        /// <summary>
        /// Enters move mode: rejects null, stores the user and shows a hand cursor on both the
        /// graphical view and the data grid until ResetMovingUser runs.
        /// </summary>
        private void SetMovingUser(IUserMemberViewModel user)
        {
            MovingUser = user ?? throw new ArgumentNullException(nameof(user));
            Cursor cursor = Cursors.Hand;
            View.graphical_view.Cursor = cursor;
            View._hosts_data_grid.Cursor = cursor;
        }

        /// <summary>
        /// Leaves move mode and restores the default cursors. It is safe to call when no move is
        /// pending.
        /// </summary>
        private void ResetMovingUser()
        {
            MovingUser = null;
            View._hosts_data_grid.Cursor = null;
            View.graphical_view.Cursor = null;
        }

        /// <summary>
        /// Debounces layout saves. The first call creates a disabled timer (due time -1), and every
        /// call re-arms it for a single tick 5000 ms ahead. Changes at t=0 s and t=3 s therefore
        /// produce one save at about t=8 s.
        /// </summary>
        private void DeferLayoutSave()
        {
            lock (LAYOUT_LOCK)
            {
                if (layoutSaveTimer == null)
                {
                    // The callback runs on a thread-pool thread, holds LAYOUT_LOCK for the whole
                    // save, and blocks on SaveCurrentLayoutAsync. Any exception is traced instead
                    // of escaping the timer thread.
                    layoutSaveTimer = new Timer(p =>
                    {
                        try
                        {
                            lock (LAYOUT_LOCK)
                            {
                                SaveCurrentLayoutAsync().Wait();
                            }
                        }
                        catch (Exception x)
                        {
                            TraceException(x);
                        }
                    }, null, -1, -1);
                }
                _ = layoutSaveTimer.Change(5000, -1);
            }
        }

        /// <summary>
        /// Writes current host positions into the selected layout group and sends the whole group
        /// to the service. It adds rows for hosts that have none, copies X, Y, Width and Height
        /// from every host, and removes rows whose host is no longer in Items. It does nothing when
        /// no group is selected or the id is not cached.
        /// </summary>
        private async Task SaveCurrentLayoutAsync()
        {
            if (LayoutGroupsViewModel.SelectedItem?.Id is int seletedId && HostLayoutGroups.TryGetValue(seletedId, out HostLayoutGroup currentLayoutGroup))
            {
                // Keyed by HostId. ToDictionary throws if the group holds two rows for the same
                // host.
                var layouts = currentLayoutGroup.Layouts.ToDictionary(x => x.HostId, y => y);

                var hosts = Items.ToList();
                hosts.ForEach(x =>
                {
                    // New rows get the default icon size and the group id. They are added to both
                    // the group and the lookup so the next pass can index every host.
                    if (!layouts.ContainsKey(x.Id))
                    {
                        var layout = new HostLayoutGroupLayout()
                        {
                            HostId = x.Id,
                            Width = ICON_WIDTH,
                            Height = ICON_HEIGHT,
                            HostLayoutGroupId = currentLayoutGroup.Id
                        };
                        _ = currentLayoutGroup.Layouts.Add(layout);
                        layouts.Add(x.Id, layout);
                    }
                });

                hosts.ForEach(x =>
                {
                    // Every host now has a row, so the indexer cannot miss. The navigation
                    // property is set so the row belongs to the group being sent.
                    HostLayoutGroupLayout layout = layouts[x.Id];
                    layout.HostLayoutGroup = currentLayoutGroup;
                    layout.X = x.X;
                    layout.Y = x.Y;
                    layout.Width = x.Width;
                    layout.Height = x.Height;
                });

                // Remove Deleted Hosts Layout
                layouts.Where(x => !hosts.Select(y => y.Id).Contains(x.Key)).ToList().ForEach(x =>
                 {
                     _ = currentLayoutGroup.Layouts.Remove(x.Value);
                 });

                _ = await CurrentService.HostLayoutGroupUpdateAsync(currentLayoutGroup);
            }
        }

        /// <summary>
        /// Applies the group selected in ViewModel.LayoutGroups, if it is present in
        /// HostLayoutGroups. Otherwise nothing changes.
        /// </summary>
        private async Task ApplyCurrentLayoutAsync()
        {
            if (ViewModel.LayoutGroups.SelectedItem?.Id is int id && HostLayoutGroups.TryGetValue(id, out HostLayoutGroup selectedLayoutGroup))
            {
                await ApplyLayoutAsync(selectedLayoutGroup);
            }
        }

        /// <summary>
        /// Copies stored positions and sizes onto matching hosts, resets hosts without a row to the
        /// default size (their position is left unchanged), loads the background image from the
        /// cache or the service, and schedules a view refresh. Rows for unknown host ids are
        /// skipped.
        /// </summary>
        private async Task ApplyLayoutAsync(HostLayoutGroup layoutGroup)
        {
            if (layoutGroup == null)
            {
                throw new ArgumentNullException(nameof(layoutGroup));
            }

            // Set Positions
            foreach (var layoutItem in layoutGroup.Layouts)
            {
                IManagerHostViewModel host = TryGet(layoutItem.HostId);
                if (host != null)
                {
                    host.X = layoutItem.X;
                    host.Y = layoutItem.Y;
                    host.Width = layoutItem.Width;
                    host.Height = layoutItem.Height;
                }
            }

            Dictionary<int, HostLayoutGroupLayout> layoutDictionary = layoutGroup.Layouts.ToDictionary(x => x.HostId, y => y);

            var ungroupedHosts = Items.Where(host => !layoutDictionary.ContainsKey(host.Id));
            foreach (var host in ungroupedHosts)
            {
                host.Width = ICON_WIDTH;
                host.Height = ICON_HEIGHT;
            }

            // Set Image
            if (!LayoutImageCache.TryGetValue(layoutGroup.Id, out byte[] imageData))
            {
                // The fetched bytes are cached even when null, so a group without an image is
                // requested only once until an image event updates the entry.
                imageData = await CurrentService.HostLayoutGroupImageGetAsync(layoutGroup.Id);
                LayoutImageCache[layoutGroup.Id] = imageData;
            }
            await SetLayoutImageAsync(imageData);

            // Refresh View
            ViewModel.DeferrRefresh(100);
        }

        /// <summary>
        /// Decodes the image bytes on a thread-pool thread and freezes the bitmap so it can be used
        /// by the UI thread. Null bytes clear the background. Commands are re-evaluated in every
        /// case, because the reset-background command depends on LayoutImage being non-null.
        /// </summary>
        private Task SetLayoutImageAsync(byte[] imageData)
        {
            return Task.Run(() =>
            {
                try
                {
                    BitmapImage image = null;
                    if (imageData != null)
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = new MemoryStream(imageData);
                        image.EndInit();
                        image.Freeze();
                    }
                    ViewModel.LayoutImage = image;
                }
                catch (Exception x)
                {
                    TraceException(x);
                }
                finally
                {
                    ViewModel.ResetCommands();
                }
            });
        }

        #endregion

        #region Power

        /// <summary>
        /// Decides whether a power entry is enabled. A non-Off state is refused when the selection
        /// contains an endpoint but no computer and the operator lacks the power claim. Start needs
        /// a disconnected host or any endpoint, and Off and Restart need a connected host or any
        /// endpoint. For example, only endpoints selected with Restart and no claim gives false,
        /// while Off gives true.
        /// </summary>
        private bool OnCanSetHostPowerState(object param)
        {
            if (param is PowerStates state)
            {
                bool contains_endpoint = SelectedItems.Any(host => host is HostEndpointViewModel);
                bool contains_computer = SelectedItems.Any(host => host is HostComputerViewModel);
                if (state != PowerStates.Off && contains_endpoint && !HasClaim(WelvinexClaimTypes.HOST_CONTROL_POWER) && !contains_computer)
                {
                    return false;
                }
                if (state == PowerStates.Start)
                {
                    return IsDisconnectedSelected || contains_endpoint;
                }
                return IsConnectedSelected || contains_endpoint;
            }
            return false;
        }

        /// <summary>
        /// Start wakes computers by their MAC address, both locally and through the service, and
        /// then turns on those computers plus, with the power claim, the selected endpoints. Off
        /// and Restart confirm with the operator if users are logged in, log every user out, send
        /// the Power operation to connected computers, and call HostEndpointTurnOffAsync for all
        /// targets.
        /// </summary>
        private async void OnSetHostPowerState(object param)
        {
            if (param is PowerStates state)
            {
                try
                {
                    if (state == PowerStates.Start)
                    {
                        var targetHosts = GetSelected().OfType<IHostComputerViewModel>().ToList();

                        _ = await Task.WhenAll(targetHosts.Select(host => NetTool.WakeAsync(host.MacAddress)).ToList());
                        _ = await Task.WhenAll(targetHosts.Select(host => CurrentService.WakeOnLanAsync(host.MacAddress)).ToList());

                        var targetServers = new List<IHostViewModel>();
                        targetServers.AddRange(targetHosts.ToList());
                        if (HasClaim(WelvinexClaimTypes.HOST_CONTROL_POWER))
                        {
                            targetServers.AddRange(GetSelected().OfType<HostEndpointViewModel>().ToList());
                        }

                        await Task.WhenAll(targetServers.Select(host => CurrentService.HostEndpointTurnOnAsync(host.Id)).ToList());
                    }
                    else
                    {
                        IEnumerable<IManagerHostViewModel> targetComputers = GetConnectedFromSelection();
                        // Endpoints are targeted only for Off, so a restart acts on connected
                        // computers alone.
                        IEnumerable<HostEndpointViewModel> targetServers = state != PowerStates.Off ? Enumerable.Empty<HostEndpointViewModel>() : GetSelected().OfType<HostEndpointViewModel>().ToList();
                        // Union removes a host that appears in both sequences, so it is not logged
                        // out or turned off twice.
                        IEnumerable<IManagerHostViewModel> targetHosts = targetComputers.Union(targetServers);

                        // Query User Confirmation
                        if (targetHosts.Any(x => x.Users.Count() > 0))
                        {
                            bool more = targetHosts.Where(x => x.Users.Count() > 0).Count() > 1;
                            var result = await MessageService.ShowUserLoggedInWarningAsync(more);
                            if (result != ManagerMessageDialogResult.Affermative)
                            {
                                return;
                            }
                        }

                        // Terminate All Users On Selected Hosts
                        _ = await Task.WhenAll(targetHosts.SelectMany(x => x.Users).Select(user => CurrentService.UserLogoutAsync(user.Id)).ToList());

                        AsyncExecute(targetComputers, ManagerToServiceOpType.Power, state);

                        // Off hosts if option provided
                        await Task.WhenAll(targetHosts.Select(host => CurrentService.HostEndpointTurnOffAsync(host.Id)).ToList());
                    }
                }
                catch (Exception x)
                {
                    await ShowErrorMessageAsync(x);
                }
            }
        }

        /// <summary>
        /// Enabled whenever a connected host is selected. Claim checks happen through the demands
        /// on the handler and on the parent menu entry.
        /// </summary>
        private bool OnCanSetModuleState(object param)
        {
            return IsConnectedSelected;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "ModuleRestart", Resource = "Management")]
        private async void OnSetModuleState(object param)
        {
            try
            {
                List<IManagerHostViewModel> targetHosts = GetConnectedFromSelection().ToList();

                // Query User Confirmation
                if (targetHosts.Any(x => x.Users.Count() > 0))
                {
                    bool more = targetHosts.Where(x => x.Users.Count() > 0).Count() > 1;
                    var result = await MessageService.ShowUserLoggedInWarningAsync(more);
                    if (result != ManagerMessageDialogResult.Affermative)
                    {
                        return;
                    }
                }

                if (param is ModuleManagement state)
                {
                    if (state == ModuleManagement.ApplicationTerminate)
                    {
                        string message = Loc("MESSAGE_CLIENT_TERMINATE_ALERT");

                        var result = await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffermativeNegative);
                        if (result != ManagerMessageDialogResult.Affermative)
                        {
                            return;
                        }
                    }

                    // Terminate All Users On Selected Hosts
                    _ = await Task.WhenAll(targetHosts.SelectMany(x => x.Users)
                        .Where(user => user.SessionState.HasFlag(SessionState.Active))
                        .Select(user => CurrentService.UserLogoutAsync(user.Id)).ToArray());

                    // The selection is read again here rather than reusing targetHosts, so it
                    // reflects the selection after the awaited dialogs.
                    AsyncExecute(GetConnectedFromSelection(), ManagerToServiceOpType.RestartModule, state);
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        private bool OnCanSetHostLockState(object param)
        {
            return IsItemsSelected;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "LockState", Resource = "Management")]
        private void OnSetHostLockState(object param)
        {
            bool isLocked = bool.Parse(param.ToString());
            AsyncExecute(GetSelected(), ManagerToServiceOpType.SetHostLockState, isLocked);
        }

        private bool OnCanSetHostOrderState(object param)
        {
            return IsItemsSelected;
        }

        /// <summary>
        /// Sends SetHostOutOfOrderState to every selected host. The flag is true for out of order,
        /// as passed by the menu.
        /// </summary>
        private void OnSetHostOrderState(object param)
        {
            bool isOutOfOrder = bool.Parse(param.ToString());
            AsyncExecute(GetSelected(), ManagerToServiceOpType.SetHostOutOfOrderState, isOutOfOrder);
        }

        private bool OnCanSetHostSecurityState(object param)
        {
            return IsConnectedSelected;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Security", Resource = "Management")]
        private void OnSetHostSecurityState(object param)
        {
            bool enable = bool.Parse(param.ToString());
            AsyncExecute(GetConnectedFromSelection(), ManagerToServiceOpType.SetHostSecurityState, enable);
        }

        /// <summary>
        /// Enter is enabled if any connected selected host is not yet in maintenance, and exit if
        /// any is in maintenance. The parameter must be a bool or the cast throws.
        /// </summary>
        private bool OnCanSetMaintenance(object param)
        {
            bool enable = (bool)param;
            IEnumerable<IManagerHostViewModel> hosts = GetConnectedFromSelection();
            if (enable)
            {
                return hosts.Any(x => !x.IsMaintenanceMode);
            }
            return hosts.Any(x => x.IsMaintenanceMode);
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Maintenance", Resource = "Management")]
        private async void OnSetMaintenance(object param)
        {
            try
            {
                bool value = (bool)param;
                AsyncExecute(GetConnectedFromSelection(), ManagerToServiceOpType.SetHostMaintenanceMode, value);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Remote

        /// <summary>
        /// Requires exactly one selected host that has a dispatcher id, which the remote desktop
        /// module needs to connect.
        /// </summary>
        private bool OnCanRemoteControlCommand(object param)
        {
            List<IManagerHostViewModel> single = SelectedItems.ToList();
            return single.Count == 1 ? single.First().DispatcherId.HasValue : false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Monitoring")]
        private async void OnRemoteControlCommand(object param)
        {
            Lazy<RemoteDesktopModule> export = null;
            try
            {
                bool isViewed = (bool)param;
                int dispatcherId = SelectedItem.DispatcherId.Value;

                export = CompositionService.GetExport<RemoteDesktopModule>();
                await export.Value.StartAsync(dispatcherId, isViewed);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
            finally
            {
                if (export != null)
                {
                    CompositionService.ReleaseExport(export);
                }
            }
        }

        #endregion

        #region Reservations

        /// <summary>
        /// Always enabled, even with nothing selected. The reservation editor then opens with an
        /// empty host list.
        /// </summary>
        private bool OnCanSetHostToReservation(object param)
        {
            return true;
        }

        /// <summary>
        /// Prefills a 60-minute reservation at the next half or full hour with a 6-character pin
        /// and the selected hosts. At 14:10 the start is 14:30. At 14:45 it is 15:00. At 14:30 the
        /// minute is not above 30, so the start is 14:30. At 23:45 AddHours rolls over to 00:00 on
        /// the next day.
        /// </summary>
        private async void OnSetHostToReservation(object param)
        {
            List<IManagerHostViewModel> hosts = GetSelected().ToList();

            int add_hours = 0;
            int add_minutes = 30;
            if (DateTime.Now.Minute > 30)
            {
                add_hours = 1;
                add_minutes = 0;
            }
            DateTime now = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0).AddHours(add_hours);
            DateTime next_half_or_full_hour = now.AddMinutes(add_minutes);

            var detail = new ReservationDetailsViewModel()
            {
                Date = next_half_or_full_hour,
                Duration = 60,
                Pin = KeyGenerator.GetUniqueKey(6),
                Hosts = hosts.Select(a => new HostItemViewModel()
                {
                    Id = a.Id,
                    Number = EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Number).FirstOrDefault(),
                    Name = EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Name).FirstOrDefault()
                }).ToList()
            };

            await ReservationsModule.OpenEditor(detail);
        }

        #endregion

        #region Login and logout

        /// <summary>
        /// Multi-guest login is allowed only for two or more selected hosts that all share the
        /// first host's HostGroupId. Hosts with no group compare equal to each other. A single
        /// selection or none returns false.
        /// </summary>
        private bool OnCanMultiGuestsLogin()
        {
            List<IManagerHostViewModel> targetHosts = GetSelected().ToList();
            if (targetHosts.Count > 1)
            {
                int? group_id = targetHosts[0].HostGroupId;
                foreach (var host in targetHosts)
                {
                    if (host.HostGroupId == group_id)
                    {
                        continue;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs exactly one selected host. An endpoint accepts users until UsersCount reaches
        /// MaximumUsers, and any other host type only when it has no user.
        /// </summary>
        private bool OnCanUserLogin(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }
            IManagerHostViewModel item = SelectedItem;
            if (item is HostEndpointViewModel endpoint)
            {
                if (endpoint.UsersCount >= endpoint.MaximumUsers)
                {
                    return false;
                }
            }
            else if (item.Users.Count() >= 1)
            {
                return false;
            }

            return true;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "UserManualLogin", Resource = "User")]
        private async void OnUserLogin(object param)
        {
            try
            {
                IManagerHostViewModel item = SelectedItem;
                if (item == null)
                {
                    return;
                }

                var findUserViewModel = this.GetExportedValue<FindUserViewModel>();
                findUserViewModel.HostGroupId = item.HostGroupId;
                findUserViewModel.Title = $"{Loc("LOGIN")} ({item.Name})";
                findUserViewModelIsVisible = true;
                if (findUserViewModel.ShowDialog() == true)
                {
                    UserMemberViewModel user = findUserViewModel.SelectedItem;
                    if (user == null)  // means user has pressed the button 'create new user'
                    {
                        return;
                    }

                    if (user.State == LoginState.In)
                    {
                        string message = string.Format(Loc("USER_ALREADY_LOGGED_IN_ON"), user.Host?.Name);
                        await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.Affermative);
                        return;
                    }

                    await UserHelper.UserLoginAsync(user, item);
                }
            }
            catch (Exception x)
            {
                await MessageService.ShowExceptionMessageAsync(x);
            }
            finally
            {
                findUserViewModelIsVisible = false;
            }
        }

        /// <summary>
        /// Also rewrites the guest menu header as a side effect, so the text follows the selection
        /// count whenever WPF requeries can-execute.
        /// </summary>
        private bool OnCanGuestLogin(object param)
        {
            List<IManagerHostViewModel> items = GetSelected().ToList();
            if (items.Count > 1)
            {
                guest_login_root.Header = Loc("GUESTS_MULTIPLE");
                return OnCanMultiGuestsLogin();
            }
            guest_login_root.Header = Loc("GUEST");
            return OnCanUserLogin(param);
        }
        /// <summary>
        /// Several hosts are passed to the multi-guest flow ordered by Number. A single host gets a
        /// plain guest login by its id.
        /// </summary>
        private async void OnGuestLogin(object param)
        {
            List<IManagerHostViewModel> selected = GetSelected().OrderBy(a => a.Number).ToList();
            if (selected.Count > 1)
            {
                try
                {
                    userPopupIsVisible = true;
                    await UserHelper.UserLoginMultipleGuestsAsync(selected);
                }
                catch (Exception x)
                {
                    await ShowErrorMessageAsync(x);
                }
                finally
                {
                    userPopupIsVisible = false;
                }
            }
            else
            {
                int? id = SelectedItem?.Id;

                if (id == null)
                {
                    return;
                }

                try
                {
                    await UserHelper.GuestLoginAsync(id.Value);
                }
                catch (Exception x)
                {
                    await ShowErrorMessageAsync(x);
                }
            }
        }

        /// <summary>
        /// Only the single-selection rule applies. A host with users or at capacity still enables
        /// advanced login.
        /// </summary>
        private bool OnCanAdvancedLogin(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the advanced login dialog for the selected host. The flag stays raised until the
        /// dialog task ends, so RFID scans are held meanwhile.
        /// </summary>
        private async void OnAdvancedLogin(object param)
        {
            try
            {
                int id = SelectedItem.Id;
                advancedLoginModuleIsVisible = true;
                await UserHelper.UserLoginAdvancedAsync(id);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
            finally
            {
                advancedLoginModuleIsVisible = false;
            }
        }

        /// <summary>
        /// Enabled when any selected host has at least one user.
        /// </summary>
        private bool OnCanUserLogout(object param)
        {
            if (SelectedItems.Count() > 0)
            {
                return SelectedItems.Any(x => x.Users.Count() > 0);
            }

            return false;
        }

        /// <summary>
        /// For one host, the operator picks users from it. For several hosts, every user on them is
        /// targeted and the confirmation shows the count. Any answer other than Negative proceeds,
        /// and each logout is sent as a UserLogout operation and awaited in turn.
        /// </summary>
        private async void OnUserLogout(object param)
        {
            try
            {
                if (SelectedItems.Count() > 0)
                {
                    IEnumerable<IUserMemberViewModel> targetUsers = null;
                    string message = string.Empty;
                    if (SelectedItems.Count() == 1)
                    {
                        if (!UserHelper.UserSelect("LOGOUT", true, SelectedItem?.Users, out targetUsers))
                        {
                            return;
                        }

                        message = Loc("MESSAGE_CONFIRM_USER_LOGOUT");
                    }
                    else
                    {
                        var users = new List<IUserMemberViewModel>();
                        foreach (var host in SelectedItems)
                        {
                            users.AddRange(host.Users);
                        }
                        targetUsers = users;
                        message = string.Format(Loc("MESSAGE_CONFIRM_MULTIPLE_USERS_LOGOUT"), targetUsers.Count());
                    }

                    var result = await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffermativeNegative);
                    if (result == ManagerMessageDialogResult.Negative)
                    {
                        return;
                    }

                    foreach (var user in targetUsers)
                    {
                        int userId = user.Id;
                        ManagerToServiceOpType opType = ManagerToServiceOpType.UserLogout;
                        // The operation arguments are op type, user id and a false flag, in the
                        // order the service operation expects them.
                        object[] parameters = new object[3] { opType, userId, false };
                        await StartOperationAsync(parameters);
                    }
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Move

        /// <summary>
        /// Move is offered only for exactly one selected host with a user on it.
        /// </summary>
        private bool OnCanUserMove(object param)
        {
            if (SelectedItems.Count() == 1)
            {
                return SelectedItems.Any(x => x.Users.Count() > 0);
            }

            return false;
        }

        /// <summary>
        /// The picked user enters move mode. The move finishes when the operator clicks a host
        /// (OnShellViewPreviewMouseDown) and is cancelled by Escape, a rectangle drag or leaving
        /// the module.
        /// </summary>
        private async void OnUserMove(object param)
        {
            try
            {
                if (SelectedItems.Count() > 0)
                {
                    IEnumerable<IUserMemberViewModel> targetUsers = null;
                    if (UserHelper.UserSelect("LOGOUT", false, SelectedItem?.Users, out targetUsers))
                    {
                        movingUser = targetUsers.First();
                        SetMovingUser(movingUser);
                    }
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Edit

        /// <summary>
        /// Bound to the double-click gesture as well as to the edit command. It needs exactly one
        /// selected host.
        /// </summary>
        private bool OnCanUserEditCommand(object param)
        {
            return ViewModel.IsSingleSelected;
        }

        private async void OnUserEditCommand(object param)
        {
            try
            {
                IManagerHostViewModel item = SelectedItem;
                if (item != null)
                {
                    advancedLoginModuleIsVisible = true;
                    await UserHelper.UserLoginAdvancedAsync(item.Id);
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
            finally
            {
                advancedLoginModuleIsVisible = false;
            }
        }

        #endregion

        #region Sale Balance

        /// <summary>
        /// Sale, deposit, withdraw and close balance all need one selected host with users.
        /// UserSelect then narrows the choice to a single user.
        /// </summary>
        private bool OnCanSaleCommand(object param)
        {
            if (ViewModel.IsSingleSelected)
            {
                return SelectedItem?.Users.Count() > 0;
            }

            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnSaleCommand(object param)
        {
            try
            {
                IEnumerable<IUserMemberViewModel> targetUsers = null;
                if (UserHelper.UserSelect("SELL", false, SelectedItem?.Users, out targetUsers))
                {
                    int id = targetUsers.First().Id;

                    userPopupIsVisible = true;
                    await UserHelper.UserSale(id);
                }
            }
            catch (Exception x)
            {
                await MessageService.ShowExceptionMessageAsync(x);
            }
            finally
            {
                userPopupIsVisible = false;
            }
        }

        #endregion

        #region Deposit

        private bool OnCanDepositCommand(object param)
        {
            if (ViewModel.IsSingleSelected)
            {
                return SelectedItem?.Users.Count() > 0;
            }

            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Deposit", Resource = "Sale")]
        private async void OnDepositCommand(object param)
        {
            try
            {
                IEnumerable<IUserMemberViewModel> targetUsers = null;
                if (UserHelper.UserSelect("DEPOSIT", false, SelectedItem?.Users, out targetUsers))
                {
                    int id = targetUsers.First().Id;
                    userPopupIsVisible = true;
                    await UserHelper.UserDepositAsync(id);
                }
            }
            catch (DepositException dx)
            {
                await ShowErrorMessageAsync(dx);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
            finally
            {
                userPopupIsVisible = false;
            }
        }

        #endregion

        #region Withdraw

        private bool OnCanWithdrawCommand(object param)
        {
            if (ViewModel.IsSingleSelected)
            {
                return SelectedItem?.Users.Count() > 0;
            }

            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "Withdraw", Resource = "Sale")]
        private async void OnWithdrawCommand(object param)
        {
            try
            {
                IEnumerable<IUserMemberViewModel> targetUsers = null;
                if (UserHelper.UserSelect("WITHDRAW", false, SelectedItem?.Users, out targetUsers))
                {
                    int id = targetUsers.First().Id;
                    await UserHelper.UserWithdrawAsync(id);
                }
            }
            catch (DepositException dx)
            {
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, dx);
            }
            catch (FiscalPrinterException fx)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, fx);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Close Balance

        private bool OnCanCloseBalance(object param)
        {
            if (ViewModel.IsSingleSelected)
            {
                return SelectedItem?.Users.Count() > 0;
            }

            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnCloseBalance(object param)
        {
            try
            {
                IEnumerable<IUserMemberViewModel> targetUsers = null;
                if (UserHelper.UserSelect("CLOSE_BALANCE", false, SelectedItem?.Users, out targetUsers))
                {
                    int id = targetUsers.First().Id;
                    await UserHelper.UserCloseBalanceAsync(id);
                }
            }
            catch (DepositException dx)
            {
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, dx);
            }
            catch (FiscalPrinterException fx)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, fx);
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }
        #endregion

        #region Negative Balance

        /// <summary>
        /// Enabled only for one selected host that has at least one user whose credit-limit options
        /// include the Guests or Members flag.
        /// </summary>
        private bool OnCanSetNegativeBalance(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }
            IEnumerable<IUserMemberViewModel> users = SelectedItem?.Users;
            if (users == null)
            {
                return false;
            }
            if (users.Count() == 0)
            {
                return false;
            }
            if (users.OfType<UserMemberViewModel>().Any(x => x.CreditLimitOptions.HasFlag(CreditLimitOptionType.Guests) || x.CreditLimitOptions.HasFlag(CreditLimitOptionType.Members)))
            {
                return true;
            }
            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "AllowTimeCredit", Resource = "Sale")]
        private async void OnSetNegativeBalance(object param)
        {
            try
            {
                IEnumerable<IUserMemberViewModel> targetUsers = null;
                if (UserHelper.UserSelect("ALLOW_TIME_CREDIT", false, SelectedItem?.Users, out targetUsers))
                {
                    foreach (var user in targetUsers.OfType<UserMemberViewModel>().Where(x => x.CreditLimitOptions.HasFlag(CreditLimitOptionType.Guests) || x.CreditLimitOptions.HasFlag(CreditLimitOptionType.Members)))
                    {
                        _ = await CurrentService.UserNegativeBalanceEnableAsync(user.Id, !user.NegativeBalanceEnabled);
                    }
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }
        #endregion

        #region Assets CheckIn and Out

        private bool OnCanCheckInCommand(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }
            return SelectedItem.Users.Count() > 0;
        }

        /// <summary>
        /// Check-in uses the first chosen user. An empty pick returns without calling the helper.
        /// </summary>
        private async void OnCheckInCommand(object param)
        {
            try
            {
                if (UserHelper.UserSelect("CHECK_IN", false, SelectedItem.Users, out IEnumerable<IUserMemberViewModel> targetUsers))
                {
                    IUserMemberViewModel user = targetUsers.FirstOrDefault();
                    if (user == null)
                    {
                        return;
                    }

                    await UserHelper.AssetCheckIn(user.Id);
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        private bool OnCanCheckOutCommand(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }
            return SelectedItem.Users.Count() > 0;
        }

        private async void OnCheckOutCommand(object param)
        {
            try
            {
                if (UserHelper.UserSelect("ASSET_CHECK_OUT", false, SelectedItem.Users, out IEnumerable<IUserMemberViewModel> targetUsers))
                {
                    IUserMemberViewModel user = targetUsers.FirstOrDefault();
                    if (user == null)
                    {
                        return;
                    }

                    await UserHelper.AssetCheckOut(user.Id);
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Billing Options

        /// <summary>
        /// Billing options are edited only when the first chosen user is a concrete
        /// UserMemberViewModel. Any other type is skipped silently.
        /// </summary>
        private bool OnCanSetBillingOptions(object param)
        {
            if (!ViewModel.IsSingleSelected)
            {
                return false;
            }
            return SelectedItem.Users.Count() > 0;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "ModifyBillingOptions", Resource = "Sale")]
        private async void OnSetBillingOptions(object param)
        {
            try
            {
                if (UserHelper.UserSelect("BILLING_OPTIONS", false, SelectedItem.Users, out IEnumerable<IUserMemberViewModel> targetUsers))
                {
                    if (targetUsers.FirstOrDefault() is UserMemberViewModel user)
                    {
                        await UserHelper.UserBillingOptionsSet(user);
                    }
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        #endregion

        #region Layout

        private bool OnCanResetLayout(object param)
        {
            // Cannot Reset Layout When Dragging Is Enabled
            // Possible Data Loss
            return !ViewModel.IsLayoutLocked && ViewModel.LayoutGroups.SelectedItem != null;
        }

        /// <summary>
        /// Lays visible hosts out in rows ordered by Number, then applies and saves the result.
        /// Existing rows are first reset to default values at 0,0, and a missing row is added per
        /// host. Each host is placed at x, then x grows by icon width plus margin and wraps when it
        /// exceeds maxColWidth. With HostWidth 300 and a zero margin, maxColWidth is 228, x runs 0,
        /// 72, 144, 216, then 288 wraps, so four hosts fit per row and the next row starts at y 72.
        /// </summary>
        private async void OnResetLayout(object param)
        {
            try
            {
                if (ViewModel.LayoutGroups.SelectedItem?.Id is int selectedId && HostLayoutGroups.TryGetValue(selectedId, out HostLayoutGroup layoutGroup))
                {
                    double maxColWidth = ViewModel.HostWidth - ICON_WIDTH - ICON_MARGIN;

                    int x = 0, y = 0;

                    var hosts = ViewModel.GetViewItems().OrderBy(h => h.Number).ToList();
                    // Rows for hosts that are not in the view keep this reset position at 0,0.
                    layoutGroup.Layouts.ToList().ForEach(hostLayout =>
                    {
                        hostLayout.SetDefaultValues();
                        hostLayout.Width = ICON_WIDTH;
                        hostLayout.Height = ICON_HEIGHT;
                        hostLayout.X = 0;
                        hostLayout.Y = 0;
                    });

                    foreach (var host in hosts)
                    {
                        // SingleOrDefault throws if the group holds two rows for the same host.
                        // That exception reaches the catch below.
                        HostLayoutGroupLayout layout = layoutGroup.Layouts.SingleOrDefault(l => l.HostId == host.Id);
                        if (layout == null)
                        {
                            layout = new HostLayoutGroupLayout()
                            {
                                HostId = host.Id
                            };
                            layout.SetDefaultValues();
                            layout.Width = ICON_WIDTH;
                            layout.Height = ICON_HEIGHT;
                            layout.X = 0;
                            layout.Y = 0;
                            _ = layoutGroup.Layouts.Add(layout);
                        }

                        layout.X = x;
                        layout.Y = y;

                        x += ICON_WIDTH + ICON_MARGIN;
                        if (x > maxColWidth)
                        {
                            x = 0;
                            y += ICON_HEIGHT + ICON_MARGIN;
                        }
                    }

                    // Applying first moves the host view models to the new grid, and the save then
                    // reads those positions back into the group.
                    await ApplyCurrentLayoutAsync();
                    await SaveCurrentLayoutAsync();
                }
            }
            catch (Exception x)
            {
                await MessageService.ShowExceptionMessageAsync(x);
            }
        }

        private bool OnCanLockLayout(object param)
        {
            return true;
        }

        /// <summary>
        /// Toggles the lock, then re-raises can-execute on the layout menu, because reset and
        /// snap-to-grid depend on the lock state.
        /// </summary>
        private void OnLockLayout(object param)
        {
            ViewModel.IsLayoutLocked = !ViewModel.IsLayoutLocked;

            // Updating Reset Command
            layoutMenuBinders.BinderRaiseExecChanged();
        }

        private bool OnCanSnapToGrid(object param)
        {
            // Cannot Enable/Disable For Now ... To Avoid Possible Poisend Layout On Database
            return !ViewModel.IsLayoutLocked;
        }

        private void OnSnapToGrid(object param)
        {
            ViewModel.IsSnappingToGrid = !ViewModel.IsSnappingToGrid;
        }

        /// <summary>
        /// Setting a background (false) is always allowed. Resetting (true) needs an image to be
        /// shown.
        /// </summary>
        private bool OnCanSetBackground(object param)
        {
            return (bool)param ? ViewModel.LayoutImage != null : true;
        }

        /// <summary>
        /// Reads the chosen file on a thread-pool thread and sends its bytes, or null to clear, to
        /// the selected layout group. Nothing here updates LayoutImageCache or
        /// ViewModel.LayoutImage directly; those change in OnEntityEvent when a
        /// HostLayoutGroupImage event arrives.
        /// </summary>
        private async void OnSetBackground(object param)
        {
            try
            {
                if (ViewModel.LayoutGroups.SelectedItem?.Id is int currentLayoutGroupId)
                {
                    if (!(bool)param)
                    {
                        var dialog = new Microsoft.Win32.OpenFileDialog
                        {
                            Multiselect = false,
                            Filter = "Image files|*.jpg;*.png;*.bmp|All files (*.*)|*.*"
                        };

                        if (dialog.ShowDialog() == true)
                        {
                            byte[] data = await Task.Run(() => File.ReadAllBytes(dialog.FileName));
                            await CurrentService.HostLayoutGroupImageSetAsync(currentLayoutGroupId, data);
                        }
                    }
                    else
                    {
                        await CurrentService.HostLayoutGroupImageSetAsync(currentLayoutGroupId, null);
                    }
                }
            }
            catch (Exception x)
            {
                await MessageService.ShowExceptionMessageAsync(x);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// On a negative-balance change, finds the user's host and syncs the allow-time-credit
        /// check mark. It shows the user's flag when the host has exactly one user and unchecks it
        /// otherwise. This runs for any host, whether or not it is selected.
        /// </summary>
        protected override void OnUserProfileChangeCompleted(object sender, ServerService.UserProfileChangeEventArgs e)
        {
            base.OnUserProfileChangeCompleted(sender, e);
            try
            {
                if (e.Type == UserChangeType.NegativeBalanceState)
                {
                    UserMemberViewModel child = UserLocator.TryGetViewModel(e.UserId);
                    if (child == null)
                    {
                        return;
                    }
                    if (child.HostId is int hostId && e is UserEnableNegativeBalanceEventArgs)
                    {
                        IManagerHostViewModel host = TryGetViewModel(hostId);
                        if (host == null)
                        {
                            return;
                        }

                        if (MenuService.TryGetMenuItem(KnownMenuItem.Hosts_Allow_Negative, out IManagerMenuItemViewModel menu))
                        {
                            if (host.Users.Count() == 1)
                            {
                                menu.IsChecked = child.NegativeBalanceEnabled;
                            }
                            else
                            {
                                // For Multiple Items Selection, This Check Might Not Be Applicable
                                menu.IsChecked = false;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                TraceException(x, nameof(OnUserProfileChangeCompleted));
            }
        }

        /// <summary>
        /// Every host event re-evaluates commands. Only a ChangedLayout event also reapplies the
        /// selected layout group.
        /// </summary>
        protected override async void OnHostEventProcessCompleted(ServerService.HostIdEventArgs args)
        {
            // In Case Any Hosts Loaded This Is Enough To Reset Commands
            ViewModel.ResetCommands();
            if (args.Type == HostEventType.ChangedLayout)
            {
                await ApplyCurrentLayoutAsync();
            }
        }

        /// <summary>
        /// Mirrors the profile handler for any user state change. The early returns for an unknown
        /// user or host skip the final ResetCommands call.
        /// </summary>
        protected override void OnUserStateChangeCompleted(object sender, ServerService.UserStateChangeEventArgs e)
        {
            base.OnUserStateChangeCompleted(sender, e);
            try
            {
                UserMemberViewModel child = UserLocator.TryGetViewModel(e.UserId);
                if (child == null)
                {
                    return;
                }
                if (child.HostId is int hostId)
                {
                    IManagerHostViewModel host = TryGetViewModel(hostId);
                    if (host == null)
                    {
                        return;
                    }

                    if (MenuService.TryGetMenuItem(KnownMenuItem.Hosts_Allow_Negative, out IManagerMenuItemViewModel menu))
                    {
                        if (host.Users.Count() == 1)
                        {
                            menu.IsChecked = child.NegativeBalanceEnabled;
                        }
                        else
                        {
                            // For Multiple Items Selection, This Check Might Not Be Applicable
                            menu.IsChecked = false;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                TraceException(x, nameof(OnUserStateChangeCompleted));
            }
            ViewModel.ResetCommands();
        }

        /// <summary>
        /// Creates the matching view model through composition and fills it from the entity. Host
        /// types other than computer and endpoint give null.
        /// </summary>
        protected override IManagerHostViewModel CreateHostViewModel(Host host)
        {
            if (host is HostComputer computer)
            {
                var item = this.GetExportedValue<HostComputerViewModel>();
                item.FromSource(computer);
                return item;
            }
            else if (host is HostEndpoint endpoint)
            {
                var item = this.GetExportedValue<HostEndpointViewModel>();
                item.FromSource(endpoint);
                return item;
            }
            return null;
        }

        /// <summary>
        /// Keeps local caches in step with server entity events. Layout groups are added, removed
        /// or updated in HostLayoutGroups and in the display list, images are upserted into the
        /// cache, and host groups are upserted or removed under DEFAULT_OP_LOCK. Layout group
        /// events return early, so they are not also treated as image or host-group events.
        /// </summary>
        protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
            if (e is EntityEventArgs<HostLayoutGroup> layoutEvents)
            {
                if (layoutEvents.Type == EntityEventType.Added)
                {
                    foreach (HostLayoutGroup added in layoutEvents.AddedItems)
                    {
                        // Dictionary.Add throws if a group with the same id is already cached.
                        HostLayoutGroups.Add(added.Id, added);
                        ViewModel.LayoutGroups.Add(new HostLayoutGroupDisplayViewModel(added));
                    }
                }

                if (layoutEvents.Type == EntityEventType.Removed)
                {
                    foreach (HostLayoutGroup removed in layoutEvents.RemovedItems)
                    {
                        _ = HostLayoutGroups.Remove(removed.Id);
                        HostLayoutGroupDisplayViewModel item = ViewModel.LayoutGroups.Items.Where(x => x.Id == removed.Id).SingleOrDefault();
                        if (item != null)
                        {
                            ViewModel.LayoutGroups.Remove(item);
                        }
                    }
                }

                if (layoutEvents.Type == EntityEventType.Updated)
                {
                    foreach (HostLayoutGroup updated in layoutEvents.AddedItems)
                    {
                        if (HostLayoutGroups.TryGetValue(updated.Id, out HostLayoutGroup updating))
                        {
                            // Rows are replaced in place on the cached entity, so the references
                            // held by filters and saves stay valid. The updated name and order are
                            // then copied onto the display item.
                            updating.Layouts.Clear();
                            updating.Layouts.UnionWith(updated.Layouts);
                        }

                        HostLayoutGroupDisplayViewModel item = ViewModel.LayoutGroups.Items.Where(x => x.Id == updated.Id).SingleOrDefault();
                        if (item != null)
                        {
                            item.Name = updated.Name;
                            item.DisplayOrder = updated.DisplayOrder;
                        }
                    }

                    // Reapplied once after the whole batch, so an update to the selected group
                    // moves the icons immediately.
                    await ApplyCurrentLayoutAsync();
                }
                return;
            }
            if (e is EntityEventArgs<HostLayoutGroupImage> imageEvents)
            {
                int? currentLayoutId = ViewModel.LayoutGroups.SelectedItem?.Id;
                foreach (HostLayoutGroupImage added in imageEvents.AddedItems)
                {
                    if (LayoutImageCache.ContainsKey(added.Id))
                    {
                        LayoutImageCache[added.Id] = added.Image;
                    }
                    else
                    {
                        LayoutImageCache.Add(added.Id, added.Image);
                    }

                    // Only an image for the currently selected group is pushed to the view. Other
                    // groups just refresh their cache entry.
                    if (currentLayoutId == added.Id)
                    {
                        await SetLayoutImageAsync(added.Image);
                    }
                }
            }
            else if (e is EntityEventArgs<HostGroup> groupEvents)
            {
                lock (DEFAULT_OP_LOCK)
                {
                    foreach (HostGroup added in groupEvents.AddedItems)
                    {
                        if (HostGroups.ContainsKey(added.Id))
                        {
                            HostGroups[added.Id] = added;
                        }
                        else
                        {
                            HostGroups.Add(added.Id, added);
                        }
                    }

                    foreach (HostGroup removed in groupEvents.RemovedItems)
                    {
                        _ = HostGroups.Remove(removed.Id);
                    }
                }

                return;
            }
        }

        /// <summary>
        /// Loads every layout group from the service during enumeration, ordered by DisplayOrder
        /// and keyed by id, replacing any earlier dictionary.
        /// </summary>
        protected override void OnEnumerate()
        {
            base.OnEnumerate();
            var service = CurrentService;
            HostLayoutGroups = service.HostLayoutGroupGet().OrderBy(x => x.DisplayOrder).ToDictionary(x => x.Id, y => y);
        }

        protected override void OnEnumerationStarted()
        {
            ViewModel.IsEnumerating = true;
        }

        /// <summary>
        /// Builds the display list from the loaded groups, selects the first one (or none if
        /// empty), and ends the enumerating state.
        /// </summary>
        protected override void OnEnumerationCompleted()
        {
            IEnumerable<HostLayoutGroupDisplayViewModel> layoutViewModels = HostLayoutGroups.Values.Select(entity => new HostLayoutGroupDisplayViewModel(entity));
            LayoutGroupsViewModel.InitFrom(layoutViewModels);
            LayoutGroupsViewModel.SelectFirstOrDefault();
            ViewModel.IsEnumerating = false;
        }

        /// <summary>
        /// Drops cached layout groups and the display list along with the base enumeration data.
        /// </summary>
        protected override void OnEnumerationClear()
        {
            base.OnEnumerationClear();
            HostLayoutGroups.Clear();
            LayoutGroupsViewModel.Reset();
        }

        /// <summary>
        /// Switching to another module cancels a pending user move and restores the cursors.
        /// </summary>
        public override void OnSwitchingOut(IManagerPlugableModule current)
        {
            base.OnSwitchingOut(current);
            ResetMovingUser();
        }

        #region RFID

        /// <summary>
        /// Defers Event For Advanced Login Or Find User Ones
        /// Otherwise Welvinex Starts Login On Subscribed Host By RFID
        /// </summary>
        public bool HandleRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            // Returns true while the find-user, advanced-login or a user popup is open, and false
            // otherwise.
            if (advancedLoginModuleIsVisible || findUserViewModelIsVisible || userPopupIsVisible)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Locators

        /// <summary>
        /// The locator members expose the same Items collection under several interface types. The
        /// explicit implementations forward to the base TryGetViewModel and to Items.
        /// </summary>
        public IEnumerable<IHostViewModel> EnumerableSource => Items;

        IHostViewModel IViewModelLocator<IHostViewModel>.TryGetViewModel(int itemId)
        {
            return TryGetViewModel(itemId);
        }

        IEnumerable<IHostViewModel> IViewModelLocator<IHostViewModel>.Get()
        {
            return Items;
        }

        public IList<IManagerHostViewModel> ListSource => Items;

        IEnumerable<IManagerHostViewModel> IViewModelLocator<IManagerHostViewModel>.EnumerableSource => Items;

        /// <summary>
        /// Takes a list snapshot under DEFAULT_OP_LOCK, so callers can enumerate it without racing
        /// the entity event handler.
        /// </summary>
        public Task<IEnumerable<HostGroup>> GetAsync()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return Task.FromResult(HostGroups.Values.ToList().AsEnumerable());
            }
        }

        /// <summary>
        /// Returns the cached host group or null for an unknown id. TryGetAsync below has the same
        /// behavior.
        /// </summary>
        public Task<HostGroup> GetAsync(int entityId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (HostGroups.TryGetValue(entityId, out HostGroup model))
                {
                    return Task.FromResult(model);
                }
            }
            return Task.FromResult<HostGroup>(null);
        }

        public Task<HostGroup> TryGetAsync(int entityId)
        {
            return GetAsync(entityId);
        }

        /// <summary>
        /// Snapshot of cached layout groups, taken under the same lock as the host-group locator.
        /// </summary>
        Task<IEnumerable<HostLayoutGroup>> IEntityLocator<HostLayoutGroup>.GetAsync()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return Task.FromResult(HostLayoutGroups.Values.ToList().AsEnumerable());
            }
        }

        Task<HostLayoutGroup> IEntityLocator<HostLayoutGroup>.GetAsync(int entityId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (HostLayoutGroups.TryGetValue(entityId, out HostLayoutGroup model))
                {
                    return Task.FromResult(model);
                }
            }
            return Task.FromResult<HostLayoutGroup>(null);
        }

        Task<HostLayoutGroup> IEntityLocator<HostLayoutGroup>.TryGetAsync(int entityId)
        {
            return ((IEntityLocator<HostLayoutGroup>)this).GetAsync(entityId);
        }

        #endregion

        #region Live Events

        /// <summary>
        /// With nothing selected, the view shows the layout menu. Otherwise it shows the hosts
        /// context menu. The allow-time-credit check mark follows the CurrentUser of a single newly
        /// added item and is cleared when that host has no member user or several items were added.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel.SelectedItems.Count == 0)
            {
                ViewModel.Binders = layoutMenuBinders;
            }
            else
            {
                ViewModel.Binders = MenuService.GetMenus(KnownMenuArea.HostsModule);
            }

            try
            {
                if (MenuService.TryGetMenuItem(KnownMenuItem.Hosts_Allow_Negative, out IManagerMenuItemViewModel menu))
                {
                    if (e.AddedItems.Count == 1)
                    {
                        if (e.AddedItems.OfType<HostViewModelBase>().FirstOrDefault().CurrentUser is UserMemberViewModel child)
                        {
                            menu.IsChecked = child.NegativeBalanceEnabled;
                        }
                        else
                        {
                            menu.IsChecked = false;
                        }
                    }
                    else
                    {
                        // For Multiple Items Selection, This Check Might Not Be Applicable
                        menu.IsChecked = false;
                    }
                }
            }
            catch (Exception x)
            {
                TraceException(x, nameof(OnSelectionChanged));
            }
        }

        /// <summary>
        /// A null current group is ignored. Otherwise the view refresh is deferred and the new
        /// group's positions and image are applied. Errors are only traced, because this async void
        /// handler has no caller to report to.
        /// </summary>
        private async void OnHostLayoutGroupsSelectedChanged(object sender, SelectedChangeEventArgs<HostLayoutGroupDisplayViewModel> e)
        {
            try
            {
                if (e.Current != null)
                {
                    ViewModel.DeferrRefresh();
                    await ApplyCurrentLayoutAsync();
                }
            }
            catch (Exception x)
            {
                TraceException(x, nameof(OnHostLayoutGroupsSelectedChanged));
            }
        }

        /// <summary>
        /// Disarms any pending save, so a save does not run mid-drag, and cancels a pending user
        /// move.
        /// </summary>
        private void OnGraphicalViewIsDraggingRect(object sender, EventArgs e)
        {
            lock (LAYOUT_LOCK)
            {
                _ = layoutSaveTimer?.Change(-1, -1);
            }
            ResetMovingUser();
        }

        /// <summary>
        /// Disarms the save timer while the layout is changing. OnLayoutChanged re-arms it for five
        /// seconds once the change ends.
        /// </summary>
        private void OnLayoutChanging(object sender, EventArgs e)
        {
            lock (LAYOUT_LOCK)
            {
                _ = layoutSaveTimer?.Change(-1, -1);
            }
        }

        /// <summary>
        /// Restarts the 5-second save countdown after each completed change. Errors creating or
        /// re-arming the timer are traced.
        /// </summary>
        private void OnLayoutChanged(object sender, EventArgs e)
        {
            try
            {
                DeferLayoutSave();
            }
            catch (Exception x)
            {
                TraceException(x, nameof(OnLayoutChanged));
            }
        }

        /// <summary>
        /// Escape cancels a pending move. Auto-repeat key events are ignored.
        /// </summary>
        private void OnShellPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.IsRepeat)
            {
                return;
            }
            if (e.Key == Key.Escape && IsMovingUser)
            {
                ResetMovingUser();
            }
        }

        /// <summary>
        /// A click on any element whose DataContext is a host completes a pending move onto that
        /// host. Clicks elsewhere leave move mode active.
        /// </summary>
        private async void OnShellViewPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement element && element.DataContext is HostViewModelBase target)
            {
                try
                {
                    if (IsMovingUser)
                    {
                        IUserMemberViewModel user = MovingUser;
                        if (user == null)
                        {
                            return;
                        }

                        // Clear Reference To Allow Moving More Users
                        ResetMovingUser();
                        await UserHelper.UserMoveAsync(user.Id, target.Id);
                    }
                }
                catch (Exception x)
                {
                    TraceException(x, nameof(OnShellViewPreviewMouseDown));
                }
            }
        }

        /// <summary>
        /// Main view filter: non-host items and deleted hosts are excluded, and so are hosts whose
        /// row in the selected layout group is marked hidden. A host without a row in that group
        /// stays visible.
        /// </summary>
        private bool OnHostFilter(object obj)
        {
            if (obj is HostViewModelBase model)
            {
                if (model.IsDeleted)
                {
                    return false;
                }

                if (LayoutGroupsViewModel.SelectedItem?.Id is int id && HostLayoutGroups.TryGetValue(id, out HostLayoutGroup layout))
                {
                    HostLayoutGroupLayout hostLayout = layout.Layouts.Where(x => x.HostId == model.Id).FirstOrDefault();
                    if (hostLayout?.IsHidden == true)
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared visibility test for the three state views, with the same rules as OnHostFilter.
        /// It throws on null.
        /// </summary>
        private bool PassForStateCount(HostViewModelBase model)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (model.IsDeleted)
            {
                return false;
            }

            if (LayoutGroupsViewModel.SelectedItem?.Id is int id && HostLayoutGroups.TryGetValue(id, out HostLayoutGroup layout))
            {
                HostLayoutGroupLayout hostLayout = layout.Layouts.Where(x => x.HostId == model.Id).FirstOrDefault();
                if (hostLayout?.IsHidden == true)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Free means visible, not out of order, and without users.
        /// </summary>
        private bool OnFreeHostFilter(object obj)
        {
            if (obj is HostViewModelBase model)
            {
                if (!PassForStateCount(model))
                {
                    return false;
                }
                return !model.IsOutOfOrder && model.UsersCount == 0;
            }
            return false;
        }

        /// <summary>
        /// Out of order ignores users, so a host with users that is out of order is listed here and
        /// in the in-use view.
        /// </summary>
        private bool OnOutOfOrderHostFilter(object obj)
        {
            if (obj is HostViewModelBase model)
            {
                if (!PassForStateCount(model))
                {
                    return false;
                }
                return model.IsOutOfOrder;
            }
            return false;
        }

        /// <summary>
        /// In use means visible with at least one user, regardless of the out-of-order flag.
        /// </summary>
        private bool OnInUseHostFilter(object obj)
        {
            if (obj is HostViewModelBase model)
            {
                if (!PassForStateCount(model))
                {
                    return false;
                }
                return model.UsersCount > 0;
            }
            return false;
        }

        #endregion

        #endregion
        #endregion
    }
}
