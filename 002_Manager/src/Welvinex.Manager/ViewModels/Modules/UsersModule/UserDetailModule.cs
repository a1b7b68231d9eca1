/*
 * Runs the user detail dialog for one user and the actions a manager can take on that user from
 * it. StartAsync shows the dialog, and a static INSTANCE field allows only one to be open at a
 * time. While the dialog is open, RFID scans are routed to this module, every section module is
 * prepared for the user, and a starting section, the user's picture and the newest red-alert note
 * are loaded. OnImportsSatisfied runs first, once per instance: it builds the action menu and its
 * keyboard shortcuts and hands the section modules to ViewModel. Server events and RFID scans are
 * acted on only when they concern the displayed user, and SCAN_LOCK handles one scan at a time.
 */
using Welvinex.Server.Exceptions;
using Manager.Properties;
using CamCap;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Manager.Modules;

using Welvinex.DAL.Entities;
using Manager.Views;
using ServerService;
using static Manager.UserFriendlyErrors;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared means each import or GetExportedValue call creates a new instance, so fields such
    /// as disableMenu and SCAN_LOCK belong to one dialog, while the static INSTANCE is shared by
    /// all instances.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDetailModule : UserDetailModuleBase
    {
        /// <summary>
        /// The constructor is empty because every dependency arrives through property imports.
        /// Those imports are usable from OnImportsSatisfied onward, not inside the constructor.
        /// </summary>
        [ImportingConstructor]
        public UserDetailModule()
        {
        }

        /// <summary>
        /// OnImportsSatisfied may remove the stats module from this list and then assigns the same
        /// list to ViewModel.Items, so the list's order is the order of the sections.
        /// </summary>
        [ImportMany(typeof(IUserDetailSectionModule))]
        List<IUserDetailSectionModule> Modules { get; set; }

        [Import]
        public UserDetailViewModel ViewModel { get; protected set; }

        [Import]
        IUserMemberViewModelLocator UserLocator { get; set; }

        [Import]
        UserDetailDialogViewModel Dialog { get; set; }

        [Import]
        Manager.Modules.SharedFunctionsModule UserHelper { get; set; }

        [Import]
        Manager.Modules.ShiftManagerModule ShiftManager { get; set; }

        /// <summary>
        /// Lazy, so the asset type locator is only resolved when an RFID scan actually finds an
        /// asset.
        /// </summary>
        [Import]
        Lazy<IViewModelLocatorList<AssetTypeViewModel>> AssetTypeLocator { get; set; }

        [Import(typeof(IViewModelLocator<PaymentMethodViewModel>))]
        IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        /// <summary>
        /// Holds only the root "actions" menu item. OnUserBalanceChange uses it to make every
        /// action re-check whether it can run, for example so withdraw becomes available once
        /// deposits rise above zero.
        /// </summary>
        ObservableCollection<IManagerMenuItemViewModel> Binders { get; set; }

        /// <summary>
        /// Kept as a field because EnableMenuSet changes its header after the menu is built.
        /// </summary>
        IManagerMenuItemViewModel disableMenu;

        /// <summary>
        /// The user is stored on ViewModel rather than here, so bindings to ViewModel.User and this
        /// property refer to the same object.
        /// </summary>
        public override IUserMemberViewModel User
        {
            get { return ViewModel.User; }
            protected set { ViewModel.User = value; }
        }

        bool hasSwitchedModule;
        public bool HasSwitchedModule
        {
            get { return hasSwitchedModule; }
            protected set { SetProperty(ref hasSwitchedModule, value); }
        }

        bool skipSales = false;
        public bool SkipSales { get { return skipSales; } set { SetProperty(ref skipSales, value); } }

        /// <summary>
        /// Static, so it is shared across all instances. It is set by StartAsync and cleared in
        /// that method's finally block.
        /// </summary>
        static UserDetailModule INSTANCE;
        public static bool IsShowingUserDetail { get { return INSTANCE != null; } }

        /// <summary>
        /// T chooses the section selected first, but only when the operator has the
        /// UserInvoiceList_RO claim. Without it, the time products section is chosen whatever T is.
        /// </summary>
        public async Task StartAsync<T>(IUserMemberViewModel user)
            where T : IUserDetailSectionModule
        {
            // If a dialog is already showing, from this instance or any other, the call returns at
            // once and shows nothing.
            if (INSTANCE != null)
            {
                return;
            }
            // Claimed before the first await, so a call arriving while the setup below is still
            // awaiting also returns early.
            INSTANCE = this;

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            try
            {

                User = user;

                // Sends RFID scans to OnRFIDScannerServiceScan while the dialog is open. The
                // finally block unlocks the handler whether the steps below succeed or throw.
                RFIDScannerService.LockHandler(OnRFIDScannerServiceScan);

                ViewModel.CanViewInvoices = HasClaim(ServerService.WelvinexClaimTypes.UserInvoiceList_RO);
                ViewModel.CanViewDeposits = HasClaim(ServerService.WelvinexClaimTypes.UserSalesList_RO);
                ViewModel.Refresh();

                // So we don't have to query the data of every single module from the server,
                // then display the one showing at the moment. Rather what we do is, first to get modules
                // to set themselves up for the user at hand, and then ask display them.
                foreach (var item in Modules)
                    await item.InitializeAync(user);


                // Example: StartAsync<UserAssetsSectionModule> with the claim selects the assets
                // section. If Items holds no item of the requested type, FirstOrDefault makes
                // SelectedItem null.
                if (HasClaim(ServerService.WelvinexClaimTypes.UserInvoiceList_RO))
                    ViewModel.SelectedItem = ViewModel.Items.OfType<T>().FirstOrDefault();
                else
                    ViewModel.SelectedItem = ViewModel.Items.OfType<UserDetailTimeProductsSectionModule>().FirstOrDefault();

                // Sets the header to match the user's disabled state at open time. Later changes
                // arrive through OnUserProfileChange.
                EnableMenuSet(user.IsDisabled);

                Dialog.Title = user.UserName;
                // OnImportsSatisfied already made this assignment; it is repeated here on each
                // start, just before the detail view is placed inside the dialog.
                DetailMessageService.ShellView = Dialog.ViewCore;
                Dialog.ViewCore.Content = ViewModel.ViewCore;

                await GetUserPictureAsync();

                // Asks the server for the user's RedAlert notes. The newest note by CreatedTime
                // opens the note popup; with no notes, RedNote and NotePopupOpen are left
                // unchanged.
                var notes = await CurrentService.UserNoteGetAsync(new List<Filter>
                {
                    new Filter("Sevirity", NoteSeverity.RedAlert, Op.Equals),
                    new Filter("UserId", user.Id, Op.Equals)
                });
                if (notes.Count() > 0)
                {
                    var topNote = notes.OrderByDescending(x => x.CreatedTime).FirstOrDefault();
                    if (topNote != null)
                    {
                        ViewModel.RedNote = topNote.Text;
                        ViewModel.NotePopupOpen = true;
                    }
                }

                // Returns only when the dialog closes, so the finally block runs after the dialog
                // is gone or after any earlier step fails.
                await Dialog.ShowDialogAsync();
            }
            finally
            {
                // Clearing INSTANCE lets the next StartAsync run. Clearing the flyouts drops any
                // deposit or withdraw flyouts added while this dialog was open, and unlocking
                // returns scans to their previous handling.
                INSTANCE = null;
                DetailFlyoutService.Flyouts.Clear();//remove user flyouts
                RFIDScannerService.UnlockHandler();
            }
        }

        private async Task GetUserPictureAsync()
        {
            // Loads the picture once; later updates come in through the UserPictureChanged branch
            // of OnUserProfileChange.
            ViewModel.UserPicture = await CurrentService.UserPictureGetAsync(User.Id);
        }

        private void EnableMenuSet(bool disabled)
        {
            // The header names the opposite of the current state: a disabled user shows the enable
            // action, an enabled user shows the disable action.
            disableMenu.Header = disabled ? Loc("ACTION_USER_ENABLE") : Loc("ACTION_USER_DISABLE");
        }

        bool OnCanDisableAccount(object param)
        {
            // Guests can never be enabled or disabled. For other users, the claim needed depends
            // on which way the toggle would go.
            if (User is UserGuestViewModel)
                return false;

            if (User.IsDisabled)
                return HasClaim(ServerService.WelvinexClaimTypes.UserEnable);
            else
                return HasClaim(ServerService.WelvinexClaimTypes.UserDisable);
        }
        async void OnDisableAccount(object param)
        {
            try
            {
                // Example: an enabled user gives targetState true, which means disable. This
                // method does not touch the menu header; it changes when the server's
                // UserStateChanged event reaches OnUserProfileChange.
                var targetState = !User.IsDisabled;
                var userId = User.Id;

                await UserHelper.UserDisableAsync(userId, targetState, DetailMessageService);
            }
            catch (Exception ex) { await DetailMessageService.ShowExceptionMessageAsync(ex); }
        }
        bool OnCanAssignRfidCardCommand(object param)
        {
            // Guests cannot have an RFID card assigned.
            if (User is UserGuestViewModel)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Shows a cancellable progress dialog, reads a card UID under a cancellation token and
        /// closes the dialog. Then, if the card is unused or already this user's, stores the UID on
        /// the user; otherwise it reports the conflict.
        /// </summary>
        async void OnAssignRfidCardCommand(object param)
        {
            try
            {
                var title = Loc("PROMPT_SCAN_RFID_CARD");
                var cancelText = Loc("CANCEL");
                var errorText = Loc("ERROR");

                var progressDialog = await DetailMessageService.ShowProgressAsync(null, title, true, new MahApps.Metro.Controls.Dialogs.MetroDialogSettings { AnimateHide = false, AnimateShow = false, ColorScheme = MahApps.Metro.Controls.Dialogs.MetroDialogColorScheme.Inverted, AffirmativeButtonText = cancelText });
                progressDialog.SetIndeterminate();

                var cs = new CancellationTokenSource();

                // Pressing the dialog's cancel button (its affirmative button, labelled with
                // cancelText) cancels the pending card read through the token.
                progressDialog.Canceled += (sender, e) =>
                {
                    cs.Cancel();
                };

                byte[] SCAN_ARRAY = null;
                Exception SCAN_EXCEPTION = null;

                // The exception is stored instead of thrown, so the finally block closes the
                // progress dialog before any error message is shown.
                try
                {
                    SCAN_ARRAY = await this.RFIDScannerService.ReadCurrentCardUIDAsync(cs.Token);
                }
                catch (Exception ex)
                {
                    SCAN_EXCEPTION = ex;
                }
                finally
                {
                    await progressDialog.CloseAsync();
                }


                if (SCAN_EXCEPTION != null)
                {
                    await DetailMessageService.ShowErrorMessageAsync(SCAN_EXCEPTION.Message);
                    return;
                }
        

                // A cancelled read that threw no exception ends without any message.
                if (!progressDialog.IsCanceled)
                {
                    if (SCAN_ARRAY != null)
                    {
                        var cardUIDString = BitConverter.ToString(SCAN_ARRAY);
                        //  ^^ Hex value string (e.g. "25-CA-74-06")

                        var currentUser = UserLocator.UserBySmartCard(cardUIDString);
                        // The same dash-separated hex string is used to look up both the user and
                        // the asset, and is what gets stored as the user's UID.
                        var asset = await GetAssetByRFID(cardUIDString);

                        // Example: a card already held by another user, or found on any asset,
                        // shows IDENTIFIER_ALREADY_USED. Scanning this user's own card writes the
                        // same UID again.
                        if ((currentUser == null || currentUser.Id == User.Id) && asset == null)
                        { //UID is not assigned to anybody or is assigned to the current user
                            await CurrentService?.UserSmartCardUIDSetAsync(User.Id, cardUIDString);
                        }
                        else
                        {
                            var assignedMessage = Loc("IDENTIFIER_ALREADY_USED");
                            await DetailMessageService.ShowMessageAsync(null, assignedMessage, ManagerMessageDialogStyle.Affirmative);

                        }


                    }
                    else
                    {
                        var message = Loc("ERROR_COULD_NOT_READ_SMARTCARD");
                        await DetailMessageService.ShowMessageAsync(null, message);
                    }
                }
            }
            catch (Exception ex)
            {
                await DetailMessageService.ShowErrorMessageAsync(ex.Message);
            }
        }
        bool OnCanUnassignRfidCardCommand(object param)
        {
            // Unassigning needs a non-guest user who currently has a UID.
            if (User is UserGuestViewModel)
                return false;
            else if (string.IsNullOrEmpty(User.SmartCardUID))
                return false;
            else
                return true;
        }
        async void OnUnassignRfidCardCommand(object param)
        {
            try
            {
                // Passing null as the UID removes the card from the user.
                await CurrentService?.UserSmartCardUIDSetAsync(User.Id, null);
            }
            catch (Exception ex) { await DetailMessageService.ShowExceptionMessageAsync(ex); }
        }

        bool OnCanAssetCheckOutCommand(object param) => true;
        async void OnAssetCheckOutCommand(object param)
        {
            try
            {
                // The check-out dialog and the server call are handled by SharedFunctionsModule,
                // which reports messages through DetailMessageService.
                await UserHelper.AssetCheckOutDialogAsync(User.Id, DetailMessageService);
            }
            catch (Exception ex) { await ShowErrorMessageAsync(ex); }
        }
        bool OnCanAssetCheckInCommand(object param) => true;
        async void OnAssetCheckInCommand(object param)
        {
            try
            {
                // Makes no server call; it only switches to the assets section, or to no section
                // if none is present.
                ViewModel.SelectedItem = ViewModel.Items.OfType<UserAssetsSectionModule>().FirstOrDefault();
            }
            catch (Exception ex) { await ShowErrorMessageAsync(ex); }
        }
        bool OnCanResetPasswordCommand(object param)
        {
            if (User is UserGuestViewModel)
                return false;

            return true;
        }

        /// <summary>
        /// A declarative demand, checked by the claims authorization manager for operation
        /// UserPasswordReset on resource User. The reset is sent only when the warning dialog is
        /// answered Affirmative.
        /// </summary>
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "UserPasswordReset", Resource = "User")]
        async void OnResetPasswordCommand(object param)
        {
            try
            {
                var messageString = Loc("QUESTION_USER_PASSWORD_RESET");
                var result = await DetailMessageService.ShowWarningMessageAsync(messageString, ManagerMessageDialogStyle.AffirmativeAndNegative);
                if (result == ManagerMessageDialogResult.Affirmative)
                    await CurrentService.UserPasswordSetAsync(User.Id, null, true);
            }
            catch (Exception ex) { await DetailMessageService.ShowExceptionMessageAsync(ex); }
        }
        bool OnCanResetPersonalInfoCommand(object param)
        {
            if (User is UserGuestViewModel)
                return false;

            return true;
        }
        async void OnResetPersonalInfoCommand(object param)
        {
            try
            {
                var messageString = Loc("QUESTION_USER_INFO_RESET");
                var result = await DetailMessageService.ShowWarningMessageAsync(messageString, ManagerMessageDialogStyle.AffirmativeAndNegative);
                // Nothing is sent to the server unless the operator confirms the warning.
                if (result == ManagerMessageDialogResult.Affirmative)
                    await CurrentService.UserPersonalInfoResetAsync(User.Id);
            }
            catch (Exception ex) { await DetailMessageService.ShowExceptionMessageAsync(ex); }
        }
        bool OnCanSetPictureCommand(object param)
        {
            if (User is UserGuestViewModel)
                return false;

            return true;
        }        
        async void OnSetPictureCommand(object param)
        {
            try
            {
                // CaptureImage returns its result synchronously through the out parameter; when it
                // returns false, nothing is uploaded. The new picture comes back through the
                // UserPictureChanged event.
                if (CompositionService.GetExportedValue<CameraCaptureViewModel>().CaptureImage(out byte[] picture))
                {
                    await CurrentService.UserPictureSetAsync(User.Id, picture);
                }
            }
            catch (Exception ex) { await DetailMessageService.ShowExceptionMessageAsync(ex); }
        }

        bool OnCanCloseBalanceCommand(object param) => true;

        /// <summary>
        /// Requires any operation on the Sale resource.
        /// </summary>
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        async void OnCloseBalanceCommand(object param)
        {
            try
            {
                var result = await UserHelper.UserCloseBalanceAsync(User.Id, DetailMessageService);

                // For a guest, a successful balance close also closes the dialog; registered users
                // keep it open. OnUserBalanceClose closes guests' dialogs too when the server
                // reports the close.
                if (result == true && User.IsGuest)
                {
                    Dialog.Close();
                }

            }
            catch (DepositException ex)
            {
                await ShowDepositError(DetailMessageService, LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await ShowFiscalPrinterError(DetailMessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await DetailMessageService.ShowExceptionMessageAsync(ex);
            }
        }
        bool OnCanSaleCommand(object param) => true;
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        async void OnSaleCommand(object param)
        {
            try
            {
                // Close the current window immediatly
                await Dialog.CloseAsync();

                // The dialog is closed before this check, so SkipSales reduces the command to just
                // closing the dialog.
                if (SkipSales)
                    return;

                // While this flag is true, OnRFIDScannerServiceScan ignores scans. The finally
                // block resets it on every path, including the early SkipSales return.
                userSalesIsVisible = true;
                await UserHelper.UserSale(User.Id);
            }
            catch (Exception ex)
            { await DetailMessageService.ShowExceptionMessageAsync(ex); }
            finally
            {
                userSalesIsVisible = false;
            }
        }

        bool OnCanDepositCommand(object param) => true;
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "Deposit", Resource = "Sale")]
        async void OnDepositCommand(object param)
        {
            try
            {
            // When the shift check fails, the method stops before any flyout opens.
            if (!await ShiftManager.PreFinancalCheckAsync(DetailMessageService))
                return;

            // Each deposit gets a new dialog model from the container. It is shown as a flyout in
            // DetailFlyoutService.Flyouts, which the dialog's FlyoutsControl displays, and is
            // removed when StartAsync ends.
            var depositModel = CompositionService.GetExportedValue<DepositDialogViewModel>();
            depositModel.PaymentUserViewModel.SelectedItem = UserLocator.TryGetViewModel(User.Id);
            depositModel.PaymentUserViewModel.CurrentUserId = User.Id;
            depositModel.ViewCore.Margin = new Thickness(25, 25, 25, 25);
            var flyout = CreateFlyout();
            DetailFlyoutService.Flyouts.Add(flyout);
            flyout.Content = depositModel.View;
            var binding = new Binding("IsOpen")
            {
                Source = depositModel
            };
            // The flyout's IsOpen follows the model's IsOpen, so the model opens and closes its
            // own flyout.
            flyout.SetBinding(MahApps.Metro.Controls.Flyout.IsOpenProperty, binding);
            depositModel.IsOpen = true;

                // Waits until the model signals that it is done. Only an accepted result reaches
                // the server.
                await depositModel.WaitEvent.WaitAsync();
                if (depositModel.IsAccepted)
                {
                    // Tells the server whether the chosen payment method has the Cash option set.
                    var isCashPaymentMethod = PaymentMethodLocator
                        .TryGetViewModel(depositModel.ResultPaymentMethod).Options
                        .HasFlag(PaymentMethodOptionType.Cash);

                    await CurrentService.DepositAddAsync
                        (User.Id, depositModel.ResultAmount, depositModel.ResultPaymentMethod, isCashPaymentMethod);
                }
            }
            catch (DepositException ex)
            {
                await ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await ShowFiscalPrinterError(DetailMessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await DetailMessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Example: Deposits of 0 disables withdraw. A null User makes the comparison false. The
        /// check re-runs on balance changes through Binders.
        /// </summary>
        bool OnCanWithdrawCommand(object param) => User?.Deposits > 0;
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(System.Security.Permissions.SecurityAction.Demand, Operation = "Withdraw", Resource = "Sale")]
        async void OnWithdrawCommand(object param)
        {
            try
            {
            if (!await ShiftManager.PreFinancalCheckAsync(DetailMessageService))
                return;

            var withdrawModel = CompositionService.GetExportedValue<DepositDialogViewModel>();
            // Uses the same dialog model as deposit, limited to cash-only payment methods.
            withdrawModel.PaymentMethodsViewModel.IsCashOnly = true;
            withdrawModel.PaymentUserViewModel.SelectedItem = UserLocator.TryGetViewModel(User.Id);
            withdrawModel.PaymentUserViewModel.CurrentUserId = User.Id;
            withdrawModel.ViewCore.Margin = new Thickness(25, 25, 25, 25);
            var flyout = CreateFlyout();
            DetailFlyoutService.Flyouts.Add(flyout);
            flyout.Content = withdrawModel.View;
            var binding = new Binding("IsOpen")
            {
                Source = withdrawModel
            };
            flyout.SetBinding(MahApps.Metro.Controls.Flyout.IsOpenProperty, binding);
            withdrawModel.IsOpen = true;

                await withdrawModel.WaitEvent.WaitAsync();
                if (withdrawModel.IsAccepted)
                {
                    var isCashPaymentMethod = PaymentMethodLocator
                        .TryGetViewModel(withdrawModel.ResultPaymentMethod).Options
                        .HasFlag(PaymentMethodOptionType.Cash);

                    await CurrentService.DepositWithdrawAsync
                        (User.Id, withdrawModel.ResultAmount, withdrawModel.ResultPaymentMethod, isCashPaymentMethod);
                }
            }
            catch (DepositException ex)
            {
                await ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await ShowFiscalPrinterError(DetailMessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await DetailMessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Balance changes for other users are passed to the base handler only. For the displayed
        /// user, the action tree also re-checks whether each action can run.
        /// </summary>
        protected override void OnUserBalanceChange(object sender, ServerService.UserBalanceEventArgs e)
        {
            base.OnUserBalanceChange(sender, e);

            if (User?.Id == e.UserId)
                Binders?.BinderRaiseExecChanged();
        }
        protected override void OnUserProfileChange(object sender, ServerService.UserProfileChangeEventArgs e)
        {
            base.OnUserProfileChange(sender, e);

            if (User?.Id == e.UserId)
            {
                // A state change updates the enable/disable header; a picture change replaces the
                // displayed picture. The cast type must match the reported Type.
                if (e.Type == UserChangeType.UserStateChanged)
                {
                    var ee = e as ServerService.UserEnabledChangedEventArgs;
                    EnableMenuSet(ee.Disabled);
                }
                else if (e.Type == UserChangeType.UserPictureChanged)
                {
                    var ee = e as ServerService.UserPictureChangedEventArgs;
                    ViewModel.UserPicture = ee.NewPicture;
                }
            }

        }
        /// <summary>
        /// When a guest's balance is closed, the dialog closes. Failures are only traced, so this
        /// async void handler does not throw.
        /// </summary>
        protected override async void OnUserBalanceClose(object sender, ServerService.UserBalanceCloseEventArgs e)
        {
            base.OnUserBalanceClose(sender, e);

            if (User?.Id == e.UserId)
            {
                if (User?.IsGuest == true)
                {
                    try
                    {
                        await Dialog.CloseAsync();
                    }
                    catch (Exception ex)
                    {
                        TraceException(ex);
                    }


                }
            }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Without UserStatsGeneral, the stats section is removed before Modules becomes
            // ViewModel.Items, so it never appears.
            if (!HasClaim(ServerService.WelvinexClaimTypes.UserStatsGeneral))
            {
                var statsModule = Modules.OfType<UserStatsModule>().FirstOrDefault();
                if (statsModule != null)
                    Modules.Remove(statsModule);
            }

            #region Actions/Binders

            var actions = MenuService.CreateMenuItem(Loc("ACTIONS"), false);
            // The same separator object is added at each group boundary in the list below.
            var seperator = MenuService.CreateMenuItem(null, false); seperator.IsSeperator = true;

            disableMenu = MenuService.CreateMenuItem(Loc("ACTION_USER_DISABLE"), false, "lock-vector", OnCanDisableAccount, OnDisableAccount);
            var pwResetMenu = MenuService.CreateMenuItem(Loc("RESET_PASSWORD"), false, "appbar_interface_password", OnCanResetPasswordCommand, OnResetPasswordCommand);
            var infoResetMenu = MenuService.CreateMenuItem(Loc("RESET_PERSONAL_INFO"), false, "appbar_people_profile", OnCanResetPersonalInfoCommand, OnResetPersonalInfoCommand);

            var setPictureMenu = MenuService.CreateMenuItem(Loc("SET_PICTURE"), false, "appbar_image", OnCanSetPictureCommand, OnSetPictureCommand);

            var assignRfidCardMenu = MenuService.CreateMenuItem(Loc("ASSIGN_RFID_CARD"), false, "appbar_people_sensor", OnCanAssignRfidCardCommand, OnAssignRfidCardCommand);
            var unassignRfidCardMenu = MenuService.CreateMenuItem(Loc("UNASSIGN_RFID_CARD"), false, "appbar_people_sensor", OnCanUnassignRfidCardCommand, OnUnassignRfidCardCommand);

            var checkOut = MenuService.CreateMenuItem(Loc("CHECK_OUT"), false, "appbar_inbox_out", OnCanAssetCheckOutCommand, OnAssetCheckOutCommand);
            var checkIn = MenuService.CreateMenuItem(Loc("CHECK_IN"), false, "appbar_inbox_in", OnCanAssetCheckInCommand, OnAssetCheckInCommand);

            var sale = MenuService.CreateMenuItem(Loc("SELL"), false, "appbar_shopping", OnCanSaleCommand, OnSaleCommand);
            // The Shortcut text is only a label; the KeyBinding on the dialog view is what runs
            // the command. Ctrl+D means deposit and Ctrl+Alt+D means withdraw; only the modifiers
            // tell them apart.
            sale.Shortcut = "CTRL+S";
            Dialog.ViewCore.InputBindings.Add(new KeyBinding(sale.Command, new KeyGesture(Key.S, ModifierKeys.Control)));
            var closeBalance = MenuService.CreateMenuItem(Loc("CLOSE_BALANCE"), false, "appbar_math_plus_minus", OnCanCloseBalanceCommand, OnCloseBalanceCommand);
            closeBalance.Shortcut = "CTRL+B";
            Dialog.ViewCore.InputBindings.Add(new KeyBinding(closeBalance.Command, new KeyGesture(Key.B, ModifierKeys.Control)));
            var deposit = MenuService.CreateMenuItem(Loc("DEPOSIT"), false, "appbar_money", OnCanDepositCommand, OnDepositCommand);
            deposit.Shortcut = "CTRL+D";
            Dialog.ViewCore.InputBindings.Add(new KeyBinding(deposit.Command, new KeyGesture(Key.D, ModifierKeys.Control)));
            var withdraw = MenuService.CreateMenuItem(Loc("WITHDRAW"), false, null, OnCanWithdrawCommand, OnWithdrawCommand);
            withdraw.Shortcut = "CTRL+ALT+D";
            Dialog.ViewCore.InputBindings.Add(new KeyBinding(withdraw.Command, new KeyGesture(Key.D, ModifierKeys.Alt | ModifierKeys.Control)));

            actions.Children.Add(sale);
            actions.Children.Add(deposit);
            actions.Children.Add(withdraw);
            actions.Children.Add(seperator);
            actions.Children.Add(closeBalance);
            actions.Children.Add(seperator);
            actions.Children.Add(checkOut);
            actions.Children.Add(checkIn);
            actions.Children.Add(seperator);

            actions.Children.Add(disableMenu);
            actions.Children.Add(seperator);
            actions.Children.Add(pwResetMenu);
            actions.Children.Add(infoResetMenu);
            actions.Children.Add(seperator);
            actions.Children.Add(setPictureMenu);
            actions.Children.Add(seperator);
            actions.Children.Add(assignRfidCardMenu);
            actions.Children.Add(unassignRfidCardMenu);

            // The root collection holds only the "actions" item; every command is one of its
            // children.
            Binders = new ObservableCollection<IManagerMenuItemViewModel> { actions };
            ViewModel.Binders = Binders;
            ViewModel.SetPictureCommand = setPictureMenu.Command;

            ViewModel.SelectedChanged += OnSelectedModuleChanged;
            ViewModel.Items = Modules;
            // Binds the dialog's flyout area to the shared flyout list, so deposit and withdraw
            // flyouts added later appear in this dialog.
            Dialog.ViewCore.Flyouts = new MahApps.Metro.Controls.FlyoutsControl { ItemsSource = DetailFlyoutService.Flyouts };
            DetailMessageService.ShellView = Dialog.ViewCore;

            #endregion

        }

        /// <summary>
        /// Ignores scans that are already handled or that arrive during a sale. An unknown UID does
        /// nothing. An asset with an active transaction is offered for check-in if this user holds
        /// it, or triggers a warning if someone else does. An asset without one is offered for
        /// check-out to the displayed user.
        /// </summary>
        protected override async void OnRFIDScannerServiceScan(Object sender, RFIDScanEventArgs e)
        {
            base.OnRFIDScannerServiceScan(sender, e);

            if (e.IsHandled)
                return;

            if (userSalesIsVisible)
                return;
           

            try
            {

                // A zero timeout makes a busy lock return false at once, so a second quick scan is
                // dropped rather than queued. The lock is released only in the inner finally,
                // which is reached only after it was acquired.
                if (await SCAN_LOCK.WaitAsync(TimeSpan.Zero))
                {
                    try
                    {

                        var asset = (await CurrentService.AssetGetAsync(Filter.CreateSingle(nameof(Asset.SmartCardUID), e.UIDString, Op.Equals))).FirstOrDefault();

                        if (asset != null)
                        {
                            var filterSet = new FilterSet();
                            filterSet.Add(new Filter(nameof(AssetTransaction.AssetId), asset.Id, Op.Equals));
                            filterSet.Add(new Filter(nameof(AssetTransaction.IsActive), true, Op.Equals));

                            var assetTransactions = await CurrentService.AssetTransactionGetAsync(filterSet);

                            var activeTransaction = assetTransactions.FirstOrDefault();

                            // The asset type's name is used only to fill in the confirmation
                            // message; a null lookup leaves that placeholder empty.
                            var assetType = AssetTypeLocator.Value.TryGetViewModel(asset.AssetTypeId);

                            if (activeTransaction != null) //check in
                            {

                                var forUser = UserLocator.TryGetViewModel(activeTransaction.UserId);

                                if (User.Id == activeTransaction.UserId)
                                {
                                    var messageString = Loc("QUESTION_ASSET_CHECK_IN");
                                    var FULL_MESSAGE = string.Format(messageString, assetType?.Name, forUser?.UserName);

                                    // Dispatcher.Invoke creates the dialog on the UI thread and
                                    // returns its Task, which is then awaited outside the
                                    // dispatcher.
                                    var res = await Application.Current.Dispatcher.Invoke(() =>
                                       {
                                           return
                                    DetailMessageService.ShowWarningMessageAsync(FULL_MESSAGE, ManagerMessageDialogStyle.AffirmativeAndNegative);

                                       });

                                    // The check-in is sent only when the operator confirms.
                                    if (res == ManagerMessageDialogResult.Affirmative)
                                        await CurrentService.AssetCheckInAsync(activeTransaction.AssetId);
                                }
                                else
                                {

                                    var MESSAGE = Loc("WARNING_ASSET_CHECKED_OUT_BY_ANOTHER_USER");
                                    await Application.Current.Dispatcher.Invoke(() => DetailMessageService.ShowWarningMessageAsync(MESSAGE, ManagerMessageDialogStyle.Affirmative));

                                }

                            }
                            else //check out to User
                            {
                                var messageString = Loc("QUESTION_ASSET_CHECK_OUT_TO");
                                // Format arguments are the asset type name and the displayed
                                // user's name, in that order.
                                var FULL_MESSAGE = string.Format(messageString, assetType?.Name, User?.UserName);

                                var res = await Application.Current.Dispatcher.Invoke(() =>
                                   {
                                       return DetailMessageService.ShowWarningMessageAsync(FULL_MESSAGE, ManagerMessageDialogStyle.AffirmativeAndNegative);
                                   });

                                if (res == ManagerMessageDialogResult.Affirmative)
                                    await CurrentService.AssetCheckOutAsync(asset.Id, User.Id);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        //IMPORTANT to inform the user but not having the app crash
                        await MessageService.ShowExceptionMessageAsync(ex);

                    }
                    finally
                    {
                        SCAN_LOCK.Release();
                    }

                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }

        /// <summary>
        /// With an initial and maximum count of 1, only one scan can hold the lock at a time.
        /// </summary>
        SemaphoreSlim SCAN_LOCK = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Only OnSaleCommand sets and clears this flag.
        /// </summary>
        bool userSalesIsVisible;

        /// <summary>
        /// Stops the previous section before starting the new one. IsActive is true only while
        /// StopAsync or StartAsync is running, and the finally blocks reset it even if those calls
        /// fail. A failure is traced, so a section that fails to stop does not prevent the next one
        /// from starting.
        /// </summary>
        async void OnSelectedModuleChanged(object sender, SelectedChangeEventArgs<IUserDetailSectionModule> e)
        {
            if (e.Previous != null)
            {
                try
                {
                    e.Previous.IsSelected = false;

                    e.Previous.IsActive = true;
                    await e.Previous.StopAsync();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    e.Previous.IsActive = false;
                }
            }

            if (e.Current != null)
            {
                try
                {
                    e.Current.IsSelected = true;

                    e.Current.IsActive = true;
                    await e.Current.StartAsync();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    e.Current.IsActive = false;
                }
            }
        }

        private async Task<Welvinex.DAL.Entities.Asset> GetAssetByRFID(String UIDString)
        {
            // Uses the same SmartCardUID filter as the scan handler and returns the first match,
            // or null when no asset has that UID.
            return (await CurrentService.AssetGetAsync(Filter.CreateSingle(nameof(Asset.SmartCardUID), UIDString, Op.Equals))).FirstOrDefault();
        }
    }
}
