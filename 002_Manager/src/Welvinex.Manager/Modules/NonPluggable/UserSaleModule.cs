/*
 * Runs one sale dialog, for a single user or a group of users, and waits until the order is
 * accepted or the dialog is closed. A Start overload primes the order model and calls Initialize.
 * Initialize sets receipt defaults, hooks the barcode scanner, shows the dialog and awaits the
 * module's single completion source. OnImportsSatisfied wires the order-accepted and close
 * commands to that source with true and false. Because the source completes once and is never
 * replaced, an instance serves one sale, which matches its non-shared creation policy.
 */
using Manager.Controls;
using Manager.ViewModels;
using MahApps.Metro.Controls.Dialogs;
using POSDeviceService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using Manager.Services;
using System.Windows.Input;
using ServerService;
using System.Windows.Controls;

namespace Manager.Modules
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserSaleModule : ModuleBase
    {
        /// <summary>
        /// Completed by whichever command runs first; TrySetResult makes the later one a no-op.
        /// </summary>
        private readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        UserProductOrderViewModel Model { get; set; }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        ManagerDialog Dialog { get; set; }


        [Import]
        IViewModelLocator<ProductDisplayViewModel> ProductLocator { get; set; }

        [Import]
        POSDeviceManagerService DeviceService { get; set; }

        public async Task Start(int userId)
        {
            Model.SelectUser(userId);
            Model.Products.UpdateStockAlerts();

            await Initialize();
        }
        /// <summary>
        /// Multi-user mode: userGroup must be non-null since its Id is read, and the first user
        /// becomes selected, or none for an empty list.
        /// </summary>
        public async Task Start(int? hostGroup, UserGroupViewModel userGroup, IEnumerable<MultiUserSaleViewModel> users)
        {
            Model.MultipleUsersMode = true;
            Model.MultipleUsersHostGroup = hostGroup;
            Model.MultipleUsersUserGroup = userGroup;
            Model.MultipleUsersUserGroupId = userGroup.Id;
            Model.Users = new System.Collections.ObjectModel.ObservableCollection<MultiUserSaleViewModel>();

            foreach (var u in users)
                Model.Users.Add(u);

            Model.SelectedUser = users.FirstOrDefault();

            Model.Products.UpdateStockAlerts();

            await Initialize();
        }

        public async Task Initialize()
        {
            var BARCODE_SCANNER = DeviceService.BarcodeScanner;

            try
            {
                Dialog.Padding = new Thickness(0);

                Model.SetDefaultPaymentMethod();

                // With a configured printer, users without the CanChangePrintReceipts claim always
                // get receipts on, and others start from the printer config. Without a printer,
                // receipts stay on and HasReceiptPrinter is false.
                var receiptPrintConfig = ConfigurationService.GetConfiguration().Devices?.Printer;

                if (receiptPrintConfig?.Name != null)
                {
                    if (!this.HasClaim(ServerService.WelvinexClaimTypes.CanChangePrintReceipts))
                    {
                        Model.PrintReceipts = true;
                        Model.PrintReciptsEnableByDefault = true;
                    }
                    else
                    {
                        Model.PrintReceipts = receiptPrintConfig.ReceiptPrintEnabled;
                        Model.PrintReciptsEnableByDefault = receiptPrintConfig.ReceiptPrintEnabled;
                    }

                    Model.HasReceiptPrinter = true;
                }

                else
                {
                    Model.PrintReceipts = true;
                    Model.PrintReciptsEnableByDefault = true;
                    Model.HasReceiptPrinter = false;
                }

                // Lets the cash drawer button re-check whether it can run now that the printer
                // state is set.
                Model.OpenCashDrawerCommand?.RaiseCanExecuteChanged();

                if (BARCODE_SCANNER != null)
                {
                    // Subscribed only for the dialog's lifetime; the outer finally unsubscribes
                    // even if showing or waiting throws.
                    BARCODE_SCANNER.ScanDataEvent += OnBarcodeScanned;
                }

                await MessageService.ShowMetroDialogAsync(Dialog);
                Keyboard.Focus(Model.ViewCore);


                try
                {
                    // Resumes when tcs completes; the inner finally hides the dialog whether the
                    // wait completed or threw.
                    await Dialog.WaitForCloseAsync(tcs);
                }
                finally
                {
                    await MessageService.HideMetroDialogAsync(Dialog);
                }
            }
            catch
            {

                throw;
            }
            finally
            {
                if (BARCODE_SCANNER != null)
                {
                    BARCODE_SCANNER.ScanDataEvent -= OnBarcodeScanned;
                }
            }
        }

        /// <summary>
        /// This is an async void event handler, so every error is caught and traced here instead of
        /// escaping. SingleOrDefault throws when two products match the scanned code, which lands
        /// in the catch and adds nothing; no match also adds nothing.
        /// </summary>
        private async void OnBarcodeScanned(object sender, ScannerDataEventArgs e)
        {
            try
            {
                var product = ProductLocator.EnumerableSource.Where(item => e.Match(item.Barcode, true)).SingleOrDefault();

                if (product != null)
                {
                    await Model.CreateOrUpdateOrderLine(product.Id, e.RawData);
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Accept completes the sale with true; close completes it with false.
            Model.OrderAcceptedCommand = new SimpleCommand<object, object>(
                param => true,
                param =>
                {
                    tcs.TrySetResult(true);
                });

            Dialog.CloseCommand = new SimpleCommand<object, object>(
                param => true,
                param =>
                {
                    tcs.TrySetResult(false);
                });

            Dialog.Title = Loc("SALE");
            // Fixed margins with stretch alignment make the dialog fill the window except 128
            // units left and right and 64 top and bottom; show and hide animations are off.
            Dialog.Margin = new Thickness(128, 64, 128, 64);
            Dialog.DialogSettings.AnimateShow = false;
            Dialog.DialogSettings.AnimateHide = false;

            Dialog.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            Dialog.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            Dialog.Content = Model.View;
        }
    }
}
