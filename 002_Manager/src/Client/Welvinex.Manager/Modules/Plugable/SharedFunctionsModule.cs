/*
 * Gathers the operator workflows that several screens share: picking users, deposits and
 * withdrawals, closing a balance, paying or voiding invoices and deposits, member and guest
 * logins, moving users, creating users, asset check-out and check-in, billing options and
 * disabling users. Most money operations follow the same order. First the shift manager's
 * pre-check runs and can abort the operation. Then a dialog view model is taken from the
 * composition container. If the operator confirms, the server is called through CurrentService,
 * and only after that are receipts printed or cash drawers opened. Parts obtained with GetExport
 * are handed back with ReleaseExport in a finally block, so non-shared instances are let go on
 * every exit path.
 */
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SkinInterfaces;
using System.IdentityModel.Services;

namespace Manager.Modules
{
    using FixedPaymentMethodType = SharedLib.PaymentMethodType;

    /// <summary>
    /// Exported to the MEF container so other modules can import it and call these workflows. All
    /// collaborators are property imports, so they are filled in only after composition and not
    /// inside the constructor.
    /// </summary>
    [Export]
    public class SharedFunctionsModule : ModuleBase
    {
        /// <summary>
        /// The importing constructor takes no arguments. Every dependency below is injected as a
        /// property after the object is built, so none of them can be used here.
        /// </summary>
        [ImportingConstructor]
        public SharedFunctionsModule()
        {
        }

        /// <summary>
        /// Used only while a balance is being closed. Logout handling for that user is suppressed
        /// while the server logs them out, and unsuppressed in a finally block.
        /// </summary>
        [Import]
        UserLogoutsModule LogoutsModule { get; set; }

        /// <summary>
        /// Resolves host view models by id for the login and move overloads that take ids. An
        /// unknown id yields null, which the view-model overloads reject with
        /// ArgumentNullException.
        /// </summary>
        [Import]
        IHostViewModelLocator HostLocator { get; set; }

        /// <summary>
        /// Main source of user view models by id. Deposit, close balance, login, asset and edit
        /// flows look users up here, and UserModule is a cast of this same object.
        /// </summary>
        [Import]
        IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }

        /// <summary>
        /// Resolves user groups by id. They are used to decide credit-limit and negative-balance
        /// rules for logins, and as the fallback for billing options.
        /// </summary>
        [Import]
        IViewModelLocator<UserGroupViewModel> UserGroupLocator { get; set; }

        /// <summary>
        /// Queried only by GuestLoginAsync, to find the default guest group of a host's group when
        /// the caller gives no group id.
        /// </summary>
        [Import]
        IEntityLocator<HostGroup> HostGroupLocator { get; set; }

        /// <summary>
        /// Its PreFinancalCheckAsync gate runs before every deposit, withdrawal, balance close,
        /// invoice payment and void. A false result ends the operation before any dialog opens.
        /// </summary>
        [Import]
        ShiftManagerModule ShiftManager { get; set; }

        /// <summary>
        /// Supplies the printer configuration that controls deposit receipts, and opens all cash
        /// drawers after cash operations.
        /// </summary>
        [Import]
        Services.POSDeviceManagerService DeviceManager { get; set; }

        [Import]
        Services.PrintService PrintService { get; set; }

        /// <summary>
        /// Resolves the chosen payment method so its Cash option flag can be sent to the server as
        /// isCash. The result is dereferenced directly, so the method id must be known to this
        /// locator.
        /// </summary>
        [Import(typeof(IViewModelLocator<PaymentMethodViewModel>))]
        IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        /// <summary>
        /// The same imported locator seen as UsersModule, or null if it is some other
        /// implementation. New users and newly reserved guests are added to the local list through
        /// it.
        /// </summary>
        UsersModule UserModule => UserLocator as UsersModule;

