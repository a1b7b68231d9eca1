/*
 * Fills the receipt printer settings page. Enumerate reloads the printers and copies the saved
 * printer options into the bindable properties: the cash drawer command, the receipt flags and the
 * receipt counts. GetConfiguration then packs those properties, together with the selected
 * printer, into a printer-specific config. A command also launches an external receipt editor.
 */
using System.ComponentModel.Composition;
using Manager.Views;
using POSDeviceService;
using SharedLib.Configuration;
using System.Linq;
using System.Diagnostics;
using System;
using SkinInterfaces;

namespace Manager.ViewModels
{
    public class PosPrinterDeviceViewModel : DeviceViewModel
    {
        /// <summary>
        /// Process.Start gets this bare file name, so Windows resolves it against the working
        /// directory and the search path.
        /// </summary>
        private const string RECEIPT_EDITOR = "ReceiptEditor.exe";

        private string openCashDrawerCommand;
        private bool enableReceiptPrint;
        private bool enableDepositReceipt;
        private int? receiptCount;
        private int? depositReceiptCount;

        [ImportingConstructor]
        public PosPrinterDeviceViewModel(POSPrinterDeviceView view) : base(view)
        {
            DeviceType = POSDeviceType.Printer;
        }

        private IExecutionChangedAwareCommand openReceiptEditorCommand;

        public IExecutionChangedAwareCommand OpenReceiptEditorCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (openReceiptEditorCommand == null)
                {
                    openReceiptEditorCommand = new SimpleCommand<object, object>(OnCanOpenReceiptEditorCommand, OnOpenReceiptEditorCommand);
                }
                return openReceiptEditorCommand;
            }
        }

        /// <summary>
        /// Always returns true, so the editor command can always run.
        /// </summary>
        private bool OnCanOpenReceiptEditorCommand(object param)
        {
            return true;
        }

        private void OnOpenReceiptEditorCommand(object param)
        {
            try
            {
                // Any exception from starting the process is caught and discarded, so the command
                // returns normally whether or not the editor opened.
                Process.Start(RECEIPT_EDITOR);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the icon resource name that should be used for the button.
        /// </summary>
        public override string IconResource => "appbar_printer";

        public string OpenCashDrawerCommand
        {
            get { return this.openCashDrawerCommand; }
            // Unlike the other printer properties, this one runs validation when it is set.
            set { SetPropertyAndValidate(ref this.openCashDrawerCommand, value); }
        }

        public bool EnableReceiptPrint
        {
            get { return this.enableReceiptPrint; }
            set { SetProperty(ref this.enableReceiptPrint, value); }
        }

        public bool EnableDepositReceiptPrint
        {
            get { return this.enableDepositReceipt; }
            set { SetProperty(ref this.enableDepositReceipt, value); }
        }

        public int? DepositReceiptCount
        {
            get { return this.depositReceiptCount; }
            set { SetProperty(ref this.depositReceiptCount, value); }
        }

        public int? ReceiptCount
        {
            get { return this.receiptCount; }
            set { SetProperty(ref this.receiptCount, value); }
        }

        public override void Enumerate()
        {
            Items = DeviceManager.Get(POSDeviceType.Printer).ToList();

            var cfg = ConfigurationService?.Current?.Devices?.Printer;
            var currentPrinterName = cfg?.Name;
            OpenCashDrawerCommand = cfg?.OpenCashDrawerCommand;
            // With no saved printer config, receipt printing defaults to on and deposit receipts
            // default to off.
            EnableReceiptPrint = cfg?.ReceiptPrintEnabled ?? true;
            EnableDepositReceiptPrint = cfg?.DepositReceiptEnabled ?? false;
            // Counts stay null when the config or the value is absent.
            ReceiptCount = cfg?.ReceiptCount;
            DepositReceiptCount = cfg?.DepositReceiptCount;
            if (!string.IsNullOrWhiteSpace(currentPrinterName))
            {
                // If no listed device has the saved name, FirstOrDefault returns null and nothing
                // is selected.
                SelectedItem = Items.Where(device => device.Name == currentPrinterName).FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
            }
        }

        /// <summary>
        /// Overrides the base version without checking HasEnumerated. It always returns a
        /// POSDevicePrinterConfig built from this view model's properties and the selected device.
        /// With no selection, Name and Provider are null.
        /// </summary>
        public override POSDeviceConfig GetConfiguration()
        {
            return new POSDevicePrinterConfig
            {
                ReceiptPrintEnabled = EnableReceiptPrint,
                OpenCashDrawerCommand = OpenCashDrawerCommand,
                DepositReceiptEnabled = EnableDepositReceiptPrint,
                DepositReceiptCount = DepositReceiptCount,
                ReceiptCount = ReceiptCount,
                Name = SelectedItem?.Name,
                Provider = SelectedItem?.DiscoveryService?.GetType().FullName
            };
        }
    }
}
