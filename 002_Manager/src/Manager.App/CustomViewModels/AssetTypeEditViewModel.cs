/*
 * A dialog for editing one asset type: its name and its list of assets, each of which can be bound
 * to an RFID card UID. Callers set Proxy to the list entry being edited, load with FromSource and
 * read back with ToSource after confirmation. OnImportsSatisfied attaches the Scan and Clear
 * commands to the imported asset list and points the message service at this dialog. The name is
 * checked case-insensitively against the other asset types. A scanned UID is rejected when another
 * asset or a user already has it. The CTS field is shared between the progress dialog's cancel
 * button and the dialog's own Cancel command.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using MahApps.Metro.Controls.Dialogs;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetTypeEditViewModel : DialogViewModelBase<Views.BaseDialog>, ISourceConverter<AssetType>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public AssetTypeEditViewModel(BaseDialog dialog, Manager.Views.AssetTypeEditView view) : base(dialog)
        {
            // The injected view becomes the dialog's content.
            dialog.Content = view;
        }

        [Import] public AssetListViewModel Model { get; protected set; }

        [Import] AssetTypesViewModel Parent { get; set; }

        [Import] private Services.LocalizationService LocalizationService { get; set; }

        [Import] Services.RFIDScannerService RFIDScannerService { get; set; }

        /// <summary>
        /// A NonShared import gives each dialog its own message service, whose ShellView is set to
        /// this dialog in OnImportsSatisfied.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)] Services.ManagerMessageService MessageService { get; set; }

        [Import] IUserMemberViewModelLocator UserLocator { get; set; }

        int id;

        public int Id { get { return id; } set { SetProperty(ref id, value); } }

        string name;
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Name { get { return name; } set { SetPropertyAndValidate(ref name, value); } }

        /// <summary>
        /// The Parent entry being edited. When adding it is null, so the `x != Proxy` filters
        /// exclude nothing.
        /// </summary>
        internal AssetTypeEditProxyViewModel Proxy { get; set; }

        public override bool IsValid
        {
            get
            {
                // The dialog counts as valid only when its own properties and the whole asset list
                // both validate.
                return base.IsValid && Model.IsValid;
            }
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            base.AfterValidatePropery(propertyName, value);
            if (propertyName == nameof(Name))
            {
                // The comparison ignores case, so "Laptops" clashes with an existing "laptops".
                // The entry being edited (Proxy) is skipped.
                if (Parent.Items.Where(x => x != Proxy).Any(x => string.Compare(x.Name, Name, true) == 0))
                {
                    var text = LocalizationService.Loc("VE_NAME_USED");
                    AddError(propertyName, text);
                }
            }
        }

        public void FromSource(AssetType source)
        {
            if (source == null)
                throw new System.ArgumentNullException(nameof(source));

            Id = source.Id;
            Name = source.Name;
            // Loading runs through the Name setter, which validates, so Proxy must already be set
            // for the duplicate check to skip this entry.
            Model.InitFrom(source.Assets.Select(x => new AssetViewModel(x)));
        }

        public AssetType ToSource()
        {
            var result = new AssetType();
            result.Id = Id;
            result.Name = Name;
            result.Assets.UnionWith(Model.Items.Select(x => x.ToSource()));
            return result;
        }

        public void OnImportsSatisfied()
        {
            // Property imports are only available after construction, so the commands are wired
            // here rather than in the constructor.
            Model.ScanCommand = new SimpleCommand<object, object>(OnCanScanCommand, OnScanCommand);
            Model.ClearCommand = new SimpleCommand<object, object>(OnCanClearCommand, OnClearCommand);

            // Messages from this view model are shown over the dialog rather than the main shell.
            MessageService.ShellView = ViewCore;
        }

        bool OnCanScanCommand(object param)
        {
            // Scanning is offered only when the reader is initialized and the parameter is an
            // asset row.
            if (!RFIDScannerService.IsInitialized)
                return false;
            return param is AssetViewModel;
        }

        async void OnScanCommand(object param)
        {
            if (param is AssetViewModel asset)
            {
                var promptScan = LocalizationService.Loc("PROMPT_SCAN_RFID_CARD");
                var text = LocalizationService.Loc("CANCEL");

                var error = LocalizationService.Loc("ERROR");
                // A cancelable progress dialog with a localized cancel button is shown while
                // waiting for a card.
                var controller = await MessageService.ShowProgressAsync(null, promptScan, true,
                    new MetroDialogSettings
                    {
                        AnimateHide = false,
                        AnimateShow = false,
                        ColorScheme = MetroDialogColorScheme.Inverted,
                        AffirmativeButtonText = text
                    });
                controller.SetIndeterminate();
               // A new token source is made for each scan and kept in a field, so both the
               // progress cancel button and OnCancelCommand can stop the read.
               CTS = new System.Threading.CancellationTokenSource();
                controller.Canceled += (sender, e) =>
                {
                    CTS.Cancel();
                };

                // The read result and any exception are captured first, so the progress dialog is
                // closed before any further message is shown.
                byte[] SCAN_ARRAY = null;
                System.Exception SCAN_EXCEPTION = null;
                try
                {
                    SCAN_ARRAY = await RFIDScannerService.ReadCurrentCardUIDAsync(CTS.Token);
                }
                catch (Exception e)
                {
                    SCAN_EXCEPTION = e;
                }
                finally
                {

                    // The progress dialog is closed in every case, including failure and cancel.
                    await controller.CloseAsync();
                }


                // A read exception is reported with its message, and the asset is left unchanged.
                if (SCAN_EXCEPTION != null)
                {
                    await MessageService.ShowErrorMessageAsync(SCAN_EXCEPTION.Message);
                    return;
                }

                // After a cancel from either source, any result is dropped without a message.
                if (controller.IsCanceled || CTS.IsCancellationRequested)
                    return;

                // A finished read that returned no data is reported as an unreadable card.
                if (SCAN_ARRAY == null)
                {
                    var err = LocalizationService.Loc("ERROR_COULD_NOT_READ_SMARTCARD");
                    await MessageService.ShowMessageAsync(null, err);
                    return;
                }

                // BitConverter.ToString gives upper-case hex pairs joined by hyphens; for example,
                // bytes 0x04, 0xA1 and 0x3F become "04-A1-3F".
                var cardUIDString = BitConverter.ToString(SCAN_ARRAY);

                // A UID counts as used when it matches, ignoring case, another row in this dialog,
                // any asset of another asset type (Proxy excluded), or a user found by
                // UserLocator. The single `|` means the user lookup runs even when an asset match
                // was already found.
                if ((Model.Items.Where(item => item != asset).Where(item => !string.IsNullOrWhiteSpace(item.SmartCardUID))
                    .Any(item => string.Compare(item.SmartCardUID, cardUIDString, true) == 0)
                    ||
                    Parent.Items.Where(proxy => proxy != Proxy).SelectMany(proxy => proxy.Items).Where(item => !string.IsNullOrWhiteSpace(item.SmartCardUID))
                    .Any(item => string.Compare(item.SmartCardUID, cardUIDString, true) == 0))
                    | UserLocator.UserBySmartCard(cardUIDString) != null)
                {
                    var err = LocalizationService.Loc("IDENTIFIER_ALREADY_USED");
                    // On a clash the asset keeps its previous UID.
                    await MessageService.ShowMessageAsync(null, err, ManagerMessageDialogStyle.Affirmative);          
                }
                else
                {
                    asset.SmartCardUID = cardUIDString;                
                }
            }
        }

        bool OnCanClearCommand(object param)
        {            
            // Clearing needs no reader, only an asset row.
            return param is AssetViewModel;
        }

        void OnClearCommand(object param)
        {
            if (param is AssetViewModel asset)
            {
                asset.SmartCardUID = null;                
            }
        }

        /// <summary>
        /// Null until the first scan, hence the null-conditional call in OnCancelCommand.
        /// </summary>
        System.Threading.CancellationTokenSource CTS;

        protected override void OnCancelCommand(object parameter)
        {
            base.OnCancelCommand(parameter);
            // Cancelling the dialog during a scan also aborts the pending card read.
            CTS?.Cancel();
        }
    }
}
