/*
 * Runs the register shift workflow for the manager application: starting a shift, ending or
 * force-closing shifts with a per-payment-method count, pay-ins and pay-outs, and X reports, all
 * exposed as entries under a Shift menu. The menu handlers call the Logic methods, which switch
 * the module's view model between the start, close-list, start-cash and count views inside a shell
 * overlay and wait for the user to accept each one. One cancellation source and a one-permit
 * semaphore are shared by these flows, so only one start or end runs at a time and cancellation
 * can stop it. Server entity events and connection changes keep the tracked Shift current and
 * cancel pending waits.
 */
using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Shared.Services.Printing;
using IntegrationLib;
using Manager.Properties;
using Manager.Services;
using Manager.Services.Extensions;
using Manager.ViewModels;
using Microsoft.PointOfService;
using Microsoft.VisualStudio.Threading;
using Server = Welvinex.Server;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.Dispatcher.Exceptions;
using DispatcherStateEventArgs = SharedLib.Dispatcher.DispatcherStateEventArgs;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IdentityModel.Services;
using System.Linq;
using System.Linq.Expressions;
using System.Printing;
using System.Security.Claims;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using ServerService;
using ShiftEntry = Welvinex.DAL.Entities.Shift;
using Manager.Controls;

namespace Manager.Modules
{
    /// <summary>
    /// Exported through MEF so the shell can compose it; the imported view models below are filled
    /// in before OnImportsSatisfied runs, where the menus are built.
    /// </summary>
    [Export]
    public class ShiftManagerModule : ModuleBase
    {
        [Import]
        private ShellViewModel ShellViewModel { get; set; }

        [Import]
        private ShiftCountViewModel ShiftCountViewModel { get; set; }

        [Import]
        private ShiftCloseViewModel ShiftCloseViewModel { get; set; }

        [Import]
        private ShiftStartViewModel ShiftStartViewModel { get; set; }

        [Import]
        private ShiftManagerViewModel ViewModel { get; set; }

        [Import]
        private ShiftStartCashViewModel ShiftStartCashViewModel { get; set; }

        [Import(typeof(IViewModelLocator<PaymentMethodViewModel>)), IgnorePropertyModification]
        private IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

        /// <summary>
        /// The active shift of the current register as this module tracks it; set by ShiftInitAsync
        /// and ShiftStartAsync, cleared by ShiftEndAsync and by entity events, and read by the
        /// owner check and PreFinancalCheckAsync.
        /// </summary>
        public ServerService.ShiftInfo Shift
        {
            get => shift;
            protected set => SetProperty(ref shift, value);
        }
        private ServerService.ShiftInfo shift;

        /// <summary>
        /// The register this client runs on, loaded in ShiftInitAsync; its id matches incoming
        /// shift events, and its StartCash pre-fills the start-cash prompt.
        /// </summary>
        public Welvinex.DAL.Entities.Register Register
        {
            get => register;
            protected set => SetProperty(ref register, value);
        }
        private Welvinex.DAL.Entities.Register register;

        /// <summary>
        /// Payment method id left out of the shift count list in ShiftEndAsync, together with id 0,
        /// Deposit and Points.
        /// </summary>
        private const int NO_REFUND_ID = -999;

        /// <summary>
        /// Shared by every start and end flow: each flow replaces it on entry, and the cancel
        /// command, a lost connection or a failed shift end cancels it, which ends any pending
        /// WaitForAccept or reset-event wait.
        /// </summary>
        private CancellationTokenSource CTS = new CancellationTokenSource();

        /// <summary>
        /// One permit, taken with a zero timeout, so a start or end requested while another is
        /// running returns at once and does nothing.
        /// </summary>
        private SemaphoreSlim ASYNC_LOCK = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Null when no user is signed in; otherwise the value of the user's "ShiftOption" claim,
        /// with Disabled used when the claim is absent.
        /// </summary>
        private ShiftOption? UserShiftOption
        {
            get
            {
                var identity = App.Principal?.UserIdentity;
                if (identity == null)
                    return null;
                Claim shiftOptionClaim = identity.Claims.FirstOrDefault(claim => claim.Type == "ShiftOption");
                ShiftOption shiftOption = ShiftOption.Disabled;
                if (shiftOptionClaim != null)
                {
                    // The parsed value replaces the Disabled default only when the claim holds
                    // text that parses.
                    Enum.TryParse(shiftOptionClaim.Value, out shiftOption);
                }

                return shiftOption;
            }
        }

