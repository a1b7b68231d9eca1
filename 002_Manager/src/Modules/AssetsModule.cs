/*
 * Runs an asset check-out dialog for one user and collects assets by RFID scan. Start builds the
 * dialog, routes scanner events to this module, loads asset info into the view model, then waits
 * on a TaskCompletionSource that the Accept and Cancel commands complete. Each scan looks up an
 * asset by card UID, rejects disabled or already checked-out assets, and adds the asset id to the
 * model. On accept, the collected ids are checked out; any exception inside the main block is
 * shown through the message service, and the scanner handler is unlocked in a finally block.
 */
using Welvinex.DAL.Entities;
using CoreLib;
using Manager.Controls;
using Manager.Services;
using Manager.ViewModels;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Manager.Modules
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetsModule : ModuleBase, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public AssetsModule()
        {
        }

        [Import]
        public AssetCheckOutViewModel Model { get; protected set; }
        [Import]
        public IViewModelLocatorList<AssetTypeViewModel> AssetTypeLocator { get; protected set; }

        /// <summary>
        /// Replaced at each Start before the dialog is shown. The commands complete it with true
        /// for accept and false for cancel; TrySetResult ignores any later clicks once it is set.
        /// </summary>
        private TaskCompletionSource<bool> tcs;

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            Model.CancelCommand = new SimpleCommand<object, object>
            (
                p => true,
                p => tcs.TrySetResult(false)
            );
            // Accept is only enabled once at least one scanned asset has been added.
            Model.AcceptCommand = new SimpleCommand<object, object>
            (
                p => Model.AddedAssets.Count > 0,
                p => tcs.TrySetResult(true)
            );
        }

        /// <summary>
        /// Has a single slot. WaitAsync with a zero timeout returns false at once while another
        /// scan is in progress, so overlapping scans are dropped, not queued.
        /// </summary>
        private readonly SemaphoreSlim SCAN_LOCK = new SemaphoreSlim(1, 1);

        protected override async void OnRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            base.OnRFIDScannerServiceScan(sender, e);
            // Scans already handled by the base handler are skipped.
            if (e.IsHandled) { return; }
            if (await SCAN_LOCK.WaitAsync(TimeSpan.Zero))
            {
                try
                {
                    // Only the first asset matching the card UID is used. If nothing matches, the
                    // event stays unhandled.
                    Asset asset = (await CurrentService.AssetGetAsync(Filter.CreateSingle("SmartCardUID", e.UIDString, Op.Equal))).FirstOrDefault();
                    if (asset != null)
                    {
                        // The scan is marked handled as soon as an asset matches, even if it is
                        // then rejected below.
                        e.IsHandled = true;
                        if (!asset.IsEnabled)
                        {
                            string MESSAGE = Loc("WARNING_ASSET_IS_DISABLED");
                            // Invoke runs the call on the UI thread and returns its Task, which is
                            // then awaited here.
                            await Application.Current.Dispatcher.Invoke(() => MessageService.ShowWarningMessageAsync(MESSAGE));
                            return;
                        }

                        //Find transaction
                        var FILTER = new FilterSet()
                        {
                            new Filter("AssetId", asset.Id, Op.Equal),
                            new Filter("IsActive", true, Op.Equal),
                        };
                        // Any active transaction for the asset blocks it, whichever user holds it.
                        var TRANSACTION = (await CurrentService.AssetTransactionGetAsync(FILTER)).FirstOrDefault();
                        if (TRANSACTION != null)
                        {
                            //Asset already checked out
                            string MESSAGE = Loc("WARNING_ASSET_CHECKED_OUT_BY_ANOTHER_USER");
                            await Application.Current.Dispatcher.Invoke(() => MessageService.ShowWarningMessageAsync(MESSAGE));
                            return;
                        }

                        if(Model.SelectedAssetTypeId != asset.AssetTypeId)
                        {
                            Model.SelectedAssetTypeId = asset.AssetTypeId;
                        }

                        // A rescanned asset is added again; duplicates are removed by Distinct at
                        // check-out.
                        Model.AddedAssets.Add(asset.Id);
                        Model.DispatcherRefresh();
                        Model.ResetCommands();
                    }
                }
                catch(Exception ex)
                {
                    await Application.Current.Dispatcher.Invoke(() => MessageService.ShowExceptionMessageAsync(ex));
                }
                finally
                {
                    // The lock is released in finally, so early returns and exceptions still let
                    // the next scan through.
                    SCAN_LOCK.Release();
                }
            }
        }

        public async Task Start(IUserMemberViewModel user, ManagerMessageService messageService) 
        {
            Model.User = user ?? throw new ArgumentNullException(nameof(user));
            MessageService = messageService ?? throw new ArgumentNullException(nameof(messageService));

            // The dialog is a WPF control, so it is created on the dispatcher thread.
            var DIALOG = await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                return new ManagerDialog()
                {
                    Content = Model.View,
                    CloseCommand = Model.CancelCommand,
                    Title = Loc("ASSET_CHECK_OUT"),
                };
            });
            DIALOG.DialogSettings.AnimateShow = false;
            DIALOG.DialogSettings.AnimateHide = false;

            try
            {
                //Take scans
                RFIDScannerService.LockHandler(OnRFIDScannerServiceScan);
                // Created before the dialog is shown, so a command can't complete an earlier
                // session's source.
                tcs = new TaskCompletionSource<bool>();

                //Show dialog
                await Application.Current.Dispatcher.Invoke(() => MessageService.ShowMetroDialogAsync(DIALOG));

                //Get assets to check
                var assets = (await CurrentService.AssetInfoGetAsync()).Select(info =>
                {
                    return new AssetInfoViewModel()
                    {
                        AssetId = info.AssetId,
                        AssetTypeName = AssetTypeLocator.TryGetViewModel(info.AssetTypeId)?.Name,
                        Number = info.Number,
                        UsedById = info.UsedById,
                        Tag = info.Tag,
                        IsEnabled = info.IsEnabled,
                        AssetTypeId = info.AssetTypeId,
                    };
                });
                // The projection is deferred and runs when InitFrom enumerates it.
                Model.InitFrom(assets);

                //Wait for dialog to close
                var close = false;
                Exception ERROR = null;
                try
                {
                    // The result is true when accept completed the source and false when cancel
                    // did.
                    close = await DIALOG.WaitForCloseAsync(tcs);
                }
                catch(Exception ex)
                {
                    ERROR = ex;
                }

                // Any error from waiting is held until the dialog is hidden. It is then rethrown
                // with its original stack trace.
                await Application.Current.Dispatcher.Invoke(() => MessageService.HideMetroDialogAsync(DIALOG));

                if(ERROR != null) { ExceptionDispatchInfo.Capture(ERROR).Throw(); }

                //Check out assets
                if(close)
                {
                    IProgressDialogController progress = await messageService.ShowWorkingAsync();

                    ERROR = null;
                    try
                    {
                        // Ids are deduplicated first, so added ids 5, 7, 5 produce check-outs for
                        // 5 and 7 only.
                        await Model.AddedAssets.Distinct().Select(assetId => CurrentService.AssetCheckOutAsync(assetId, user.Id)).ForEachAsync(1, async t => await t);
                    }
                    catch(Exception ex)
                    {
                        ERROR = ex;
                    }

                    // The progress dialog is closed before any captured error is rethrown, so it
                    // is not left open on failure.
                    await progress.CloseAsync();

                    if (ERROR != null) { ExceptionDispatchInfo.Capture(ERROR).Throw(); }
                }
            }
            catch(Exception ex)
            {
                // Also shows the errors rethrown above after the dialogs were closed.
                await MessageService.ShowExceptionMessageAsync(ex);
            }
            finally
            {
                // Pairs with LockHandler above. It runs whether the dialog was accepted, cancelled
                // or failed.
                RFIDScannerService.UnlockHandler();
            }
        }
    }
}