        /// <summary>
        /// Returns false with selected set to null when the list is null or empty. With one
        /// candidate it returns that user at once, without a dialog and ignoring allowMultiple.
        /// Otherwise it shows a picker limited to the candidates' ids and returns true only if the
        /// operator confirms.
        /// </summary>
        public bool UserSelect(string localizedTitle, bool allowMultiple, IEnumerable<IUserMemberViewModel> list, out IEnumerable<IUserMemberViewModel> selected)
        {
            // The out parameter must be set on every path. Null is what callers get whenever the
            // method returns false.
            selected = null;

            if (list == null)
            {
                return false;
            }

            // Count() enumerates the sequence. Together with the second Count and the Select
            // below, a lazy sequence is walked up to three times, so it must give the same items
            // each time.
            if (list.Count() == 0)
            {
                return false;
            }

            // With a single candidate there is nothing to choose, so the candidate is returned as
            // a one-item list and no dialog is shown.
            if (list.Count() == 1)
            {
                selected = list.ToList();
                return true;
            }

            // GetExport returns a handle rather than the value, so the part can be given back in
            // the finally block once the dialog closes.
            var export = CompositionService.GetExport<UserMultiSelectViewModel>();
            try
            {
                var viewmodel = export.Value;
                viewmodel.Title = Loc(localizedTitle);
                // The picker shows only users whose ids are in this set. Duplicate ids in the
                // input collapse to one entry.
                viewmodel.AllowedUsers = new HashSet<int>(list.Select(x => x.UserId));
                viewmodel.SelectMultiple = allowMultiple;
                // Refresh runs after the title, allowed ids and selection mode are set, so the
                // list is built from those settings.
                viewmodel.Refresh();
                // ShowDialog returns a nullable bool. Only an explicit true counts as a selection;
                // cancelling or closing the window falls through to return false.
                if (viewmodel.ShowDialog() == true)
                {
                    selected = viewmodel.SelectedItems.ToList();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the operator and not rethrown, so the caller only sees
                // false.
                this.MessageService.ShowExceptionMessageAsync(ex);
            }
            finally
            {
                // Runs on every path, including the return inside the try block, so the picker
                // part is always released.
                CompositionService.ReleaseExport(export);
            }

            return false;
        }

        /// <summary>
        /// The Demand makes the claims authorization manager check the current principal for
        /// resource Sale with any operation. If access is denied, a SecurityException is thrown
        /// before the method body runs.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task UserDepositAsync(int userId)
        {
            // The shift pre-check comes first. When it fails, no dialog is shown and nothing is
            // sent to the server.
            if (await ShiftManager.PreFinancalCheckAsync() == false)
                return;

            // An unknown user id ends the method quietly, with no message.
            var user = UserLocator.TryGetViewModel(userId);

            if (user == null)
                return;

            var export = this.GetExportedValue<DepositViewModel>();

            export.Title = this.Loc("DEPOSIT");
            // The dialog starts on the requested user, but the operator can pick another one. That
            // is why the target is read back from ResultUserId after confirmation.
            export.PaymentUserViewModel.SelectedItem = user;
            export.PaymentUserViewModel.CurrentUserId = userId;
            var result = export.ShowDialog();

            if (result == true)
            {
                // From here on, the user chosen in the dialog replaces the argument, for both the
                // deposit and the auto-login check below.
                userId = export.ResultUserId;
                user = UserLocator.TryGetViewModel(userId);
                var depositAmount = export.ResultAmount;
                int depositMethodId = export.ResultPaymentMethod;
                // isCash comes from the method's Cash option flag. It is separate from the fixed
                // Cash id checked before the drawers open further down.
                bool isCash = this.PaymentMethodLocator.TryGetViewModel(depositMethodId).Options.HasFlag(PaymentMethodOptionType.Cash);
                DepositPayment deposit = null;

                // An indeterminate progress indicator covers only the server deposit call. Any
                // error is held until the indicator is closed.
                var workingTask = await MessageService.ShowWorkingAsync();
                workingTask.SetIndeterminate();

                // The exception is captured rather than thrown at once, so the indicator is always
                // closed before the error reaches the caller.
                Exception failed = null;
                try
                {
                    deposit = await CurrentService.DepositAddAsync(userId,
                        depositAmount,
                        depositMethodId,
                        isCash);
                }
                catch (Exception ex)
                {
                    failed = ex;
                }
                await workingTask.CloseAsync();

                if (failed != null)
                {
                    throw failed;
                }

                // The configuration is read only after the deposit succeeded, to decide whether a
                // guest should be logged in automatically.
                var configuration = await CurrentService.ConfigurationGetAsync();
                // Auto-login happens only when every condition holds: the setting is on, the user
                // is a guest, the guest's group billing options lack the Deposit flag, and the
                // guest has a reserved host whose current user is absent or sits in another slot.
                if (configuration.Service.General.AutoLoginGuestsAfterDepositOrTimeSale)
                {
                    if (user is UserGuestViewModel guestUser)//not interested in VipMemebers
                    {
                        if (!guestUser.GroupBillingOptions.HasFlag(BillingOption.Deposit))
                        {
                            var host = guestUser.ReservedHost;
                            if (host != null && (host.CurrentUser == null || host.CurrentUser.Slot != guestUser.ReservedSlot))//only required if host other than the current host of the transaction
                            {
                                ServerService.UserBalance balance = null;
                                // The balance is read per host group when the host belongs to one,
                                // so the time check uses the time available on that group.
                                // Otherwise the general balance is used.
                                if (host.HostGroupId.HasValue)
                                    balance = await this.CurrentService.UserBalanceGetAsync(guestUser.UserId, host.HostGroupId.Value);
                                else
                                    balance = await this.CurrentService.UserBalanceGetAsync(guestUser.UserId);
                                // A missing AvailableTime counts as allowed. For example,
                                // AvailableTime 0 skips the login, while 120 or null logs the
                                // guest into the reserved slot without negative-balance prompts or
                                // enabling negative balance.
                                if (balance.AvailableTime.HasValue == false || balance.AvailableTime > 0)
                                {
                                    await this.UserLoginAsync(guestUser.UserId, host.Id, guestUser.ReservedSlot, ignoreNegative: true, enableNegativeBalanceIfRequired: false);
                                }
                            }
                        }
                    }
                }
                // A receipt is printed only when a printer configuration exists and
                // DepositReceiptEnabled is true. A null anywhere in the chain makes the comparison
                // false.
                if (this.DeviceManager.HasPrinterConfiguration && this.DeviceManager.Configuration?.Printer?.DepositReceiptEnabled == true)
                {
                    await this.PrintService.PrintDepositTransactionReceiptAsync(deposit.DepositTransactionId);
                }
                // The drawers open only if the dialog's selected method has the fixed Cash id. If
                // PaymentMethodsViewModel is null, comparing null with an int gives false and the
                // drawers stay shut.
                if (export.PaymentMethodsViewModel?.SelectedItem.Id == (int)FixedPaymentMethodType.Cash)
                {
                    await this.DeviceManager.OpenAllCashDrawersAsync();
                }
            }
        }

        /// <summary>
        /// Works like UserDepositAsync with these differences: there is no early exit for an
        /// unknown user, no guest auto-login, the receipt call gets an extra true argument, and the
        /// cash drawers open after every successful withdrawal.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task UserWithdrawAsync(int userId)
        {
            if (await ShiftManager.PreFinancalCheckAsync() == false)
                return;

            var export = this.GetExportedValue<DepositViewModel>();

            export.Title = this.Loc("WITHDRAW");
            export.PaymentUserViewModel.SelectedItem = UserLocator.TryGetViewModel(userId);
            export.PaymentUserViewModel.CurrentUserId = userId;
            var result = export.ShowDialog();

            if (result == true)
            {
                // As with deposits, the withdrawal goes to the user chosen in the dialog, not
                // necessarily to the userId argument.
                userId = export.ResultUserId;
                var withdrawAmount = export.ResultAmount;
                int depositMethodId = export.ResultPaymentMethod;
                bool isCash = this.PaymentMethodLocator.TryGetViewModel(depositMethodId).Options.HasFlag(PaymentMethodOptionType.Cash);
                DepositTransaction deposit = null;

                var workingTask = await MessageService.ShowWorkingAsync();
                workingTask.SetIndeterminate();

                // The error is held until the progress indicator is closed, then rethrown. Receipt
                // printing and drawer opening are skipped on failure.
                Exception failed = null;
                try
                {
                    deposit = await CurrentService.DepositWithdrawAsync(userId,
                        withdrawAmount,
                        depositMethodId,
                        isCash);
                }
                catch (Exception ex)
                {
                    failed = ex;
                }
                await workingTask.CloseAsync();

                if (failed != null)
                {
                    throw failed;
                }

                if (this.DeviceManager.HasPrinterConfiguration && this.DeviceManager.Configuration?.Printer?.DepositReceiptEnabled == true)
                {
                    // The receipt uses the transaction's Id and passes true as the second
                    // argument. The deposit path passes DepositTransactionId and no second
                    // argument.
                    await this.PrintService.PrintDepositTransactionReceiptAsync(deposit.Id, true);
                }
                // The drawers open unconditionally after a withdrawal, whatever payment method was
                // chosen.
                await this.DeviceManager.OpenAllCashDrawersAsync();
            }
        }

        /// <summary>
        /// Convenience overload that routes all prompts through this module's own MessageService.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public Task<bool> UserCloseBalanceAsync(int userId)
        {
            return this.UserCloseBalanceAsync(userId, this.MessageService);
        }

        /// <summary>
        /// Closes a user's balance in this order: shift check; a warning about checked-out assets
        /// or an active login; asset check-in and logout started in the background; the dialog
        /// opened busy; the active usage session invoiced; unpaid, non-voided invoices loaded; then
        /// payment on confirmation. It returns true only after the server close succeeds.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task<bool> UserCloseBalanceAsync(int userId, Services.IManagerMessageService messageService)
        {
            // A null service is rejected before the shift check, because every prompt in this
            // method goes through it.
            if(messageService == null)
            {
                throw new ArgumentNullException(nameof(messageService));
            }

            // The caller's message service is passed on, so the shift prompts appear where the
            // caller shows its dialogs.
            if (await ShiftManager.PreFinancalCheckAsync(messageService) == false)
                return false;

            var user = UserLocator.TryGetViewModel(userId);

            if (user == null)
                return false;

            try
            {
                List<Task> assetCheckInTasks = null;
                Task<IntegrationLib.LogoutResult> logoutTask = null;
                var messages = new List<string>();
                bool loggedInWarning = false;
                bool assetsWarning = false;

                // Each condition adds one localized line. For example, with three checked-out
                // assets, the user name and the count 3 are formatted into the asset warning.
                if (user.UserAssets != null && user.UserAssets.Count > 0)
                {
                    assetsWarning = true;
                    string warning = Loc("MESSAGE_USER_CHECKED_OUT_ASSETS_IN_WARNING");
                    messages.Add(string.Format(warning, user.UserName, user.UserAssets.Count));
                }

                if (user.IsUserLoggedIn)
                {
                    loggedInWarning = true;
                    string warning = Loc("MESSAGE_USER_LOGGED_IN_WARNING");
                    messages.Add(string.Format(warning, user.UserName));
                }

                // Both warnings go into one prompt joined by newlines. Any answer other than
                // Affirmative ends the method with false before any server change is made.
                if (loggedInWarning || assetsWarning)
                {
                    var assetsWarningResult = await messageService.ShowWarningMessageAsync(string.Join("\n", messages), ManagerMessageDialogStyle.AffirmativeAndNegative);
                    if (assetsWarningResult != ManagerMessageDialogResult.Affirmative)
                    {
                        return false;
                    }
                }

                if (assetsWarning)
                {
                    assetCheckInTasks = new List<Task>();

                    // The asset ids are copied into a list before the check-in calls start. Each
                    // call is started without awaiting, so all of them run alongside the dialog
                    // opening.
                    foreach (int assetId in user.UserAssets.Select(a => a.AssetId).ToList())
                    {
                        assetCheckInTasks.Add(CurrentService.AssetCheckInAsync(assetId));
                    }
                }

                if (loggedInWarning)
                {
                    // Suppress is called before the logout request is sent. The outer finally
                    // calls Unsuppress on every exit path, including when no suppression was made.
                    LogoutsModule.Supress(userId);
                    logoutTask = CurrentService.UserLogoutAsync(userId, false);
                }

                var export = CompositionService.GetExportedValue<CloseBalanceDialogViewModel>();

                export.Title = Loc("CLOSE_BALANCE");

                export.Model.UserViewModel.SelectedItem = user;
                export.Model.UserViewModel.CurrentUserId = userId;
                // IsActive is true while the check-ins, logout, invoicing and invoice query run.
                // It is reset to false only after Initialize has loaded the invoices.
                export.Model.IsActive = true;

                // The dialog task is started but not awaited, so the dialog is on screen while the
                // background work finishes. Its result is awaited only after the invoices are
                // loaded.
                var dialogTask = export.ShowDialogAsync();

                // The asset check-ins finish first, then the logout. Both complete before the
                // active usage session is invoiced.
                if (assetCheckInTasks != null)
                    await Task.WhenAll(assetCheckInTasks);
                if (logoutTask != null)
                    await logoutTask;

                try
                {
                    // If invoicing the active session fails, the already open dialog is closed
                    // before the exception is rethrown, so it is not left on screen.
                    await CurrentService.UsageSessionInvoiceActiveAsync(userId);
                }
                catch
                {
                    await export.CloseAsync();
                    throw;
                }

                // Selects this user's invoices whose status is not Active and that are not voided,
                // with their invoice lines included.
                var filter = new FilterSet();
                filter.Add(new Filter("UserId", userId, Op.Equal));
                filter.Add(new Filter("Status", InvoiceStatus.Active, Op.NotEquals));
                filter.Add(new Filter("IsVoided", false, Op.Equal));
                filter.Includes.Add("InvoiceLines");

                var invoices = await CurrentService.InvoiceGetAsync(filter, true);

                // The dialog is filled with the loaded invoices. PayOnInvoiceAsync passes
                // different flags for the same call.
                export.Initialize(invoices, false, true);
                export.Model.IsActive = false;
                var result = await dialogTask;

                if (result == true)
                {
                    var payments = new List<Payment>();

                    // Payments are built only when something is still owed. When TotalRequired is
                    // zero or less, an empty payment list is sent and the balance is closed
                    // without payment.
                    if(export.Model.PaymentsViewModel.TotalRequired > 0)
                    {
                        var p = export.Model.PaymentsFullMethodViewModel;
                        // If no payment method is selected, the method returns false after the
                        // dialog is already closed, and nothing is sent to the server.
                        if (p.SelectedItem == null)
                            return false;
                        var paymentMethodId = p.SelectedItem.Id;

                        // The combo method takes the split payments entered in the dialog. Any
                        // other method pays the whole outstanding amount in one payment; for
                        // example, an outstanding 12.50 gives Amount 12.50 and AmountReceived
                        // 12.50.
                        if (paymentMethodId == (int)FixedPaymentMethodType.PaymentMethodsCombo)
                        {
                            payments = export.Model.PaymentsViewModel.GetPayments();
                        }
                        else
                        {
                            payments.Add(new Payment
                            {
                                PaymentMethodId = paymentMethodId,
                                Amount = export.Model.InvoicesViewModel.Outstanding,
                                AmountReceived = export.Model.InvoicesViewModel.Outstanding
                            });
                        }
                    }

                    var invoiceIds = export.Model.GetInvoices();

                    await CurrentService.UserCloseBalanceAsync(userId, payments, invoiceIds);

                    // The drawers open only if at least one payment uses the fixed Cash id. A
                    // combo that includes a cash part counts.
                    if (payments.Any(x => x.PaymentMethodId == (int)FixedPaymentMethodType.Cash))
                    {
                        await this.DeviceManager.OpenAllCashDrawersAsync();
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after success, cancel, an early return or an exception, so logout handling
                // for this user is always turned back on.
                LogoutsModule.Unsupress(userId);
            }
        }

        /// <summary>
        /// Pays a single invoice through the same dialog used for closing a balance. The dialog
        /// opens busy, then the invoice is loaded by id. A missing invoice or owner closes the
        /// dialog and returns false. An optional preferred payment method is preselected.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task<bool> PayOnInvoiceAsync(int invoiceId, Services.IManagerMessageService messageService, int? preferedPaymentMethodId = null)
        {
            if (await ShiftManager.PreFinancalCheckAsync(messageService) == false)
                return false;

            var export = CompositionService.GetExportedValue<CloseBalanceDialogViewModel>();

            export.Title = Loc("PAY");
            export.Model.IsActive = true;
            var dialogTask = export.ShowDialogAsync();

            try
            {
                var filter = new FilterSet();
                filter.Add(new Filter("Id", invoiceId, Op.Equal));
                filter.Add(new Filter("Status", InvoiceStatus.Active, Op.NotEquals));
                filter.Add(new Filter("IsVoided", false, Op.Equal));
                filter.Includes.Add("InvoiceLines");

                var invoices = await CurrentService.InvoiceGetAsync(filter, true);
                // SingleOrDefault returns null when the filter matches nothing, and throws if it
                // matches more than one invoice.
                var invoice = invoices.SingleOrDefault();
                if (invoice == null)
                {
                    await export.CloseAsync();
                    return false;
                }

                var user = UserLocator.TryGetViewModel(invoice.UserId);

                if (user == null)
                {
                    await export.CloseAsync();
                    return false;
                }

                export.Model.UserViewModel.SelectedItem = user;
                export.Model.UserViewModel.CurrentUserId = user.UserId;

                if (preferedPaymentMethodId.HasValue)
                {
                    // The preferred method is set before Initialize. Initialize then gets false as
                    // its last flag whenever a preferred method was given.
                    export.Model.PaymentsFullMethodViewModel.SetCurrent(preferedPaymentMethodId.Value);
                }

                export.Initialize(invoices, true, !preferedPaymentMethodId.HasValue);
                export.Model.IsActive = false;
                var result = await dialogTask;

                if (result == true)
                {
                    // A confirmed dialog with nothing owed returns false, and no payment is sent.
                    if (export.Model.PaymentsViewModel.TotalRequired > 0)
                    {
                        var p = export.Model.PaymentsFullMethodViewModel;
                        if (p.SelectedItem == null)
                            return false;
                        var paymentMethodId = p.SelectedItem.Id;

                        var payments = new List<Payment>();

                        if (paymentMethodId == (int)FixedPaymentMethodType.PaymentMethodsCombo)
                        {
                            payments = export.Model.PaymentsViewModel.GetPayments();
                        }
                        else
                        {
                            payments.Add(new Payment
                            {
                                PaymentMethodId = paymentMethodId,
                                Amount = export.Model.InvoicesViewModel.Outstanding,
                                AmountReceived = export.Model.InvoicesViewModel.Outstanding
                            });
                        }

                        // An empty split list from the combo method returns false without calling
                        // the server.
                        if(payments.Count == 0)
                        {
                            return false;
                        }

                        await CurrentService.InvoicePaymentAsync(invoice.Id, payments);

                        try
                        {
                            // After any successful invoice payment the drawers open, whatever
                            // method was used.
                            await this.DeviceManager.OpenAllCashDrawersAsync();
                        }
                        catch
                        {
                            throw;
                        }
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null if a user detail view is already showing or the user id is unknown.
        /// Otherwise it shows the detail module and returns its HasSwitchedModule value once that
        /// module finishes.
        /// </summary>
        public async Task<bool?> UserEditAsync(int userId, bool skipSales = false)
        {
            // This guard stops a second detail view from opening while one is already on screen.
            if (UserDetailModule.IsShowingUserDetail)
            {
                return null;
            }

            var user = UserLocator.TryGetViewModel(userId);
            if (user == null)
                return null;

            var export = CompositionService.GetExport<UserDetailModule>();
            try
            {
                // The part is created on the UI dispatcher, because WPF objects belong to the
                // thread that creates them.
                var detailModule = await Application.Current.Dispatcher.InvokeAsync(() => export.Value);
                detailModule.SkipSales = skipSales;
                // InvokeAsync returns an operation wrapping the Task from StartAsync. The first
                // await gets that inner task and the second waits for the detail module to finish.
                await await Application.Current.Dispatcher.InvokeAsync(() => detailModule.StartAsync<UserDetailSectionModuleBase>(user));
                return detailModule.HasSwitchedModule;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The detail module is released only after StartAsync has completed, or after it
                // has thrown.
                CompositionService.ReleaseExport(export);
            }
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task UserSale(int userId)
        {
            var export = CompositionService.GetExport<UserSaleModule>();
            try
            {
                await export.Value.Start(userId);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        public async Task MultipleUserSale(int? hostGroup, UserGroupViewModel userGroup, IEnumerable<MultiUserSaleViewModel> users)
        {
            var export = CompositionService.GetExport<UserSaleModule>();
            try
            {
                await export.Value.Start(hostGroup, userGroup, users);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "*")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "Sale", Operation = "Deposit")]
        public async Task MultipleUserDeposit(string userGroup, IEnumerable<MultiUserSaleViewModel> users)
        {
            var export = this.GetExportedValue<DepositViewModel>();

            export.PaymentUserViewModel.MultipleUsers = true;
            // users is enumerated here for the count and again by the loop below. For example, 4
            // users gives a title made of the count 4 and the localized plural.
            export.PaymentUserViewModel.UsersTitle = $"{users.Count()} " + this.LocalizationService.Loc("USER_PLURAL");
            export.PaymentUserViewModel.GroupTitle = userGroup;

            export.Title = this.Loc("DEPOSIT");
            var result = export.ShowDialog();

            if (result == true)
            {
                var depositAmount = export.ResultAmount;
                int depositMethodId = export.ResultPaymentMethod;
                bool isDepositCash = this.PaymentMethodLocator.TryGetViewModel(depositMethodId).Options.HasFlag(PaymentMethodOptionType.Cash);
                var workingTask = await MessageService.ShowWorkingAsync();
                workingTask.SetIndeterminate();
                Exception failed = null;
                try
                {
                    // Each item must have a UserId. Value is read without a check, so a null id
                    // throws and ends the batch.
                    foreach (var user in users)
                    {
                        var deposit = await CurrentService.DepositAddAsync(user.UserId.Value, depositAmount, depositMethodId, isDepositCash);
                        // The configuration and the guest auto-login rules are checked per user,
                        // with the same conditions as the single deposit.
                        var configuration = await CurrentService.ConfigurationGetAsync();
                        if (configuration.Service.General.AutoLoginGuestsAfterDepositOrTimeSale)
                        {
                            if (user.User is UserGuestViewModel guestUser)//not interested in VipMemebers
                            {
                                if (!guestUser.GroupBillingOptions.HasFlag(BillingOption.Deposit))
                                {
                                    var host = guestUser.ReservedHost;
                                    if (host != null && (host.CurrentUser == null || host.CurrentUser.Slot != guestUser.ReservedSlot))//only required if host other than the current host of the transaction
                                    {
                                        ServerService.UserBalance balance = null;
                                        if (host.HostGroupId.HasValue)
                                            balance = await this.CurrentService.UserBalanceGetAsync(guestUser.UserId, host.HostGroupId.Value);
                                        else
                                            balance = await this.CurrentService.UserBalanceGetAsync(guestUser.UserId);
                                        if (balance.AvailableTime.HasValue == false || balance.AvailableTime > 0)
                                        {
                                            await this.UserLoginAsync(guestUser.UserId, host.Id, guestUser.ReservedSlot, ignoreNegative: true, enableNegativeBalanceIfRequired: false);
                                        }
                                    }
                                }
                            }
                        }
                        if (this.DeviceManager.HasPrinterConfiguration && this.DeviceManager.Configuration?.Printer?.DepositReceiptEnabled == true)
                        {
                            await this.PrintService.PrintDepositTransactionReceiptAsync(deposit.DepositTransactionId);
                        }
                        // The drawer check sits inside the loop, so with a cash method the drawers
                        // are opened once per user.
                        if (export.PaymentMethodsViewModel?.SelectedItem.Id == (int)FixedPaymentMethodType.Cash)
                        {
                            await this.DeviceManager.OpenAllCashDrawersAsync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    failed = ex;
                }

                await workingTask.CloseAsync();

                if(failed != null)
                {
                    throw failed;
                }
            }
        }

        /// <summary>
        /// Opens the advanced login module for a host and shows any error instead of throwing it.
        /// </summary>
        public async Task UserLoginAdvancedAsync(int hostId)
        {
            var export = CompositionService.GetExport<AdvancedLoginModule>();
            try
            {
                await export.Value.Start(hostId);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        /// <summary>
        /// Shows the combined "conditions not met" and insufficient-balance warning. It returns
        /// false only when the operator answers Negative; any other result counts as consent to
        /// going below zero.
        /// </summary>
        private async Task<bool> UserGroupNegativePrompt()
        {
            string warningMessage = LocalizationService.Loc("CONDITION_LOGIN_NOT_MET");
            warningMessage += Environment.NewLine;
            string subPending = LocalizationService.Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
            warningMessage = $"{warningMessage}{subPending} {Environment.NewLine}";
            var confirmation = LocalizationService.Loc("CONDTION_LOGIN_CLEAR_CONFIRM");
            warningMessage = $"{warningMessage}{confirmation}";

            if (await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                return false;

            return true;
        }

        /// <summary>
        /// Logs guests into several hosts in two phases. If any host has a reserved guest, a module
        /// first handles those reservations, and its Complete flag decides whether the second phase
        /// runs. If that module throws, the error is shown and showLogin stays true. The second
        /// phase logs in existing users and creates new guests according to negative-balance rules.
        /// </summary>
        public async Task UserLoginMultipleGuestsAsync(IEnumerable<IManagerHostViewModel> hosts)
        {
            bool showLogin = true;

            if (hosts.Where(a => a.HasReservedGuest).Count() > 0)
            {
                var reservedGuestsModule = CompositionService.GetExport<MultiLoginReservedGuestsModule>();
                try
                {
                    var module = reservedGuestsModule.Value;

                    await module.Start(hosts);
                    showLogin = module.Complete;

                }
                catch (Exception ex)
                {
                    await this.ShowErrorMessageAsync(ex);
                }
                finally
                {
                    CompositionService.ReleaseExport(reservedGuestsModule);
                }
            }

            if (showLogin)
            {
                var multipleLoginModule = CompositionService.GetExport<MultiLoginModule>();
                try
                {
                    var module = multipleLoginModule.Value;

                    await module.Start(hosts);

                    // Nothing is logged in unless a guest group was chosen and the module has at
                    // least one slot.
                    if (module.SelectedGuestGroup != null && module.HostSlots.Count() > 0)
                    {
                        var slotsWithUser = module.HostSlots.Where(a => a.SelectedUserId != null).ToList();
                        // Slots with a user but no negative balance enabled and AvailableTime at
                        // or below zero need a decision. Their group's credit options sort them
                        // into blocked slots and slots that need confirmation.
                        var slotsWithNegativeBalance = slotsWithUser.Where(a => a.User.NegativeBalanceEnabled == false && a.User.AvailableTime <= 0).ToList();

                        //1)Determine whether if the user selected group is allowed to go to negative prior to launching any messages
                        var slotsNotAllowedToGoBelowZero = new List<ReservedGuestViewModel>();
                        var slotsToConfirmToGoBelowZero = new List<ReservedGuestViewModel>();

                        foreach (var slot in slotsWithNegativeBalance)
                        {
                            var group = UserGroupLocator.TryGetViewModel(slot.SelectedUserGroupId.Value);

                            // A group with the Unlimited or Limited credit option may go below
                            // zero after confirmation. A group with neither is blocked, and its
                            // users are not logged in.
                            if (group.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) || group.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited))
                            {
                                slotsToConfirmToGoBelowZero.Add(slot);
                            }
                            else
                            {
                                slotsNotAllowedToGoBelowZero.Add(slot);
                            }
                        }

                        var newGuests = module.HostSlots.Where(a => a.SelectedUserId == null).ToList();

                        // True when the chosen guest group does not allow negative balance but has
                        // a credit-limit option. Only in that case do new guests also require the
                        // prompt.
                        bool multiAllowedNegative = module.SelectedGuestGroup.IsNegativeBalanceAllowed == false && (module.SelectedGuestGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) || module.SelectedGuestGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited));

                        // Users with a positive balance, or with negative balance already enabled,
                        // are logged in whatever the operator answers.
                        var slotsAllowedToContinueAnyway = slotsWithUser.Where(a => slotsToConfirmToGoBelowZero.Contains(a) == false && slotsNotAllowedToGoBelowZero.Contains(a) == false).ToList();

                        bool continueWithNegative = true;
                        // One prompt covers all slots that need confirmation and all new guests.
                        // Without such slots no prompt is shown and continueWithNegative stays
                        // true.
                        if (slotsToConfirmToGoBelowZero.Count > 0 || (multiAllowedNegative && newGuests.Count > 0))
                        {
                            continueWithNegative = await UserGroupNegativePrompt();
                        }

                        var slotsAllowedToGo = new List<ReservedGuestViewModel>();
                        slotsAllowedToGo.AddRange(slotsAllowedToContinueAnyway);
                        if (continueWithNegative)
                        {
                            slotsAllowedToGo.AddRange(slotsToConfirmToGoBelowZero);
                        }

                        foreach (var item in slotsAllowedToGo)
                        {
                            // Users who are already logged in are skipped. The others log in with
                            // negative prompts bypassed, and negative balance is enabled on the
                            // server where needed.
                            if (!item.User.IsUserLoggedIn)
                            {
                                await UserLoginAsync(item.SelectedUserId.Value, item.HostId, item.SlotNumber, ignoreNegative: true, enableNegativeBalanceIfRequired: true);
                            }
                        }

                        // Blocked users get one shared warning and are not logged in.
                        if (slotsNotAllowedToGoBelowZero.Count > 0)
                        {
                            var message = Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");

                            await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.Affirmative);
                        }

                        // A guest group with no negative allowance and no credit option never lets
                        // new guests go negative, whatever was answered above.
                        if (!module.SelectedGuestGroup.IsNegativeBalanceAllowed && !module.SelectedGuestGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) && !module.SelectedGuestGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited))
                        {
                            continueWithNegative = false;
                        }

                        foreach (var item in newGuests)
                        {
                            // New guests are created with all checks and prompts skipped.
                            // GuestLoginAsync then allows negative balance if the group allows it
                            // or if continueWithNegative is still true; for example, a Limited
                            // group whose operator declined gets false.
                            await GuestLoginAsync(item.HostId, module.SelectedGuestGroup.Id, item.SlotNumber, noChecks: true, confirm: false, hidePrompt: true, multiAllowedNegative: continueWithNegative);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await this.ShowErrorMessageAsync(ex);
                }
                finally
                {
                    CompositionService.ReleaseExport(multipleLoginModule);
                }
            }
        }

        /// <summary>
        /// Looks up both view models by id. An unknown id becomes null, which the overload below
        /// rejects with ArgumentNullException.
        /// </summary>
        public Task<IntegrationLib.LoginResult> UserLoginAsync(int userId, int hostId, int? slot = null, bool waitForClient = false, bool ignoreNegative = false, bool enableNegativeBalanceIfRequired = true)
        {
            var user = UserLocator.TryGetViewModel(userId);
            var host = HostLocator.TryGetViewModel(hostId);

            return UserLoginAsync(user, host, slot, waitForClient, ignoreNegative, enableNegativeBalanceIfRequired);
        }

        /// <summary>
        /// Refuses login, returning HostInactiveOutOfOrder for every refusal, in this order: the
        /// host is out of order; the user is disabled and the operator lacks the disable claim; the
        /// balance is negative and not allowed. It then asks for confirmation where needed, updates
        /// the user on the server, logs in and shows the result.
        /// </summary>
        public async Task<IntegrationLib.LoginResult> UserLoginAsync(UserMemberViewModel user, IHostViewModel host, int? slot = null, bool waitForClient = false, bool ignoreNegative = false, bool enableNegativeBalanceIfRequired = true)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            if (host.IsOutOfOrder)
            {
                var warningMessage = LocalizationService.Loc("CONDITION_LOGIN_HOST_OUT_OF_ORDER");

                await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.Affirmative);

                return IntegrationLib.LoginResult.HostInactiveOutOfOrder;
            }

            bool userDisabled = user.IsDisabled;

            if (userDisabled && !HasClaim(ServerService.WelvinexClaimTypes.UsersDisable))
            {
                var warningMessage = LocalizationService.Loc("CONDITION_LOGIN_USER_DISABLED");

                await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.Affirmative);

                return IntegrationLib.LoginResult.HostInactiveOutOfOrder;
            }

            // A balance of exactly zero already counts as negative; for example, AvailableTime 0
            // makes this true.
            bool isNegativeTimeBalance = user.AvailableTime <= 0;
            // Negative balance is acceptable only if the user is not over the credit limit and
            // either the group enables negative balance or the user has the Unlimited or Limited
            // credit option.
            bool isAllowedNegativeBalance = user.IsOverCreditLimit == false && (user.IsUserGroupNegativeBalanceEnabled || user.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) || user.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited));
            // ignoreNegative skips this refusal and, further down, the negative part of the
            // confirmation prompt.
            if (isNegativeTimeBalance && !isAllowedNegativeBalance && !ignoreNegative)
            {
                var warningMessage = Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
                await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.Affirmative);
                return IntegrationLib.LoginResult.HostInactiveOutOfOrder;
            }

            // Reaching here with a disabled user means the operator holds the disable claim. The
            // prompt lists each failing condition; for example, a disabled user with AvailableTime
            // 0 gets both lines before the clear confirmation.
            if (userDisabled || (isNegativeTimeBalance && !user.NegativeBalanceEnabled && !ignoreNegative))
            {
                string warningMessage = LocalizationService.Loc("CONDITION_LOGIN_NOT_MET");
                warningMessage += Environment.NewLine;

                if (userDisabled)
                {
                    var subPending = LocalizationService.Loc("CONDITION_LOGIN_USER_DISABLED");
                    warningMessage = $"{warningMessage}{subPending} {Environment.NewLine}";
                }

                if (isNegativeTimeBalance && !user.NegativeBalanceEnabled)
                {
                    var subPending = LocalizationService.Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
                    warningMessage = $"{warningMessage}{subPending} {Environment.NewLine}";
                }

                var confirmation = LocalizationService.Loc("CONDTION_LOGIN_CLEAR_CONFIRM");
                warningMessage = $"{warningMessage}{confirmation}";

                if (await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                    return IntegrationLib.LoginResult.HostInactiveOutOfOrder;
            }

            // Negative balance is switched on for the user on the server only when it is needed
            // and the caller allows it. This also applies when ignoreNegative suppressed the
            // prompt.
            if (isNegativeTimeBalance && !user.NegativeBalanceEnabled && enableNegativeBalanceIfRequired)
            {
                await CurrentService.UserNegativeBalanceEnableAsync(user.Id, true);
            }

            // A disabled user is re-enabled on the server before the login, because the operator
            // confirmed clearing that condition.
            if (userDisabled)
            {
                await CurrentService.UserDisableAsync(user.Id, false);
            }

            // The login result is always shown to the operator, and is also returned to the
            // caller.
            var result = await CurrentService.UserLoginAsync(user.UserId, host.Id, slot, waitForClient);
            await MessageService.ShowLoginResultAsync(result);
            return result;
        }

        /// <summary>
        /// Opens the add-user dialog with an empty member. Groups with the Admin option cannot be
        /// chosen. The default group is preselected, or the first group if none is marked default,
        /// or 0 if there are no groups. Returns the new local view model, or null on cancel or
        /// error.
        /// </summary>
        public async Task<UserMemberViewModel> UserCreateAsync()
        {
            try
            {
                var groups = this.UserGroupLocator.EnumerableSource;
                var viewmodel = CompositionService.GetExportedValue<UserEditViewModel>();
                viewmodel.FromSource(new UserMember());
                viewmodel.Groups = groups.Where(ug => !ug.Options.HasFlag(UserGroupOptionType.Admin)).ToDictionary(x => x.Id, x => x.Name);
                var group = groups.Where(x => x.IsDefault).FirstOrDefault();
                if (group == null)
                    group = groups.FirstOrDefault();
                viewmodel.GroupId = group?.Id ?? 0;
                viewmodel.Title = Loc("ADD");

                // If no configuration is returned, the dialog keeps its own default for requesting
                // personal info.
                var config = this.ConfigurationService.GetConfiguration();
                if (config != null)
                {
                    viewmodel.IsUserInfoRequested = config.IsUserInfoRequestedByDefault;
                }

                viewmodel.HasEditUserGroupClaim = HasClaim(ServerService.WelvinexClaimTypes.UsersGroupEdit);
                // Validate runs before the dialog is shown, so validation state is already set
                // when it opens.
                viewmodel.Validate();
                if (await viewmodel.ShowDialogAsync() == true)
                {
                    var entity = viewmodel.ToSource();

                    await CurrentService.UserCreateAsync(entity);

                    // When personal info is requested, a reset is sent for the created entity
                    // right after creation.
                    if (viewmodel.IsUserInfoRequested)
                    {
                        await CurrentService.UserPersonalInfoResetAsync(entity.Id);
                    }

                    // The new entity is added to the local users module, and the view model
                    // created there is returned.
                    return UserModule.Add(entity);
                }
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }

            return null;
        }

        /// <summary>
        /// Id overload: unknown ids become null and are rejected by the overload below.
        /// </summary>
        public Task UserMoveAsync(int userId, int hostId)
        {
            var user = UserLocator.TryGetViewModel(userId);
            var host = HostLocator.TryGetViewModel(hostId);

            return UserMoveAsync(user, host);
        }

        /// <summary>
        /// Moves a logged-in user to another host after checking the host is in order and asking
        /// for confirmation. The null checks sit outside the try and throw; every later error is
        /// shown instead.
        /// </summary>
        public async Task UserMoveAsync(UserMemberViewModel user, IHostViewModel host)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (host == null)
            {
                throw new ArgumentNullException(nameof(host));
            }

            try
            {
                int userId = user.Id;
                int hostId = host.Id;

                if (host.IsOutOfOrder)
                {
                    var errorMessage = LocalizationService.Loc("CONDITION_LOGIN_HOST_OUT_OF_ORDER");

                    await MessageService.ShowWarningMessageAsync(errorMessage, ManagerMessageDialogStyle.Affirmative);

                    return;
                }

                var warning = LocalizationService.Loc("WARNING_MOVE_USER");

                // The localized warning is formatted with the user name, then the host name.
                warning = string.Format(warning, user.UserName, host.Name);

                if (await MessageService.ShowWarningMessageAsync(warning, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Affirmative)
                {
                    IntegrationLib.LoginResult result = await CurrentService.UserMoveAsync(userId, hostId);

                    // A HostInUse result on a host that has a current user gets a specific error.
                    // Every other result is shown the generic way.
                    if (result == IntegrationLib.LoginResult.HostInUse && host.CurrentUser != null)
                    {
                        var message = LocalizationService.Loc("LOGIN_RESULT_HOST_IN_USE");

                        await MessageService.ShowErrorMessageAsync(message);
                    }
                    else
                    {
                        await MessageService.ShowLoginResultAsync(result);
                    }
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Logs a new guest into a host. The group is resolved in this order: the explicit group
        /// id, then the host group's default guest group, then the lowest-id group with the Guest
        /// option. Unless noChecks is set, earlier guests still reserved on the host are handled
        /// first. Errors are shown, not thrown.
        /// </summary>
        public async Task GuestLoginAsync(int hostId, int? userGroupId = null, int? slot = null, bool waitForClient = false, bool noChecks = false, bool confirm = true, bool hidePrompt = false, bool multiAllowedNegative = false)
        {
            try
            {
                var host = HostLocator.TryGetViewModel(hostId);

                if (host == null)
                {
                    return;
                }

                if (host.IsOutOfOrder)
                {
                    var errorMessage = LocalizationService.Loc("CONDITION_LOGIN_HOST_OUT_OF_ORDER");

                    await MessageService.ShowWarningMessageAsync(errorMessage, ManagerMessageDialogStyle.Affirmative);

                    return;
                }

                UserGroupViewModel userGroup = null;
                if (userGroupId != null)
                {
                    userGroup = UserGroupLocator.TryGetViewModel(userGroupId.Value);

                    // An explicit group id that cannot be resolved shows an error. A missing host
                    // group or default guest group, below, returns with no message.
                    if (userGroup == null)
                    {
                        var message = Loc("ERROR_INVALID_USER_GROUP");

                        await MessageService.ShowErrorMessageAsync(message);

                        return;
                    }
                }
                else if (host.HostGroupId.HasValue)
                {
                    var hostGroup = await this.HostGroupLocator.GetAsync(host.HostGroupId.Value);

                    if (hostGroup == null)
                    {
                        return;
                    }

                    if (hostGroup.DefaultGuestGroupId.HasValue)
                    {
                        userGroup = UserGroupLocator.TryGetViewModel(hostGroup.DefaultGuestGroupId.Value);
                        if (userGroup == null)
                        {
                            return;
                        }
                    }
                }

                if (userGroup == null)
                {
                    // Sorting by Id before filtering makes the fallback the guest group with the
                    // smallest id.
                    userGroup = UserGroupLocator.Get().OrderBy(x => x.Id).Where(x => x.Options.HasFlag(UserGroupOptionType.Guest)).FirstOrDefault();
                }

                if (userGroup == null)
                {
                    var error = Loc("ERROR_GUEST_GROUP_NOT_CONFIGURED");
                    await MessageService.ShowErrorMessageAsync(error);
                    return;
                }

                // A resolved group without the Guest option is refused, including one passed in
                // explicitly.
                if (!userGroup.Options.HasFlag(UserGroupOptionType.Guest))
                {
                    var message = Loc("ERROR_USER_GROUP_GUEST_NOT_ALLOWED");

                    await MessageService.ShowErrorMessageAsync(message);

                    return;
                }

                if (!noChecks)
                {
                    // Pending guests are guest users with no active session whose reserved host is
                    // this host.
                    var pendingGuests = UserLocator
                        .EnumerableSource
                        .Where(user => user.IsGuest)
                        .Where(user => !user.IsSessionActive)
                        .OfType<UserGuestViewModel>()
                        .Where(userGuest => userGuest.ReservedHostId == hostId)
                        .ToList();

                    if (pendingGuests.Count > 0)
                    {
                        // On a single-user host the operator chooses between closing the earlier
                        // guest and logging in anew, continuing the earlier guest, or cancelling.
                        // On a host with more users the advanced login module is opened instead.
                        if (host.MaximumUsers <= 1)
                        {
                            var message = Loc("WARNING_OPEN_GUEST_ACCOUNT_EXIST");

                            var title = Loc("WARNING");

                            var metroDialogSettings = new MahApps.Metro.Controls.Dialogs.MetroDialogSettings
                            {
                                AffirmativeButtonText = this.Loc("GUEST_CLOSE_AND_LOGIN"),
                                FirstAuxiliaryButtonText = this.Loc("CANCEL"),
                                NegativeButtonText = this.Loc("GUEST_CONTINUE_PREVIOUS"),
                                AnimateHide = false,
                                AnimateShow = false,
                                ColorScheme = MahApps.Metro.Controls.Dialogs.MetroDialogColorScheme.Inverted,
                                DefaultButtonFocus = MahApps.Metro.Controls.Dialogs.MessageDialogResult.Affirmative
                            };

                            ManagerMessageDialogResult result = await MessageService.ShowMessageAsync(title, message, ManagerMessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, metroDialogSettings);

                            // The list has at least one entry here, so this is never null. Only
                            // the first pending guest is handled.
                            var pendingGuest = pendingGuests.FirstOrDefault();

                            switch (result)
                            {
                                case ManagerMessageDialogResult.Affirmative:
                                    // Closing the earlier guest's balance must succeed before the
                                    // new login goes ahead. A cancelled or failed close stops
                                    // here.
                                    if (await this.UserCloseBalanceAsync(pendingGuest.Id) == false)
                                        return;
                                    break;
                                case ManagerMessageDialogResult.Negative:
                                    // Continuing the earlier guest logs them back into their own
                                    // slot and ends the method without creating a new guest.
                                    await this.UserLoginAsync(pendingGuest.Id, hostId, pendingGuest.Slot);
                                    return;
                                default:
                                    return;
                            }

                            // After the operator has just chosen to close and log in, the separate
                            // login confirmation is skipped.
                            confirm = false;
                        }
                        else
                        {
                            await this.UserLoginAdvancedAsync(host.Id);
                            return;
                        }
                    }
                }

                if (confirm)
                {
                    var conditionMessage = Loc("GUEST_CONFIRM_LOGIN");
                    conditionMessage = string.Format(conditionMessage, host.Name);

                    if (await MessageService.ShowWarningMessageAsync(conditionMessage, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        return;
                }

                // By default negative balance is allowed if the group allows it or has either
                // credit-limit option. isEditable marks a group that only reaches that through its
                // credit options, which is the case the operator is asked about.
                bool allowNegative = userGroup.IsNegativeBalanceAllowed || userGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) || userGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited);

                bool isEditable = !userGroup.IsNegativeBalanceAllowed && (userGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Unlimited) || userGroup.CreditLimitOptions.HasFlag(CreditLimitOptionType.Limited));

                // With hidePrompt the decision comes only from the group flag and the caller's
                // multiAllowedNegative. For example, a Limited group without the flag gets
                // whatever the multi-guest prompt decided.
                if (hidePrompt)
                {
                    allowNegative = userGroup.IsNegativeBalanceAllowed || multiAllowedNegative;
                }
                else
                if (isEditable)
                {
                    string warningMessage = LocalizationService.Loc("CONDITION_LOGIN_NOT_MET");
                    warningMessage += Environment.NewLine;
                    string subPending = LocalizationService.Loc("CONDITION_LOGIN_USER_INSUFFICIENT_BALANCE");
                    warningMessage = $"{warningMessage}{subPending} {Environment.NewLine}";
                    var confirmation = LocalizationService.Loc("CONDTION_LOGIN_CLEAR_CONFIRM");
                    warningMessage = $"{warningMessage}{confirmation}";

                    // Declining the prompt still logs the guest in, but with negative balance not
                    // allowed.
                    if (await MessageService.ShowWarningMessageAsync(warningMessage, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        allowNegative = false;
                }

                // The server receives userGroupId as the caller passed it. The group resolved
                // above is used only for the checks on the client.
                var loginResult = await CurrentService.UserGuestLoginAsync(hostId, userGroupId, slot, allowNegative, waitForClient);

                await MessageService.ShowLoginResultAsync(loginResult);
            }
            catch (Welvinex.Server.Exceptions.DepositException ex)
            {
                // Deposit-related server errors go to a dedicated helper. All other exceptions are
                // shown generically, so nothing reaches the caller.
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Passes the reservation to the server. Only a successful result that created a new guest
        /// whose entity is a UserGuest is added to the local users list. The server result is
        /// returned unchanged in every case.
        /// </summary>
        public async Task<ServerService.GuestReserveResult> UserGuestReserveAsync(int? hostId, int? slot, int? userGroup)
        {
            var result = await CurrentService.UserGuestReserveAsync(hostId, slot, userGroup);
            if (result.Result == SharedLib.UserReserveResult.Success && result.IsNewGuest == true)
            {
                var entity = result.Entity as Welvinex.DAL.Entities.UserGuest;
                if (entity != null)
                {
                    this.UserModule.Add(entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Shows the asset check-out dialog for a user, built from all asset info with type names
        /// resolved locally; an unknown type gives a null name. Each selected asset is checked out
        /// once, even if it was added twice. Errors are shown and the progress indicator is always
        /// closed.
        /// </summary>
        public async Task AssetCheckOutDialogAsync(int userId, Services.ManagerMetroMessageServiceBase messageService)
        {
            var dialogVm = CompositionService.GetExportedValue<AssetCheckOutDialogViewModel>();
            dialogVm.Title = Loc("ASSET_CHECK_OUT");

            dialogVm.Model.User = UserLocator.TryGetViewModel(userId);

            // Select is lazy, so the asset view models are created when InitFrom enumerates the
            // sequence.
            var assets = (await CurrentService.AssetInfoGetAsync()).Select(info => new AssetInfoViewModel
            {
                AssetId = info.AssetId,
                AssetTypeName = dialogVm.Model.AssetTypeLocator.TryGetViewModel(info.AssetTypeId)?.Name,
                Number = info.Number,
                UsedById = info.UsedById,
                Tag = info.Tag,
                IsEnabled = info.IsEnabled,
                AssetTypeId = info.AssetTypeId
            });

            dialogVm.Model.InitFrom(assets);

            if (await dialogVm.ShowDialogAsync() == true)
            {
                var workingTask = await messageService.ShowWorkingAsync();
                try
                {
                    // Distinct removes assets selected more than once. The server check-out calls
                    // are created by the Select as ForEachAsync pulls them, and each one is
                    // awaited in the callback.
                    await CoreLib.ParallelEx.ForEachAsync(dialogVm.Model.AddedAssets.Distinct().Select(assetId => CurrentService.AssetCheckOutAsync(assetId, userId)), 1, async t =>
                    {
                        await t;
                    });
                }
                catch (Exception ex)
                {
                    await MessageService.ShowExceptionMessageAsync(ex);
                }
                finally
                {
                    await workingTask.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Opens the assets module for a known user and shows any error. An unknown user id returns
        /// quietly.
        /// </summary>
        public async Task AssetCheckOut(int userId)
        {
            var user = UserLocator.TryGetViewModel(userId);
            if (user == null)
                return;

            var export = CompositionService.GetExport<AssetsModule>();
            try
            {
                await export.Value.Start(user, MessageService);
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        /// <summary>
        /// Opens the user detail view on its assets section, unless a detail view is already
        /// showing or the user is unknown. UserAssetCheckOut below does the same.
        /// </summary>
        public async Task AssetCheckIn(int userId)
        {
            if (UserDetailModule.IsShowingUserDetail)
            {
                return;
            }

            var user = UserLocator.TryGetViewModel(userId);
            if (user == null)
                return;

            var export = CompositionService.GetExport<UserDetailModule>();
            try
            {
                await export.Value.StartAsync<UserAssetsSectionModule>(user);
            }
            catch
            {
                throw;
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        public async Task UserAssetCheckOut(int userId)
        {
            if (UserDetailModule.IsShowingUserDetail)
            {
                return;
            }

            var user = UserLocator.TryGetViewModel(userId);
            if (user == null)
                return;

            var export = CompositionService.GetExport<UserDetailModule>();
            try
            {
                await export.Value.StartAsync<UserAssetsSectionModule>(user);
            }
            catch
            {
                throw;
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        /// <summary>
        /// Voids an invoice after the shift check and a void dialog. Close sets the result to false
        /// and accept sets it to true; TrySetResult means only the first click counts. The dialog
        /// is hidden even if waiting fails. A second warning must be confirmed before the server
        /// void runs, and only then is the local model marked voided.
        /// </summary>
        public async Task<bool> InvoiceVoidAsync(InvoiceViewModel model, Services.ManagerMetroMessageServiceBase messageService = null)
        {
            if (messageService == null)
                messageService = this.MessageService;
            if (await ShiftManager.PreFinancalCheckAsync(messageService as Services.IManagerMessageService) == false)
            {
                return false;
            }

            var dialogModel = this.GetExportedValue<VoidDialogViewModel>();
            try
            {
                // The commands complete this source, and WaitForCloseAsync waits on it. That turns
                // the non-modal dialog into an awaitable result.
                var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();

                var closeCommand = new SimpleCommand<object, object>(o => true, o => { tcs.TrySetResult(false); });
                var acceptCommand = new SimpleCommand<object, object>(o => true, o => { tcs.TrySetResult(true); });
                dialogModel.Order = model;
                dialogModel.AcceptCommand = acceptCommand;
                dialogModel.Dialog.Title = Loc("VOID");
                dialogModel.Dialog.CloseCommand = closeCommand;
                bool accepted = false;
                try
                {
                    await messageService.ShowMetroDialogAsync(dialogModel.Dialog);

                    accepted = await dialogModel.Dialog.WaitForCloseAsync(tcs);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // The dialog is hidden after acceptance, cancellation or an exception, before
                    // the confirmation warning appears.
                    await messageService.HideMetroDialogAsync(dialogModel.Dialog);
                }

                if (accepted)
                {
                    var message = Loc("WARNING_PROCEED_VOID");
                    if (await messageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        return false;

                    int? paymentMethodId = null;
                    // A RefundType of 0 means no refund method, so the server gets a null method
                    // id and isCash stays false.
                    if (dialogModel.RefundType != 0)
                        paymentMethodId = dialogModel.RefundType;
                    var refundPoints = dialogModel.RefundPoints;

                    bool isCash = false;

                    if (paymentMethodId.HasValue)
                    {
                        isCash = this.PaymentMethodLocator.TryGetViewModel(paymentMethodId.Value).Options.HasFlag(PaymentMethodOptionType.Cash);
                    }

                    // The local model is changed only after the server void has succeeded.
                    await CurrentService.InvoiceVoidAsync(model.InvoiceId, paymentMethodId, refundPoints, isCash);

                    model.IsVoided = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Voids a deposit payment. Deposits without a DepositPaymentId return false at once. The
        /// refund is capped by the user's deposit balance and cannot be accepted when it is zero or
        /// less. The flow is otherwise the same as the invoice void.
        /// </summary>
        public async Task<bool> DepositVoidAsync(DepositTransactionViewModel model, Services.ManagerMetroMessageServiceBase messageService = null)
        {
            if (!model.DepositPaymentId.HasValue)
            {
                return false;
            }

            if (messageService == null)
                messageService = this.MessageService;
            if (await ShiftManager.PreFinancalCheckAsync(messageService as Services.IManagerMessageService) == false)
            {
                return false;
            }

            var dialogModel = this.GetExportedValue<DepositVoidDialogViewModel>();
            try
            {
                var grossDeposit = await CurrentService.DepositBalanceGetAsync(model.UserId, true);

                // The refund is the smaller of the balance and the deposit amount, rounded to two
                // decimals. For example, balance 30.456 with amount 50 gives 30.46, and balance 80
                // with amount 50 gives 50.
                if (grossDeposit < model.Amount)
                {
                    dialogModel.RefundTotal = Math.Round(grossDeposit, 2);
                }
                else
                {
                    dialogModel.RefundTotal = Math.Round(model.Amount, 2);
                }

                var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();

                var closeCommand = new SimpleCommand<object, object>(o => true, o => { tcs.TrySetResult(false); });
                // The accept command can run only when the refund total is positive. For example,
                // with a balance of 0 the refund is 0 and the dialog can only be closed.
                var acceptCommand = new SimpleCommand<object, object>(o => dialogModel.RefundTotal > 0, o => { tcs.TrySetResult(true); });
                dialogModel.DepositTransaction = model;
                dialogModel.AcceptCommand = acceptCommand;
                dialogModel.Dialog.Title = Loc("VOID");
                dialogModel.Dialog.CloseCommand = closeCommand;
                bool accepted = false;
                try
                {
                    await messageService.ShowMetroDialogAsync(dialogModel.Dialog);

                    accepted = await dialogModel.Dialog.WaitForCloseAsync(tcs);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    await messageService.HideMetroDialogAsync(dialogModel.Dialog);
                }

                if (accepted)
                {
                    var message = Loc("WARNING_PROCEED_VOID");
                    if (await messageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        return false;

                    // Unlike the invoice void, RefundType is used as the method id without a zero
                    // check. A null value leaves isCash false.
                    int? paymentMethodId = dialogModel.RefundType;
                    bool isCash = false;

                    if (paymentMethodId.HasValue)
                    {
                        isCash = this.PaymentMethodLocator.TryGetViewModel(paymentMethodId.Value).Options.HasFlag(PaymentMethodOptionType.Cash);
                    }

                    await CurrentService.DepositVoidAsync(model.DepositPaymentId.Value, dialogModel.RefundTotal, paymentMethodId, isCash);

                    model.IsVoided = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Loads one invoice by id with its lines, payments, voids and product order, builds an
        /// InvoiceViewModel from it and passes it to the view-model overload. That overload runs
        /// the shift check again. A missing invoice returns false.
        /// </summary>
        public async Task<bool> InvoiceVoidAsync(int invoiceId, Services.ManagerMessageService messageService = null)
        {
            if (messageService == null)
                messageService = this.MessageService;
            if (await ShiftManager.PreFinancalCheckAsync(messageService) == false)
            {
                return false;
            }

            try
            {
                var filter = new FilterSet();
                filter.Add(new Filter("Id", invoiceId, Op.Equal));
                filter.Includes.Add("InvoiceLines");
                filter.Includes.Add("InvoicePayments");
                filter.Includes.Add("Voids");
                filter.Includes.Add("ProductOrder");

                var invoice = (await CurrentService.InvoiceGetAsync(filter, true)).FirstOrDefault();

                if (invoice == null)
                {
                    return false;
                }

                var model = this.GetExportedValue<InvoiceViewModel>();
                model.FromSource(invoice);

                return await InvoiceVoidAsync(model, messageService);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Edits one user's billing options. The dialog's Allow switches are the inverse of the
        /// option flags. They start from the user's own options, or from the group's when the user
        /// has none. A missing group returns without a dialog; errors are shown, not thrown.
        /// </summary>
        public async Task UserBillingOptionsSet(UserMemberViewModel user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            try
            {
                var group = UserGroupLocator.TryGetViewModel(user.GroupId);
                if (group == null)
                    return;

                var dialog = this.GetExportedValue<UserBillingOptionsViewModel>();
                dialog.Title = Loc("BILLING_OPTIONS");

                dialog.UserViewModel.SelectedItem = user;
                dialog.UserViewModel.CurrentUserId = user.Id;
                var enabledOptions = user.BillingOptions ?? group.BillingOptions;
                // A set flag means the billing type is blocked. For example, effective options
                // containing Deposit show deposits as not allowed.
                dialog.AllowDeposits = !enabledOptions.HasFlag(BillingOption.Deposit);
                dialog.AllowFixedTime = !enabledOptions.HasFlag(BillingOption.Fixed);
                dialog.AllowTimeOffers = !enabledOptions.HasFlag(BillingOption.Time);

                if (await dialog.ShowDialogAsync() == true)
                {
                    // The value is rebuilt from zero. Each flag is toggled at most once, so XOR
                    // acts like OR; for example, disallowing deposits and time offers gives
                    // Deposit and Time.
                    var option = (BillingOption)0;
                    option ^= (!dialog.AllowDeposits ? BillingOption.Deposit : 0);
                    option ^= (!dialog.AllowFixedTime ? BillingOption.Fixed : 0);
                    option ^= (!dialog.AllowTimeOffers ? BillingOption.Time : 0);

                    await CurrentService.UserBillingOptionsSetAync(user.Id, option);
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Applies one billing-options choice to several users. The dialog starts from the primary
        /// user's options and group. The same value is then sent for each id in turn, and the first
        /// failure stops the loop before the error is shown.
        /// </summary>
        public async Task UsersBillingOptionsSet(UserMemberViewModel primaryUser, IEnumerable<int> userIds)
        {
            if (primaryUser == null)
            {
                throw new ArgumentNullException(nameof(primaryUser));
            }
            try
            {
                var group = UserGroupLocator.TryGetViewModel(primaryUser.GroupId);
                if (group == null)
                    return;

                var dialog = this.GetExportedValue<UserBillingOptionsViewModel>();
                dialog.Title = Loc("BILLING_OPTIONS");

                // userIds is enumerated here and again in the loop. The plural title appears only
                // when there is more than one id.
                if (userIds.Count() > 1)
                {
                    dialog.UserViewModel.MultipleUsers = true;
                    dialog.UserViewModel.UsersTitle = $"{userIds.Count()} " + LocalizationService.Loc("USER_PLURAL");
                }

                dialog.UserViewModel.SelectedItem = primaryUser;
                dialog.UserViewModel.CurrentUserId = primaryUser.Id;
                var enabledOptions = primaryUser.BillingOptions ?? group.BillingOptions;
                dialog.AllowDeposits = !enabledOptions.HasFlag(BillingOption.Deposit);
                dialog.AllowFixedTime = !enabledOptions.HasFlag(BillingOption.Fixed);
                dialog.AllowTimeOffers = !enabledOptions.HasFlag(BillingOption.Time);

                if (await dialog.ShowDialogAsync() == true)
                {
                    var option = (BillingOption)0;
                    option ^= (!dialog.AllowDeposits ? BillingOption.Deposit : 0);
                    option ^= (!dialog.AllowFixedTime ? BillingOption.Fixed : 0);
                    option ^= (!dialog.AllowTimeOffers ? BillingOption.Time : 0);

                    foreach (var id in userIds)
                    {
                        await CurrentService.UserBillingOptionsSetAync(id, option);
                    }
                }
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Enabling sends the change directly. Disabling first shows a dialog that collects an
        /// enable date and calls the server only if the operator confirms. Hiding the dialog is
        /// attempted even on error, a failed hide is only traced, and the part is released before
        /// any captured error is rethrown.
        /// </summary>
        public async Task UserDisableAsync(int userId, bool disable, Services.ManagerMetroMessageServiceBase messageService = null)
        {
            if (messageService == null)
                messageService = MessageService;

            try
            {
                if (disable)
                {
                    var export = CompositionService.GetExport<UserDisableViewModel>();

                    var viewmodel = export.Value;
                    Exception error = null;
                    try
                    {
                        await messageService.ShowMetroDialogAsync(viewmodel.ViewCore);
                        // The view model completes its own task source when the dialog closes.
                        // Only a true result disables the user, together with the chosen enable
                        // date.
                        var result = await viewmodel.ViewCore.WaitForCloseAsync(viewmodel.tcs);

                        if (result == true)
                        {
                            await CurrentService.UserDisableAsync(userId, true, viewmodel.EnableDate);
                        }
                    }
                    catch(Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        // A failure while hiding the dialog is traced and swallowed. That way it
                        // cannot replace the captured error or stop the part from being released.
                        try
                        {
                            await messageService.HideMetroDialogAsync(viewmodel.ViewCore);
                        }
                        catch (Exception ex)
                        {
                            TraceException(ex);
                        }

                        CompositionService.ReleaseExport(export);
                        if(error != null)
                        {
                            throw error;
                        }
                    }
                }
                else
                {
                    await CurrentService.UserDisableAsync(userId, disable);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Works like UserDisableAsync for many users. One dialog answer and one enable date apply
        /// to every id. The server is called for each id in turn, and the first failure stops the
        /// rest.
        /// </summary>
        public async Task UsersDisableAsync(IEnumerable<int> userIds, bool disable, Services.ManagerMetroMessageServiceBase messageService = null)
        {
            if (messageService == null)
                messageService = MessageService;

            try
            {
                if (disable)
                {
                    var export = CompositionService.GetExport<UserDisableViewModel>();

                    var viewmodel = export.Value;
                    Exception error = null;
                    try
                    {
                        await messageService.ShowMetroDialogAsync(viewmodel.ViewCore);
                        var result = await viewmodel.ViewCore.WaitForCloseAsync(viewmodel.tcs);

                        if (result == true)
                        {
                            foreach (var userId in userIds)
                            {
                                await CurrentService.UserDisableAsync(userId, true, viewmodel.EnableDate);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        try
                        {
                            await messageService.HideMetroDialogAsync(viewmodel.ViewCore);
                        }
                        catch (Exception ex)
                        {
                            TraceException(ex);
                        }

                        CompositionService.ReleaseExport(export);
                        if (error != null)
                        {
                            throw error;
                        }
                    }
                }
                else
                {
                    foreach (var userId in userIds)
                    {
                        await CurrentService.UserDisableAsync(userId, disable);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