        /// <summary>
        /// Compares the tracked shift's operator with the signed-in user id; with no tracked shift
        /// the left side is null and the comparison is false whenever a user id exists.
        /// </summary>
        public bool? IsShiftOwner
        {
            get => Shift?.OperatorId == App.Principal?.UserIdentity?.UserId;
        }

        public bool IsShiftOptional
        {
            get => UserShiftOption == ShiftOption.Optional;
        }

        /// <summary>
        /// Starting is offered only to a user who does not already own the tracked shift and whose
        /// shift option is Optional or Required.
        /// </summary>
        private bool OnCanStartShiftCommand(object param)
        {
            if (IsShiftOwner == true)
                return false;
            if (this.UserShiftOption != null)
                return this.UserShiftOption != ShiftOption.Disabled;
            return false;
        }

        /// <summary>
        /// The permission attribute demands access to the Sale resource before the handler body
        /// runs, as on every command handler below.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnStarShiftCommand(object param)
        {
            try
            {
                await ShiftStartAsync();
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Ending from the menu is offered only to the owner of the tracked shift.
        /// </summary>
        private bool OnCanShiftEndActive(object param)
        {
            return IsShiftOwner == true;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnShiftEndActive(object param)
        {
            try
            {
                await ShiftEndActive();
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanShiftManageCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Lists every active shift from the server in a dialog and lets the user close them one at
        /// a time, reopening the dialog after each close until none remain or the user cancels.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnShiftManageCommand(object param)
        {
            try
            {
                IEnumerable<ServerService.ShiftInfo> activeShifts = await this.CurrentService.ShiftInfoGetAsync(Filter.CreateSingle("IsActive", true, Op.Eq));
                var model = GetExportedValue<ShiftManageViewModel>();
                var dialog = GetExportedValue<ManagerDialog>();
                // Animations are turned off because the dialog is hidden and shown again around
                // each shift close.
                dialog.Title = LocalizationService.LocUpper("ACTIVE_SHIFT_PLURAL");
                dialog.DialogSettings.AnimateHide = false;
                dialog.DialogSettings.AnimateShow = false;

                // Completed with false by cancel, with true once the last shift is closed, or with
                // an exception, and awaited through WaitForCloseAsync below.
                var tcs = new TaskCompletionSource<bool>();
                SimpleCommand<object, object> cancelCommand = new SimpleCommand<object, object>(obj => true, obj =>
                {
                    tcs.TrySetResult(false);
                });
                // Hides the dialog so the count view can use the overlay, ends the chosen shift,
                // then shows the dialog again if any shifts are left.
                SimpleCommand<ShiftEntryViewModel, ShiftEntryViewModel> shiftCloseCommand = new SimpleCommand<ShiftEntryViewModel, ShiftEntryViewModel>(shiftEntry => true, async entryModel =>
                {
                    try
                    {
                        ShowOverlay();
                        await this.MessageService.HideMetroDialogAsync(dialog);

                        // A fresh token lets this close be cancelled alone; ShiftEndAsync cancels
                        // it when the server rejects the end, so the entry stays in the list.
                        CTS = new CancellationTokenSource();
                        await ShiftEndAsync(entryModel);

                        if (!CTS.IsCancellationRequested)
                            model.Items.Remove(entryModel);
                        if (model.HasItems)
                        {
                            await this.MessageService.ShowMetroDialogAsync(dialog);
                        }
                        else
                        {
                            tcs.TrySetResult(true);
                        }
                    }
                    catch (Server.Exceptions.ShiftException)
                    {
                    }
                    catch (Exception ex)
                    {
                        // Other failures complete the task with the exception instead of throwing
                        // out of the command.
                        tcs.SetException(ex);
                    }
                    finally
                    {
                        HideOverlay();
                    }
                });
                // Each entry shares the same close command; the projection runs when InitFrom
                // enumerates it.
                IEnumerable<ShiftEntryViewModel> entries = activeShifts.Select(x =>
                    {
                        var shiftEntry = new ShiftEntryViewModel();
                        shiftEntry.FromSource(x);
                        shiftEntry.CloseCommand = shiftCloseCommand;
                        return shiftEntry;
                    });
                model.InitFrom(entries);
                model.CancelCommand = cancelCommand;
                dialog.CloseCommand = cancelCommand;
                dialog.Content = model.View;
                if (!dialog.IsVisible)
                {
                    await this.MessageService.ShowMetroDialogAsync(dialog);
                }
                await dialog.WaitForCloseAsync(tcs);
                if (dialog.IsVisible)
                {
                    await this.MessageService.HideMetroDialogAsync(dialog);
                }
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Shown only to users holding at least one of the pay-in or pay-out claims.
        /// </summary>
        private bool OnCanPayInOutManageCommand(object param)
        {
            if (!HasClaim(WelvinexClaimTypes.RegTransPayIn) && !HasClaim(WelvinexClaimTypes.RegTransPayOut))
                return false;
            return true;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnPayInOutManageCommand(object param)
        {
            try
            {
                // With a Required shift option the user must own the register's active shift
                // first; PreFinancalCheckAsync has already shown the warning when this is false.
                bool canProceed = await PreFinancalCheckAsync();
                if (!canProceed)
                    return;

                var model = GetExportedValue<PayInOutViewModel>();
                model.Title = Loc("PAY_IN_OUT");
                if (model.ShowDialog() == true)
                {
                    // A move type of 0 records a pay-in; any other value records a pay-out.
                    var type = model.ResultMoveType == 0 ? RegisterTransactionType.PayIn : RegisterTransactionType.PayOut;
                    var amount = model.ResultAmount;
                    var notes = model.ResultNotes;

                    // The working indicator is closed in finally, so it goes away even when the
                    // server call throws.
                    var progress = await this.MessageService.ShowWorkingAsync();
                    progress.SetIndeterminate();
                    try
                    {
                        await CurrentService.RegisterTransactionAddAsync(type, amount, notes);
                    }
                    finally
                    {
                        await progress.CloseAsync();
                    }
                }
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Enabled only when the configuration turns on the fiscal printer and selects a tax system
        /// other than None; a missing configuration at any level counts as disabled.
        /// </summary>
        private bool OnCanPrintXReportCommand(object param)
        {
            ConfigurationRoot config = CurrentService?.ConfigurationGet();
            if (
                config?.Global?.Financial?.EnableFiscalPrinter == true &&
                config?.Global?.Financial?.GlobalTaxSystem != GlobalTaxSystems.None
            )
                return true;
            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnPrintXReportCommand(object param)
        {
            try
            {
                bool canProceed = await PreFinancalCheckAsync();
                if (!canProceed)
                    return;

                var caption = LocalizationService.Loc("WARNING");
                var message = LocalizationService.Loc("QUESTION_PRINT_X_REPORT");
                var result = await this.MessageService.ShowMessageAsync(caption, message, ManagerMessageDialogStyle.AffirmativeAndNegative);
                if (result == ManagerMessageDialogResult.Affirmative)
                {
                    await CurrentService.PrintXReportAsync();
                }
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Always returns false, so any Z report command bound to it cannot execute.
        /// </summary>
        private bool OnCanPrintZReportCommand(object param)
        {
            return false;
        }

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnPrintZReportCommand(object param)
        {
            try
            {
                bool canProceed = await PreFinancalCheckAsync();
                if (!canProceed)
                    return;

                var caption = LocalizationService.Loc("WARNING");
                var message = LocalizationService.Loc("QUESTION_PRINT_Z_REPORT");
                var result = await this.MessageService.ShowMessageAsync(caption, message, ManagerMessageDialogStyle.AffirmativeAndNegative);
                if (result == ManagerMessageDialogResult.Affirmative)
                {
                    await CurrentService.PrintZReportAsync();
                }
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanCancelCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Cancels whatever start or end flow is waiting, through the shared token.
        /// </summary>
        private void OnCancelCommand(object param)
        {
            CTS?.Cancel();
        }

        #region Logic

        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        public async Task ShiftInitAsync()
        {
            ShiftOption? shiftOption = UserShiftOption;
            // No signed-in identity means there is nothing to initialise.
            if (shiftOption == null)
                return;

            WelvinexService service = this.CurrentService;
            int operatorId = App.Principal.UserIdentity.UserId;
            try
            {
                bool byMe = false;
                bool SHIFT_PROMPT = false;
                Welvinex.DAL.Entities.Register register = await service.RegisterGetCurrentAsync();

                // The result is not used; only the register's active shift is kept below.
                await service.GetActiveShiftAsync();
                ServerService.ShiftInfo registerShift = await service.GetActiveRegisterShiftAsync();

                byMe = registerShift != null && registerShift.OperatorId == operatorId;
                // Example: option Optional and the register shift belongs to another operator, so
                // byMe is false and the start prompt is shown; if the user owns it, no prompt
                // appears.
                SHIFT_PROMPT = shiftOption != ShiftOption.Disabled && !byMe;

                // A shift still marked ending (for example a count that was never finished) is
                // unlocked so it can be used or closed again; a shift error from the unlock is
                // ignored.
                if (
                    registerShift?.IsEnding == true
                )
                {
                    try
                    {
                        await CurrentService.ShiftUnlockAsync(registerShift.ShiftId);
                    }
                    catch (global::Welvinex.Server.Exceptions.ShiftException) { }
                }

                this.Shift = registerShift;
                this.Register = register;

                // Both properties are computed from the claim and Shift, so their change is raised
                // by name after Shift and Register are set.
                RaisePropertyChanged("IsShiftOptional");
                RaisePropertyChanged("IsShiftOwner");

                if (SHIFT_PROMPT)
                {
                    await ShiftStartAsync(initial: true);
                }
            }
            catch (OperationNotSupportedException)
            {
            }
        }

        /// <summary>
        /// Full start flow: optional start prompt, closing any shifts still open for this user or
        /// register, the start-cash prompt, then the server start; initial adds the prompt shown at
        /// login.
        /// </summary>
        private async Task ShiftStartAsync(bool initial = false)
        {
            // If another flow holds the semaphore the call returns immediately and does nothing;
            // the finally below releases it only when it was taken.
            if (await ASYNC_LOCK.WaitAsync(TimeSpan.Zero))
                try
                {
                    // Cancels any older flow still waiting on the previous token before replacing
                    // it.
                    CTS?.Cancel();
                    CTS = new CancellationTokenSource();

                    ShowOverlay();
                    if (initial)
                    {
                        ViewModel.CurrentView = ShiftStartViewModel.View;
                        // Declining the start prompt ends the flow; the finally still hides the
                        // overlay.
                        if (!await ShiftStartViewModel.WaitForAccept(CTS.Token))
                            return;
                    }

                    ServerService.ShiftInfo shift = await CurrentService.GetActiveShiftAsync();
                    ServerService.ShiftInfo registerShift = await CurrentService.GetActiveRegisterShiftAsync();

                    List<ServerService.ShiftInfo> activeShiftsList = new List<ServerService.ShiftInfo>();
                    // The user's active shift is added only when it is a different shift from the
                    // register's; when there is no register shift the ids differ, so a non-null
                    // user shift is added.
                    if (shift != null && shift?.ShiftId != registerShift?.ShiftId)
                        activeShiftsList.Add(shift);

                    if (registerShift != null)
                        activeShiftsList.Add(registerShift);

                    // Any open shift must be closed before a new one starts; the close view stays
                    // up until its list is empty or the token is cancelled.
                    if (activeShiftsList.Count > 0)
                    {
                        await ShiftCloseViewModel.ResetAsync();
                        var END_RESET_EVENT = new AsyncManualResetEvent(false);
                        // Each close runs the full count-and-end flow, then removes the entry even
                        // when the end failed with a shift error; the event is set once the list
                        // is empty.
                        SimpleCommand<ShiftEntryViewModel, ShiftEntryViewModel> closeCommand = new SimpleCommand<ShiftEntryViewModel, ShiftEntryViewModel>(p => true, async param =>
                        {
                            try
                            {
                                await ShiftEndAsync(param);
                            }
                            catch (Server.Exceptions.ShiftException)
                            {
                            }

                            ShiftCloseViewModel.Remove(param);
                            if (ShiftCloseViewModel.Items.Count <= 0)
                                END_RESET_EVENT.Set();
                            else
                                ViewModel.CurrentView = ShiftCloseViewModel.View;
                        });

                        IEnumerable<ShiftEntryViewModel> entries = activeShiftsList.Select(s =>
                        {
                            var shiftEntry = new ShiftEntryViewModel();
                            shiftEntry.FromSource(s);
                            shiftEntry.CloseCommand = closeCommand;
                            return shiftEntry;
                        });
                        ShiftCloseViewModel.InitFrom(entries);
                        // Cancellation sets the event too, so the wait below also ends on cancel,
                        // a lost connection or a failed shift end.
                        CTS.Token.Register(() => END_RESET_EVENT.Set());
                        ViewModel.CurrentView = ShiftCloseViewModel.View;
                        await END_RESET_EVENT.WaitAsync();

                        // A cancelled close list stops the flow here, so no new shift starts while
                        // an old one may still be open.
                        if (CTS.IsCancellationRequested)
                            return;
                    }

                    await ShiftStartCashViewModel.ResetAsync();

                    // Example: a register start cash of 150 pre-fills "150.00"; zero, a negative
                    // value or no register leaves the field empty.
                    string amount =
                        Register?.StartCash > 0 ?
                        Register.StartCash.ToString("F2") :
                        default(string);
                    ShiftStartCashViewModel.StartCash = amount;

                    ViewModel.CurrentView = ShiftStartCashViewModel.View;
                    if (!await ShiftStartCashViewModel.WaitForAccept(CTS.Token))
                        return;

                    string cashInput = ShiftStartCashViewModel.StartCash;
                    // Blank input starts with zero; otherwise the text is parsed with currency
                    // style in the current culture, and text that does not parse throws out of
                    // this method to the command handler.
                    decimal startCash = String.IsNullOrWhiteSpace(cashInput) ? Decimal.Zero : Decimal.Parse(cashInput, NumberStyles.Currency, CultureInfo.CurrentCulture);

                    var progress = await this.MessageService.ShowWorkingAsync();
                    progress.SetIndeterminate();
                    try
                    {
                        await CurrentService.ShiftStartAsync(startCash);
                        // Reloads the register's active shift so Shift and the menu state reflect
                        // the newly started shift.
                        Shift = await CurrentService.GetActiveRegisterShiftAsync();
                    }
                    finally
                    {
                        await progress.CloseAsync();
                    }
                }
                finally
                {
                    // Releases the semaphore before clearing the overlay; this runs for every
                    // early return above as well.
                    ASYNC_LOCK.Release();
                    HideOverlay();
                }
        }

        /// <summary>
        /// Ends the user's active shift from the menu, warning and returning when the server
        /// reports none.
        /// </summary>
        private async Task ShiftEndActive()
        {
            ServerService.ShiftInfo activeShift = await CurrentService.GetActiveShiftAsync();
            if (activeShift == null)
            {
                string message = Loc("WARNING_NO_ACTIVE_SHIFT");
                await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.Affirmative);
                return;
            }

            // Same zero-timeout semaphore as ShiftStartAsync, so an end cannot overlap a start or
            // another end.
            if (await ASYNC_LOCK.WaitAsync(TimeSpan.Zero))
                try
                {
                    CTS?.Cancel();
                    CTS = new CancellationTokenSource();

                    ShowOverlay();

                    var item = new ShiftEntryViewModel();
                    item.FromSource(activeShift);

                    await ShiftEndAsync(item);
                }
                finally
                {
                    ASYNC_LOCK.Release();
                    HideOverlay();
                }
        }

        /// <summary>
        /// Locks the shift, builds the per-payment-method count with expected amounts from the
        /// server's summary, waits for the user to accept the count, and sends it to close the
        /// shift; declining unlocks the shift again, and a rejected end cancels the shared token.
        /// </summary>
        public async Task ShiftEndAsync(ShiftEntryViewModel shiftEntry)
        {
            // A shift already marked ending is locked, so the lock step is skipped.
            if (!shiftEntry.IsEnding)
            {
                try
                {
                    await CurrentService.ShiftLockAsync(shiftEntry.ShiftId);
                }
                catch (Server.Exceptions.ShiftException ex) when (ex.ErrorCode == Server.Exceptions.ShiftExceptionErrorCode.SomeItemsInActiveOrder)
                {
                    string message = Loc("WARNING_SHIFT_ENDING");
                    if (await MessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffirmativeAndNegative) == ManagerMessageDialogResult.Negative)
                        return;
                }
            }

            ShiftSummaryReport report = await CurrentService.ShiftSummaryGetAsync(shiftEntry.ShiftId);
            // The filtered locator list drives which payment methods can appear in the count.
            var paymentMethods = PaymentMethodLocator
                .EnumerableSource
                .Where(x => x.Id != NO_REFUND_ID)
                .Where(x => x.Id != 0)
                .Where(x => x.Id != (int)PaymentMethodType.Deposit)
                .Where(x => x.Id != (int)PaymentMethodType.Points);

            List<ShiftCountEntryViewModel> countModels = new List<ShiftCountEntryViewModel>();
            foreach (var paymentMethod in paymentMethods)
            {
                var countModel = new ShiftCountEntryViewModel
                {
                    PaymentMethodId = paymentMethod.Id,
                    PaymentMethodName = paymentMethod.DisplayName
                };
                // Shown amount: payments, plus start cash, pay-ins and minus pay-outs for cash
                // only, minus refunds and withdrawals. Example for cash: payments 100, start 50,
                // pay-outs 20, pay-ins 10, refunds 5, no withdrawals gives 100 + 50 - 20 + 10 - 5
                // = 135.
                decimal expected = default(decimal);

                // Set when any non-zero amount for this method appears in the report, so a method
                // with activity is counted even when it is not enabled for the manager.
                bool matches = false;
                if (report.Payments.TryGetValue(paymentMethod.Id, out PaymentSummary paymentSummary))
                {
                    expected = paymentSummary.Amount;
                    if (paymentSummary.Amount != Decimal.Zero)
                        matches = true;
                }

                countModel.IsCountable = true;

                if (countModel.PaymentMethodType == PaymentMethodType.Cash)
                {
                    expected += report.StartCash;
                    expected -= report.PayOuts;
                    expected += report.PayIns;
                    if (report.StartCash != Decimal.Zero)
                        matches = true;
                }

                if (report.Refunds.TryGetValue(countModel.PaymentMethodId, out PaymentSummary refundSummary))
                {
                    expected -= refundSummary.Amount;
                    if (refundSummary.Amount != Decimal.Zero)
                        matches = true;
                }

                if (report.Withdrawals.TryGetValue(countModel.PaymentMethodId, out PaymentSummary withdrawSummary))
                {
                    expected -= withdrawSummary.Amount;
                    if (withdrawSummary.Amount != Decimal.Zero)
                        matches = true;
                }

                // Without the show-expected claim the expected total is hidden and Actual starts
                // empty, so the user counts blind.
                if (HasClaim(WelvinexClaimTypes.ShiftShowExpected))
                {
                    countModel.Expected = expected;
                    // Pre-fills the counted amount with the expected one, so an unchanged entry
                    // yields a difference of zero.
                    countModel.Actual = expected.ToString("F2");
                }

                // && binds before ||: a method is listed when it is both enabled and a manager
                // method, or when it had any activity.
                if (
                    paymentMethod.IsEnabled && paymentMethod.IsManager ||
                    matches
                )
                    countModels.Add(countModel);
            }

            await ShiftCountViewModel.ResetAsync();
            ShiftCountViewModel.ShowExpected = HasClaim(WelvinexClaimTypes.ShiftShowExpected);
            // Tells the count view which shift is being closed.
            ShiftCountViewModel.CloseEntry = shiftEntry;
            ShiftCountViewModel.InitFrom(countModels);

            ViewModel.CurrentView = ShiftCountViewModel.View;
            // Waits on the shared token, so cancel, disconnection or another flow starting ends
            // the wait as a decline.
            if (!await ShiftCountViewModel.WaitForAccept(CTS.Token))
            {
                try
                {
                    // Unlocking on decline lets the shift be used again; an already unlocked shift
                    // is not an error.
                    await CurrentService.ShiftUnlockAsync(shiftEntry.ShiftId);
                }
                catch (Server.Exceptions.ShiftException ex) when (ex.ErrorCode == Server.Exceptions.ShiftExceptionErrorCode.AlreadyUnlocked) { }
                return;
            }

            // Built from the items the count view holds after acceptance, not from the list passed
            // in, so it reflects what the view kept.
            List<ShiftCount> shiftCounts = ShiftCountViewModel.Items.Select(countModel =>
            {
                var entity = new ShiftCount
                {
                    PaymentMethodId = countModel.PaymentMethodId,
                };

                string cashInput = countModel.Actual;
                // Blank counts are zero; other text is parsed as currency in the current culture.
                decimal actual = String.IsNullOrWhiteSpace(cashInput) ? Decimal.Zero : Decimal.Parse(cashInput, NumberStyles.Currency, CultureInfo.CurrentCulture);

                decimal startCash = 0;
                decimal sales = 0;
                decimal deposits = 0;
                decimal payOuts = 0;
                decimal payIns = 0;
                decimal withdrawals = 0;
                decimal refunds = 0;
                decimal expected = 0;
                decimal difference = 0;

                if (report.Payments.TryGetValue(countModel.PaymentMethodId, out PaymentSummary paymentSummary))
                {
                    sales = paymentSummary.Amount;
                }

                if (report.DepositPayments.TryGetValue(countModel.PaymentMethodId, out PaymentSummary depositPaymentSummary))
                {
                    // Deposit payments are moved out of sales into their own figure; since they
                    // are added back below, expected matches the amount shown during counting.
                    sales -= depositPaymentSummary.Amount;
                    deposits = depositPaymentSummary.Amount;
                }

                if (report.Withdrawals.TryGetValue(countModel.PaymentMethodId, out PaymentSummary withdrawSummary))
                {
                    withdrawals = withdrawSummary.Amount;
                }

                // Example: payments 100 with deposits 30 gives sales 70 and deposits 30, so
                // expected starts at 100 minus withdrawals.
                expected = sales + deposits - withdrawals;

                if (countModel.PaymentMethodType == PaymentMethodType.Cash)
                {
                    startCash = report.StartCash;
                    payIns = report.PayIns;
                    payOuts = report.PayOuts;
                    expected -= payOuts;
                    expected += payIns;
                    expected += startCash;
                }

                if (report.Refunds.TryGetValue(countModel.PaymentMethodId, out PaymentSummary refundSummary))
                {
                    refunds = refundSummary.Amount;
                    expected -= refunds;
                }

                // Example: expected 135 and a counted "130.00" gives a difference of -5; a surplus
                // gives a positive difference.
                difference = actual - expected;

                entity.StartCash = startCash;
                entity.Sales = sales;
                entity.Deposits = deposits;
                entity.Actual = actual;
                entity.Expected = expected;
                entity.Difference = difference;
                entity.PayIns = payIns;
                entity.PayOuts = payOuts;
                entity.Withdrawals = withdrawals;
                entity.Refunds = refunds;

                return entity;
            }).ToList();

            var progress = await this.MessageService.ShowWorkingAsync();
            progress.SetIndeterminate();
            try
            {
                // Sends every count to the server, which closes the shift.
                await CurrentService.ShiftEndAsync(shiftEntry.ShiftId, shiftCounts);
            }
            catch (FiscalPrinterException fex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, fex);
                // Cancelling tells the waiting caller that the end did not happen, so the manage
                // dialog keeps the entry and the start flow stops.
                CTS?.Cancel();
                return;
            }
            catch (Server.Exceptions.ShiftException sex)
            {
                // The error code is used as the localisation key for the message shown.
                string message = LocalizationService.Loc(sex.ErrorCode);
                await MessageService.ShowErrorMessageAsync(message);
                CTS?.Cancel();
                return;
            }
            finally
            {
                await progress.CloseAsync();
            }

            var shiftId = shiftEntry.ShiftId;
            // Clears the tracked shift only when the closed shift is the one being tracked;
            // closing another operator's shift leaves it.
            if (Shift?.ShiftId == shiftId)
                Shift = null;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Guards money operations: no identity or shift option blocks them, Optional and Disabled
        /// allow them, and Required allows them only when the user owns the tracked shift or, when
        /// none is tracked, the register's active shift; messageService lets callers show the
        /// warning through their own dialog service.
        /// </summary>
        public async Task<bool> PreFinancalCheckAsync(IManagerMessageService messageService = null)
        {
            var identity = App.Principal.UserIdentity;
            if (identity == null)
                return false;

            var shiftOption = UserShiftOption;
            if (shiftOption == null)
                return false;

            if (shiftOption == ShiftOption.Required)
            {
                WelvinexService service = this.CurrentService;
                int operatorId = identity.UserId;
                // The server is asked only when no shift is tracked; if neither exists the
                // operator id is null and the check fails.
                bool canProceed = (Shift ?? await service.GetActiveRegisterShiftAsync())?.OperatorId == operatorId;
                if (!canProceed)
                {
                    string message = Loc("WARNING_SHIFT_REQUIRED");
                    messageService = messageService ?? MessageService;
                    await messageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.Affirmative);
                }
                return canProceed;
            }

            return true;
        }

        /// <summary>
        /// Moves the module's view into the shell overlay and clears the current view so the next
        /// step sets what is shown.
        /// </summary>
        private void ShowOverlay()
        {
            this.ShellViewModel.OverlayContent = this.ViewModel.ViewCore;
            this.ViewModel.CurrentView = null;
        }

        /// <summary>
        /// Removes the overlay and clears the view; called from the finally blocks after each flow.
        /// </summary>
        private void HideOverlay()
        {
            this.ShellViewModel.OverlayContent = null;
            this.ViewModel.CurrentView = null;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Wires the cancel command and builds the Shift menu, since the imported view models are
        /// only set once imports are satisfied.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            ViewModel.CancelCommand = new SimpleCommand<object, object>(OnCanCancelCommand, OnCancelCommand);
            MenuService.CreateMenu(KnownMenuArea.MainModule, KnownMenuItem.Shift_Root, Loc("SHIFT"));

            MenuService.CreateMenu(KnownMenuItem.Shift_Root, KnownMenuItem.Shift_Start, Loc("SHIFT_START"), executing: OnCanStartShiftCommand, execute: OnStarShiftCommand);
            MenuService.CreateMenu(KnownMenuItem.Shift_Root, KnownMenuItem.Shift_End, Loc("SHIFT_END"), executing: OnCanShiftEndActive, execute: OnShiftEndActive);
            MenuService.CreateMenu(KnownMenuItem.Shift_Root, KnownMenuItem.Shift_Manage, Loc("SHIFT_MANAGE"), executing: OnCanShiftManageCommand, execute: OnShiftManageCommand);
            MenuService.CreateMenu(KnownMenuItem.Shift_Root, KnownMenuItem.Shift_PayInOut, Loc("PAY_IN_OUT"), executing: OnCanPayInOutManageCommand, execute: OnPayInOutManageCommand);
            IMenuItemViewModel printXReport = MenuService.CreateMenu(KnownMenuItem.Shift_Root, KnownMenuItem.Shift_PrintXReport, Loc("X_REPORT"), executing: OnCanPrintXReportCommand, execute: OnPrintXReportCommand);
            // The X report entry is hidden, not just disabled, when the fiscal printer check
            // fails.
            printXReport.CantExecuteHide = true;
            // Moves the last entry of the main module menu area up one place, swapping it with the
            // entry before it.
            var shiftMenus = MenuService.GetMenus(KnownMenuArea.MainModule) as ObservableCollection<IManagerMenuItemViewModel>;
            var index = shiftMenus.Count - 1;
            shiftMenus.Move(index, index - 1);
        }

        /// <summary>
        /// On disconnect the shared token is cancelled so no flow waits on a server it cannot
        /// reach.
        /// </summary>
        protected override void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);

            if (!e.IsConnected)
            {
                CTS?.Cancel();
            }
        }

        /// <summary>
        /// Updates the tracked shift from server change events and refreshes the Shift menu so its
        /// enabled states follow.
        /// </summary>
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);

            var shiftArgs = e as EntityEventArgs<ShiftEntry>;
            if (shiftArgs != null)
            {
                foreach (var entity in shiftArgs.AddedItems)
                {
                    int registerId = entity.RegisterId;
                    // For the tracked shift: an ending shift is flagged in place, and one no
                    // longer active is cleared.
                    if (entity.Id == Shift?.ShiftId)
                    {
                        if (entity.IsEnding)
                        {
                            Shift.IsEnding = true;
                        }
                        else if (!entity.IsActive)
                        {
                            Shift = null;
                        }
                    }
                    else if (Shift == null)
                    {
                        if (Register?.Id == registerId && entity.IsActive == true)
                        {
                            Shift = CurrentService.GetActiveRegisterShift();
                        }
                    }
                }

                // Makes the Shift submenu re-evaluate its can-execute checks, which read Shift and
                // IsShiftOwner.
                if (MenuService.TryGetMenuItem(KnownMenuItem.Shift_Root, out IManagerMenuItemViewModel rootMenuModel))
                {
                    rootMenuModel.BinderRaiseExecChanged();
                }
            }
        }

        #endregion
    }
}
