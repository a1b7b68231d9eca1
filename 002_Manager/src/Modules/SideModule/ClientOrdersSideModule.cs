/*
 * Keeps a live list of open client product orders for the manager UI and lets operators cancel,
 * accept, pay, void, complete and record delivery on them. Orders arrive through EnumerateAsync,
 * which clears and reloads every open order from the server, and through OnOrderEvent, which
 * fetches any order it does not yet know. Both paths go through CreateViewModel, which keeps one
 * view model per order id in a concurrent lookup and mirrors it into an observable collection
 * bound to the UI. Command handlers call the server and then drop finished orders through
 * RemoveOrder, which clears both stores. The order dialog shares a TaskCompletionSource that
 * OnActionCommand or the close button completes.
 */
using System;
using System.Threading.Tasks;
using IntegrationLib;
using System.Security;
using System.Security.Permissions;
using System.IdentityModel.Services;
using System.Threading;
using System.ComponentModel.Composition;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Data;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Configuration;
using ServerService;
using SkinInterfaces;
using System.Linq;
using System.IO;
using System.Media;
using Manager.Services;
using Manager.ViewModels;
using Manager.Controls;
using Manager.Views;

namespace Manager.Modules
{
    /// <summary>
    /// Exported through MEF as a manager side module, as an init enumerator so startup can load
    /// orders via EnumerateAsync, and as a locator so other code can look up order view models by
    /// id.
    /// </summary>
    [Export(typeof(IManagerSideModule))]
    [Export(typeof(IInitEnumerator))]
    [Export(typeof(IViewModelLocatorList<OpenOrderInfoViewModel>))]
    [PluginMetadata(
        Name = "MODULE_CLIENT_ORDERS",
        Description = "MODULE_CLIENT_ORDERS_DESCRIPTION")]
    public class ClientOrdersSideModule : ManagerSideModuleBase,
        IViewModelLocatorList<OpenOrderInfoViewModel>,
        IViewModelLocator<OpenOrderInfoViewModel>,
        IInitEnumerator
    {
        /// <summary>
        /// Keyed by ProductOrderId and decides whether an order is known; every model here is also
        /// placed in OPEN_ORDER_STORE by CreateViewModel and taken out of both by RemoveOrder.
        /// </summary>
        private readonly ConcurrentDictionary<int, OpenOrderInfoViewModel> OPEN_ORDER_LOOKUP = new ConcurrentDictionary<int, OpenOrderInfoViewModel>();
        /// <summary>
        /// UI-bound copy of the lookup's values; it is changed only inside
        /// BindingOperations.AccessCollection so that updates from background threads take
        /// OPEN_ORDERS_LOCK.
        /// </summary>
        private readonly ObservableCollection<OpenOrderInfoViewModel> OPEN_ORDER_STORE = new ObservableCollection<OpenOrderInfoViewModel>();
        /// <summary>
        /// Registered in OnImportsSatisfied as the synchronization lock for OPEN_ORDER_STORE.
        /// </summary>
        private readonly object OPEN_ORDERS_LOCK = new object();
        /// <summary>
        /// One slot, so only one new-order sound plays at a time; TryNotifyOfNewOrderAsync waits
        /// with a zero timeout, so a second notification is skipped, not queued.
        /// </summary>
        SemaphoreSlim playLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Completion source for the order dialog that is currently open; OnViewCommand replaces it
        /// each time, and the dialog close button and OnActionCommand complete it.
        /// </summary>
        private TaskCompletionSource<DialogCloseResult> TCS;

        [Import]
        public OpenOrdersViewModel ViewModel { get; protected set; }
        [Import]
        private SharedFunctionsModule Helper { get; set; }
        [Import]
        private POSDeviceManagerService DeviceService { get; set; }
        [Import]
        private PrintService PrintService { get; set; }
        /// <summary>
        /// Cancelling is offered only before the order has an invoice.
        /// </summary>
        private bool OnCanOrderCancelCommand(object param) => (param is OpenOrderInfoViewModel item) && !item.InvoiceId.HasValue;
        private async void OnOrderCancelCommand(object param)
        {
            if(param is OpenOrderInfoViewModel item)
            {
                try
                {
                    // The order is removed locally only after the server call succeeds; if the
                    // call throws, the order stays in the list and the error is shown.
                    await CurrentService.ProductOrderCancelAsync(item.ProductOrderId);
                    RemoveOrder(item.ProductOrderId);
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
        }
        /// <summary>
        /// Accepting is offered only while the order is still RESERVED.
        /// </summary>
        private bool OnCanOrdeAcceptCommand(object param) => (param is OpenOrderInfoViewModel item) && item.Status == OrderStatus.RESERVED;
        /// <summary>
        /// Both the can-execute check and the attribute apply: the attribute demands the Sale
        /// permission for the current principal when the handler runs.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnOrderAcceptCommand(object param)
        {
            if (param is OpenOrderInfoViewModel orderModel)
            {
                // The busy indicator is closed in the finally block, so it disappears whether the
                // accept succeeds, fails with a mapped error or fails with any other exception.
                var infoController = await MessageService.ShowWorkingAsync();
                infoController.SetIndeterminate();
                try
                {
                    try
                    {
                        var result = await CurrentService.ProductOrderAcceptAsync(orderModel.ProductOrderId);
                        // Prints the invoice receipt for the accepted order when the printer
                        // settings allow it.
                        await OnOrderAcceptAsync(result);
                    }
                    catch (FiscalPrinterException cex)
                    {
                        await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, cex);
                    }
                    catch (DepositException dex)
                    {
                        await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, dex);
                    }
                    catch (Exception ex)
                    {
                        await ShowErrorMessageAsync(ex);
                    }
                }
                finally
                {
                    await infoController.CloseAsync();
                }
            }
        }
        /// <summary>
        /// Completion needs an ACCEPTED order; an unpaid one also needs the complete-unpaid claim.
        /// For example, an ACCEPTED order with IsPaid false is enabled only for operators holding
        /// that claim.
        /// </summary>
        private bool OnCanOrdeCompleteCommand(object param)
        {
            if (param is OpenOrderInfoViewModel item)
            {
                if (item.Status != OrderStatus.ACCEPTED) return false;
                if (!item.IsPaid && !HasClaim(WelvinexClaimTypes.WELVINEX_ORDER_COMPLETE_UNPAID)) return false;
                return true;
            }
            return false;
        }
        private async void OnOrderCompleteCommand(object param)
        {
            if (param is OpenOrderInfoViewModel item)
            {
                try
                {
                    // Same flow as cancel: the order leaves the local list only once the server
                    // confirms completion.
                    await CurrentService.ProductOrderCompleAsync(item.ProductOrderId);
                    RemoveOrder(item.ProductOrderId);
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
        }
        /// <summary>
        /// Paying needs an existing invoice with an amount still outstanding; an Outstanding of 0
        /// or less disables the command.
        /// </summary>
        private bool OnCanOrderPayCommand(object param) => (param is OpenOrderInfoViewModel item) && item.InvoiceId.HasValue && item.Outstanding > 0;
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        private async void OnOrderPayCommand(object param)
        {
            if (param is OpenOrderInfoViewModel model)
            {
                try
                {
                    // Uses the payment method the order was placed with as the preferred one.
                    await Helper.PayOnInvoiceAsync(model.InvoiceId.Value, MessageService, model.PreferedPaymentMethodId);
                }
                catch (DepositException dex)
                {
                    await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, dex);
                }
                catch (FiscalPrinterException cex)
                {
                    await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, cex);
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
        }
        /// <summary>
        /// Voiding needs an invoice; the attributes below also demand both the Sale and the
        /// VoidInvoices permissions.
        /// </summary>
        private bool OnCanOrderVoidCommand(object param) => (param is OpenOrderInfoViewModel item) && item.InvoiceId.HasValue;
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "VoidInvoices", Resource = "Sale")]
        private async void OnOrderVoidCommand(object param)
        {
            if (param is OpenOrderInfoViewModel orderModel)
            {
                try
                {
                    // Read into a local so the value checked is the same one passed to the void
                    // call.
                    var invId = orderModel.InvoiceId;
                    if (!invId.HasValue) return;
                    // The order is removed only when the void helper returns true.
                    if (await Helper.InvoiceVoidAsync(invId.Value, null))
                    {
                        RemoveOrder(orderModel.ProductOrderId);

                    }
                }
                catch (SharedLib.Dispatcher.Exceptions.AccessDeniedException ex)
                {
                    string message = ex.Message;
                    // Known denial reasons are mapped to localized messages; any other reason is
                    // shown with its raw exception message.
                    switch(ex.Message)
                    {
                        case "VoidClosedShiftInvoices":
                            message = LocalizationService.Loc("ERROR_CANNOT_VOID_CLOSED_SHIFT_INVOICES");
                            break;
                        case "VoidOtherOperatorInvoices":
                            message = LocalizationService.Loc("ERROR_CANNOT_VOID_OTHER_OPERATOR_INVOICES");
                            break;
                        case "VoidPastDaysInvoices":
                            message = LocalizationService.Loc("ERROR_CANNOT_VOID_PREVIOUS_BUSINESS_DAY_INVOICES");
                            break;
                        case "VoidUsedTimeInvoices":
                            message = LocalizationService.Loc("ERROR_CANNOT_VOID_USED_TIME_INVOICES");
                            break;
                    }
                    await MessageService.ShowErrorMessageAsync(message);
                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
        }
        /// <summary>
        /// Viewing is always enabled; the handler itself ignores parameters that are not order view
        /// models.
        /// </summary>
        private bool OnCanViewCommand(object param) => true;
        private async void OnViewCommand(object param)
        {
            if (!(param is OpenOrderInfoViewModel orderModel)) return;
            // Resets the editable delivery fields to the server values before showing the dialog,
            // so edits left from a previous dialog are dropped.
            orderModel.Products.ToList().ForEach(o => 
            {
                o.IsUserDelivered = o.IsDelivered;
                o.UserDeliveredQuantity = o.DeliveredQuantity;
            });
            // A fresh completion source per dialog, so a result from an earlier dialog cannot
            // close this one.
            TCS = new TaskCompletionSource<DialogCloseResult>();
            var dialog = CompositionService.GetExportedValue<ManagerDialog>();
            // The dialog's close button resolves the wait with Cancel.
            dialog.CloseCommand = new SimpleCommand<object, object>((o) => TCS.TrySetResult(DialogCloseResult.Cancel));
            dialog.DialogSettings.AnimateHide = false;
            dialog.DialogSettings.AnimateShow = false;
            // The dialog binds to the order view model, which carries the commands and product
            // lines the view shows.
            dialog.DataContext = param;
            dialog.Content = CompositionService.GetExportedValue<ClientProductOrderView>();
            try
            {
                await MessageService.ShowMetroDialogAsync(dialog);

                // Returns once the close button or OnActionCommand completes TCS.
                var result = await dialog.WaitForCloseAsync(TCS);
                // On Cancel, unsaved delivery edits are rolled back to the last server values.
                if (result == DialogCloseResult.Cancel)
                {
                    orderModel.Products.ToList().ForEach(o =>
                    {
                        o.IsUserDelivered = o.IsDelivered;
                        o.UserDeliveredQuantity = o.DeliveredQuantity;
                    });
                }
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
            finally
            {
                // Hidden in finally so the dialog closes even when showing or waiting throws.
                await MessageService.HideMetroDialogAsync(dialog);
            }
        }
        /// <summary>
        /// Dialog buttons pass a DialogCloseResult name as the parameter; Enum.Parse throws if the
        /// text is not a member name. The check uses ViewModel.SelectedItem rather than the
        /// parameter, and tests claims with HasClaim instead of permission attributes.
        /// </summary>
        private bool OnCanActionCommand(object param)
        {
            if (param == null) return false;
            var command = (DialogCloseResult)Enum.Parse(typeof(DialogCloseResult), param.ToString());
            var model = ViewModel.SelectedItem;
            if (model == null) return false;
            // For example, Pay on an ACCEPTED order with an invoice and Outstanding of 5 is
            // enabled for a sale operator, while Void needs both the sale and order-void-invoices
            // claims.
            switch (command)
            {
                case DialogCloseResult.Cancel:
                    return model.Status == OrderStatus.RESERVED;
                case DialogCloseResult.Accept:
                    return HasClaim(WelvinexClaimTypes.WELVINEX_SALE) && (model.Status == OrderStatus.RESERVED);
                case DialogCloseResult.Pay:
                    return HasClaim(WelvinexClaimTypes.WELVINEX_SALE) && (model.Status == OrderStatus.ACCEPTED) && model.InvoiceId.HasValue && model.Outstanding > 0;
                case DialogCloseResult.Void:
                    return HasClaim(WelvinexClaimTypes.WELVINEX_SALE) && HasClaim(WelvinexClaimTypes.WELVINEX_ORDERVOIDINVOICES) && model.InvoiceId.HasValue;
                case DialogCloseResult.Complete:
                case DialogCloseResult.Update:
                    // Update uses the same rule as Complete, since both persist delivery state for
                    // an accepted order.
                    if (model.Status != OrderStatus.ACCEPTED) return false;
                    if (!model.IsPaid && !HasClaim(WelvinexClaimTypes.WELVINEX_ORDER_COMPLETE_UNPAID)) return false;
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// Saves the operator's delivery edits first for every action except Cancel, then runs the
        /// chosen server call, then closes the dialog for Cancel, Complete, Void and Update. Pay
        /// and Accept keep the dialog open with refreshed commands.
        /// </summary>
        private async void OnActionCommand(object param)
        {
            if (param == null) return;
            var command = (DialogCloseResult)Enum.Parse(typeof(DialogCloseResult), param.ToString());
            var model = ViewModel.SelectedItem;
            if (model == null) return;
            try
            {
                if (command != DialogCloseResult.Cancel)
                {
                    // One state per displayed line, bundle sub-lines included, taken from the
                    // user-edited fields rather than the server values.
                    var states = model.Products.Select(product =>
                    new OrderLineState
                    {
                        DeliveredQuantity = product.UserDeliveredQuantity,
                        IsDelivered = product.IsUserDelivered,
                        OrderLineId = product.OrderLineId,
                    }).ToList();
                    // Saved before the action's own call, so delivery edits are stored even if the
                    // later pay, void, accept or complete step fails.
                    await CurrentService.ProductOrderLineUpdateStateAsync(states);
                }
                switch(command)
                {
                    case DialogCloseResult.Pay:
                        await Helper.PayOnInvoiceAsync(model.InvoiceId.Value, MessageService);
                        break;
                    case DialogCloseResult.Void:
                        await Helper.InvoiceVoidAsync(model.InvoiceId.Value, MessageService);
                        break;
                    case DialogCloseResult.Accept:
                        var result = await CurrentService.ProductOrderAcceptAsync(model.ProductOrderId);
                        await OnOrderAcceptAsync(result);
                        // The status is set locally so ResetCommands can enable Pay and Complete
                        // right away.
                        model.Status = OrderStatus.ACCEPTED;
                        break;
                    case DialogCloseResult.Cancel:
                        await CurrentService.ProductOrderCancelAsync(model.ProductOrderId);
                        model.Status = OrderStatus.CANCELED;
                        break;
                    case DialogCloseResult.Complete:
                        await CurrentService.ProductOrderCompleAsync(model.ProductOrderId);
                        model.Status = OrderStatus.COMPLETED;
                        break;
                }
                // This method does not remove the order; OnOrderEvent removes it when a status
                // change to CANCELED or COMPLETED arrives, and OnEntityEvent removes orders whose
                // invoice is voided.
                switch (command)
                {
                    case DialogCloseResult.Cancel:
                    case DialogCloseResult.Complete:
                    case DialogCloseResult.Void:
                    case DialogCloseResult.Update:
                        // TrySetResult returns false without effect if the dialog was already
                        // closed.
                        TCS.TrySetResult(command);
                        break;
                }
                // Re-evaluates can-execute states after the status change.
                model.ResetCommands();
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }
        private bool OnCanMarkDeliveredAllCommand(object param) => true;
        private void OnMarkDeliveredAllCommand(object param)
        {
            if (param is OpenOrderInfoViewModel orderModel)
            {
                // Sets every line, bundle sub-lines included, to its full quantity; only the
                // user-edited quantity changes until the state is saved.
                orderModel.Products.ToList().ForEach(product => product.UserDeliveredQuantity = product.Quantity);
            }
        }
        /// <summary>
        /// Line commands stay enabled only while the owning order is still in the lookup, so lines
        /// of a removed order are disabled; other parameter types return true.
        /// </summary>
        private bool OnCanMarkDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                if(!OPEN_ORDER_LOOKUP.TryGetValue(productModel.ProductOrderId, out var orderModel))
                {
                    return false;
                }
                return productModel.Quantity > 0;
            }
            return true;
        }
        private void OnMarkDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                productModel.UserDeliveredQuantity = productModel.Quantity;
            }
        }
        private bool OnCanAddDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                if(!OPEN_ORDER_LOOKUP.TryGetValue(productModel.ProductOrderId, out var orderModel))
                {
                    return false;
                }
                 // Adding is allowed while one more unit still fits. For example, with Quantity 3,
                 // a user quantity of 2 allows it (3 ≤ 3) and 3 does not.
                 return (productModel.UserDeliveredQuantity + 1M) <= productModel.Quantity;
            }
            return true;
        }
        private void OnAddDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                productModel.UserDeliveredQuantity++;
            }
        }
        private bool OnCanRemoveDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                if (!OPEN_ORDER_LOOKUP.TryGetValue(productModel.ProductOrderId, out var orderModel))
                {
                    return false;
                }
                // Removing is allowed while the result stays non-negative: a user quantity of 1
                // allows it (0 ≥ 0), 0 does not (−1).
                return (productModel.UserDeliveredQuantity >= 0) && ((productModel.UserDeliveredQuantity - 1M) >= 0);
            }
            return true;
        }
        private void OnRemoveDeliveredCommand(object param)
        {
            if (param is OpenOrderInfoProductViewModel productModel)
            {
                productModel.UserDeliveredQuantity--;
            }
        }
        /// <summary>
        /// A receipt is printed only when a printer configuration exists and receipt printing is
        /// enabled; a null result throws ArgumentNullException before anything is printed.
        /// </summary>
        private async Task OnOrderAcceptAsync(ProductOrderAcceptResult info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if(DeviceService.HasPrinterConfiguration)
            {
                if(DeviceService.Configuration?.Printer?.ReceiptPrintEnabled == true)
                {
                    await PrintService.PrintInvoiceReceiptAsync(info.InvoiceId);
                }
            }
        }
        /// <summary>
        /// The lookup is cleared first and the UI list is changed only when the lookup held the
        /// order, so repeated calls for the same id do nothing.
        /// </summary>
        private void RemoveOrder(int orderId)
        {
            if (OPEN_ORDER_LOOKUP.TryRemove(orderId, out var model))
            {
                // AccessCollection runs the change under the lock registered in
                // OnImportsSatisfied; the true argument marks it as a write.
                BindingOperations.AccessCollection(OPEN_ORDER_STORE, () =>
                {
                    if (OPEN_ORDER_STORE.Contains(model))
                    {
                        OPEN_ORDER_STORE.Remove(model);
                    }
                }, true);
            }
        }
        /// <summary>
        /// GetOrAdd builds a model only for an unseen id, setting fixed fields, commands and
        /// product lines once. Under contention the factory can run more than once, but only one
        /// result is stored and returned. Fields that change over an order's life are refreshed on
        /// every call.
        /// </summary>
        private OpenOrderInfoViewModel CreateViewModel(ProductOrderInfo info)
        {
            var model = OPEN_ORDER_LOOKUP.GetOrAdd(info.ProductOrderId, (i) =>
            {
                var m = CompositionService.GetExportedValue<OpenOrderInfoViewModel>();
                m.ProductOrderId = info.ProductOrderId;
                m.UserId = info.UserId;
                m.Total = info.Total;
                m.CreatedTime = info.CreatedTime;
                m.OrderHostId = info.OrderHostId;
                m.UserNote = info.UserNote;
                m.AcceptCommand = new ClaimAwareCommand<object, object>(OnCanOrdeAcceptCommand, OnOrderAcceptCommand);
                m.CancelCommand = new SimpleCommand<object, object>(OnCanOrderCancelCommand, OnOrderCancelCommand);
                m.CompleteCommand = new SimpleCommand<object, object>(OnCanOrdeCompleteCommand, OnOrderCompleteCommand);
                m.VoidCommand = new ClaimAwareCommand<object, object>(OnCanOrderVoidCommand, OnOrderVoidCommand);
                m.PayCommand = new ClaimAwareCommand<object, object>(OnCanOrderPayCommand, OnOrderPayCommand);

                m.ViewCommand = new SimpleCommand<object, object>(OnCanViewCommand, OnViewCommand);
                m.ActionCommand = new SimpleCommand<object, object>(OnCanActionCommand, OnActionCommand);

                m.DeliverAllCommand = new SimpleCommand<object, object>(OnCanMarkDeliveredAllCommand, OnMarkDeliveredAllCommand);

                m.PreferedPaymentMethodId = info.PreferedPaymentMethodId;

                var products = new List<OpenOrderInfoProductViewModel>();
                foreach (var item in info.Products.Where(a => !a.BundleLineId.HasValue))
                {
                    products.Add(new OpenOrderInfoProductViewModel
                    {
                        ProductOrderId = info.ProductOrderId,
                        OrderLineId = item.OrderLineId,
                        ProductName = item.Name,
                        Quantity = item.Quantity,
                        IsDelivered = item.IsDelivered,
                        DeliveredQuantity = item.DeliveredQuantity,
                        IsUserDelivered = item.IsDelivered,
                        UserDeliveredQuantity = item.DeliveredQuantity,
                        Type = item.Type,
                        PayType = item.PayType,
                        DeliverCommand = new SimpleCommand<object, object>(OnCanMarkDeliveredCommand, OnMarkDeliveredCommand),
                        AddDeliveredCommand = new SimpleCommand<object, object>(OnCanAddDeliveredCommand, OnAddDeliveredCommand),
                        RemoveDeliveredCommand = new SimpleCommand<object, object>(OnCanRemoveDeliveredCommand, OnRemoveDeliveredCommand),
                    });
                    foreach (var sub in info.Products.Where(a => a.BundleLineId.HasValue && a.BundleLineId.Value == item.OrderLineId))
                    {
                        products.Add(new OpenOrderInfoProductViewModel
                        {
                            BundleLineId = sub.BundleLineId,
                            ProductOrderId = info.ProductOrderId,
                            OrderLineId = sub.OrderLineId,
                            ProductName = sub.Name,
                            Quantity = sub.Quantity,
                            IsDelivered = sub.IsDelivered,
                            DeliveredQuantity = sub.DeliveredQuantity,
                            IsUserDelivered = sub.IsDelivered,
                            UserDeliveredQuantity = sub.DeliveredQuantity,
                            Type = sub.Type,
                            PayType = sub.PayType,
                            DeliverCommand = new SimpleCommand<object, object>(OnCanMarkDeliveredCommand, OnMarkDeliveredCommand),
                            AddDeliveredCommand = new SimpleCommand<object, object>(OnCanAddDeliveredCommand, OnAddDeliveredCommand),
                            RemoveDeliveredCommand = new SimpleCommand<object, object>(OnCanRemoveDeliveredCommand, OnRemoveDeliveredCommand),
                        });
                    }
                }
                m.Products = products;
                return m;
            });
            // Refreshed even for an existing model, so reloading updates invoice, payment, status
            // and note in place.
            model.InvoiceId = info.InvoiceId;
            model.InvoiceStatus = info.InvoiceStatus;
            model.Outstanding = info.Outstanding;
            model.Status = info.Status;
            model.IsDelivered = info.IsDelivered;
            model.UserNote = info.UserNote;
            model.ResetCommands();
            // The Contains check keeps an order from appearing twice when it is created again or
            // refreshed.
            BindingOperations.AccessCollection(OPEN_ORDER_STORE, () =>
            {
                if(!OPEN_ORDER_STORE.Contains(model))
                {
                    OPEN_ORDER_STORE.Add(model);
                }
            }, true);
            return model;
        }

        /// <summary>
        /// Plays the new-order sound when notifications enable it; every exception is traced, not
        /// rethrown, so a sound failure cannot break order handling.
        /// </summary>
        private async Task TryNotifyOfNewOrderAsync()
        {
            try
            {
                // put it on the background thread
                await Task.Yield();

                // beep only once at a time
                if (await playLock.WaitAsync(TimeSpan.Zero))
                {
                    try
                    {
                        // check if notification are enabled
                        var config = ConfigurationService.GetConfiguration();
                        // Without a configuration no sound is played.
                        if (config == null) return;
                        if (config.Notifications?.NewOrderSoundEnabled ?? false)
                        {
                            // check if file exists
                            var sound = config.Notifications.NewOrderSoundFile;
                            if (string.IsNullOrWhiteSpace(sound))
                            {
                                // With no sound file configured, falls back to Alarm03.wav in the
                                // Windows Media folder.
                                sound = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Media"), "Alarm03.wav");
                            }
                            if (!string.IsNullOrWhiteSpace(sound) && File.Exists(sound))
                            {
                                // play the sound
                                using (var player = new SoundPlayer())
                                {
                                    player.SoundLocation = sound;
                                    // PlaySync blocks until playback ends, holding the semaphore
                                    // so overlapping notifications are skipped instead of
                                    // stacking.
                                    player.PlaySync();
                                }
                            }
                        }
                    }
                    catch 
                    {
                        throw;
                    }
                    finally
                    {
                        // Released in finally so a failed playback does not block later
                        // notifications.
                        playLock.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }

        /// <summary>
        /// Applies a server order event to the matching view model. An order not yet in the lookup
        /// is first fetched and created, then the event is applied to it. Errors are traced, not
        /// shown.
        /// </summary>
        protected override async void OnOrderEvent(object sender, OrderEventArgsBase e)
        {
            base.OnOrderEvent(sender, e);
            // push to background thread
            await Task.Yield();
            try
            {
                bool IsNew = false;
                if (!OPEN_ORDER_LOOKUP.TryGetValue(e.OrderId, out var model))
                {
                    var info = await CurrentService.ProductOrderOpenInfoGetAsync(e.OrderId);
                    // A null result or a ProductOrderId of 0 means there is no open order to show,
                    // so the event is ignored.
                    if (info == null) return;
                    if (info.ProductOrderId == 0) return;
                    model = CreateViewModel(info);
                    IsNew = true;
                }
                switch (e)
                {
                    case OrderInvoicePaymentEventArgs ipa:
                        model.Outstanding = ipa.Outstanding;
                        break;
                    case OrderInvoicedEventArgs ioa:
                        model.InvoiceId = ioa.InvoiceId;
                        break;
                    case OrderStatusChangeEventArgs osc:
                        model.Status = osc.NewStatus;
                        switch (osc.NewStatus)
                        {
                            case OrderStatus.CANCELED:
                            case OrderStatus.COMPLETED:
                                // The model still takes the new status, but is dropped from both
                                // stores.
                                RemoveOrder(osc.OrderId);
                                break;
                        }
                        break;
                    case OrderDeliveredArgs oda:
                        model.IsDelivered = oda.IsDelivered;
                        foreach (var state in oda.States)
                        {
                            // SingleOrDefault throws if two lines share an OrderLineId; that
                            // exception ends up in the trace handler below. States for unknown
                            // lines are skipped.
                            var product = model.Products.Where(pr => pr.OrderLineId == state.OrderLineId).SingleOrDefault();
                            if (product !=null)
                            {
                                product.DeliveredQuantity = state.DeliveredQuantity;
                                product.IsDelivered = state.IsDelivered;
                            }
                        }
                        break;
                    default:
                        break;
                }
                model.ResetCommands();
                // The sound plays only for orders first seen through an event, not for orders
                // loaded by EnumerateAsync.
                if (IsNew)
                {
                    await TryNotifyOfNewOrderAsync();
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }
        /// <summary>
        /// Removes open orders whose invoice arrives voided and refreshes all commands when user
        /// permissions change, since several can-execute checks depend on claims.
        /// </summary>
        protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
            await Task.Yield();
            switch (e)
            {
                case EntityEventArgs<Invoice> ie:
                    {
                        // Deferred query, so it is evaluated again for each order checked.
                        var voidedInvoices = ie.AddedItems.Where(invoice => invoice.IsVoided).Select(invoice => invoice.Id);
                        // A ConcurrentDictionary can be enumerated while RemoveOrder deletes
                        // entries from it.
                        foreach (var orderId in OPEN_ORDER_LOOKUP.Where(order => voidedInvoices.Any(id => order.Value.InvoiceId == id)).Select(order => order.Key))
                        {
                            RemoveOrder(orderId);
                        }
                        break;
                    }
                case EntityEventArgs<UserPermission> upe:
                    // update non void commands
                    foreach (var model in OPEN_ORDER_LOOKUP.Values.ToList())
                    {
                        model.ResetCommands();
                    }
                    break;
            }
        }

        public override object View => ViewModel.View;

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            // Needed before any background thread changes OPEN_ORDER_STORE through
            // AccessCollection.
            BindingOperations.EnableCollectionSynchronization(OPEN_ORDER_STORE, OPEN_ORDERS_LOCK);
            HeaderTemplate = "_ORDERS_MODULE_HEADER_TEMPLATE";
        }

        #region IViewModelLocator<OpenOrderInfoViewModel>
        public IList<OpenOrderInfoViewModel> ListSource => OPEN_ORDER_STORE;
        public IEnumerable<OpenOrderInfoViewModel> EnumerableSource => OPEN_ORDER_STORE;
        /// <summary>
        /// Returns null when the id is not in the lookup.
        /// </summary>
        public OpenOrderInfoViewModel TryGetViewModel(int itemId)
        {
            OPEN_ORDER_LOOKUP.TryGetValue(itemId, out OpenOrderInfoViewModel model);
            return model;
        }
        public IEnumerable<OpenOrderInfoViewModel> Get()
        {
            // Returns a snapshot copy, so callers can iterate while orders are added or removed.
            return OPEN_ORDER_LOOKUP.Values.ToList();
        }
        public Task EnumerateAsync() => EnumerateAsync(CancellationToken.None);
        /// <summary>
        /// Clears both stores, then loads every open order; CreateViewModel adds each to the lookup
        /// and the UI list as a side effect.
        /// </summary>
        public async Task EnumerateAsync(CancellationToken ct)
        {
            await ClearAsync(ct);
            var info = await CurrentService.ProductOrderOpenInfoGetAsync();
            var models = info.Select((o) => CreateViewModel(o)).ToList();
        }
        public Task ClearAsync() => ClearAsync(CancellationToken.None);
        /// <summary>
        /// Clears the lookup before the UI list; completes at once because both clears are
        /// synchronous.
        /// </summary>
        public Task ClearAsync(CancellationToken ct)
        {
            OPEN_ORDER_LOOKUP.Clear();
            BindingOperations.AccessCollection(OPEN_ORDER_STORE, () =>
            {
                OPEN_ORDER_STORE.Clear();
            }, true);
            return Task.CompletedTask;
        }
        #endregion
    }
}
