/*
 * Shows the current asset checkouts in a flyout and keeps the list up to date from entity events
 * until the flyout closes. StartAync sets up the flyout, fills the collection through
 * AddAssetCheckout, binds Return and double-click to the open-user command, and then waits on an
 * auto-reset event that OnFlyoutClosingFinished sets. After that wait it tears down the collection
 * and detaches the flyout. OnEntityEvent adds or removes rows, and the semaphore and collection
 * lock let those changes come from threads other than the UI thread.
 */
using Manager.ViewModels;
using Microsoft.VisualStudio.Threading;
using ServerService;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Manager.Modules
{
    /// <summary>
    /// Module monitoring current asset checkouts.
    /// </summary>
    [Export()]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AssetsMonitoringModule : ModuleBase
    {
        /// <summary>
        /// StartAync awaits this event and OnFlyoutClosingFinished sets it. Being auto-reset, one
        /// Set releases one waiting StartAync.
        /// </summary>
        private Microsoft.VisualStudio.Threading.AsyncAutoResetEvent WAIT_HANDLE = new Microsoft.VisualStudio.Threading.AsyncAutoResetEvent();
        private MahApps.Metro.Controls.Flyout flyout = null;
        /// <summary>
        /// Created lazily by Checkouts. Teardown sets it to null, so the next access builds a new
        /// collection with synchronization enabled again.
        /// </summary>
        private ObservableCollection<AssetCheckoutViewModel> checkouts;
        /// <summary>
        /// Registered with EnableCollectionSynchronization. WPF takes it when it reads the
        /// collection, and AccessCollection takes it for the writes below.
        /// </summary>
        private readonly object COLLECTION_LOCK = new object();
        /// <summary>
        /// Has a capacity of one, so only one Add or Remove runs at a time. In Remove this covers
        /// the snapshot query as well as the removal.
        /// </summary>
        private readonly SemaphoreSlim COLLECTION_ACCESS_LOCK = new SemaphoreSlim(1, 1);

        private AssetCheckoutViewModel selectedCheckout;
        private bool isBusy = false;
        /// <summary>
        /// Access to <see cref="AssetType"/> list view model.
        /// </summary>
        [Import()]
        public IViewModelLocatorList<AssetTypeViewModel> AssetTypeLocator { get; protected set; }
        /// <summary>
        /// Access to <see cref="User"/> view model.
        /// </summary>
        [Import()]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }
        /// <summary>
        /// Access to <see cref="Operator"/> view model.
        /// </summary>
        [Import()]
        private IViewModelLocator<IUserOperatorViewModel> OperatorLocator { get; set; }
        /// <summary>
        /// Access to the <see cref="SharedFunctionsModule"/>.
        /// </summary>
        [Import()]
        public SharedFunctionsModule UserHelper { get; set; }

        public bool IsBusy
        {
            get => isBusy; set => SetProperty(ref isBusy, value);
        }
        public ObservableCollection<AssetCheckoutViewModel> Checkouts
        {
            get
            {
                if (checkouts == null)
                {
                    checkouts = new ObservableCollection<AssetCheckoutViewModel>();
                    // Enable cross thread access to collection
                    BindingOperations.EnableCollectionSynchronization(checkouts, COLLECTION_LOCK);
                }
                return checkouts;
            }
        }
        public AssetCheckoutViewModel SelectedCheckout
        {
            get => selectedCheckout; set => SetProperty(ref selectedCheckout, value);
        }

        #region Open user flyout menu UI command
        private SkinInterfaces.IExecutionChangedAwareCommand openUserAssetsCommand;
        public SkinInterfaces.IExecutionChangedAwareCommand OpenUserAssetsCommand
        {
            get
            {
                if (openUserAssetsCommand == null)
                    openUserAssetsCommand = new SkinInterfaces.SimpleCommand<object, object>(OnCanOpenUserAssetsCommand, OnOpenUserAssetsCommand);
                return openUserAssetsCommand;
            }
        }
        /// <summary>
        /// CheckoutUser is null when the checkout's user id matched no member, so such rows cannot
        /// open the user menu.
        /// </summary>
        private bool OnCanOpenUserAssetsCommand(object param) => SelectedCheckout?.CheckoutUser != null;
        /// <summary>
        /// Closing the flyout first leads to ClosingFinished, which ends the wait in StartAync. The
        /// user id is read from the selection right after that.
        /// </summary>
        private async void OnOpenUserAssetsCommand(object param)
        {
            this.flyout.IsOpen = false;
            // Open user menu
            await this.UserHelper.UserAssetCheckOut(SelectedCheckout.CheckoutUser.Value);
        }
        #endregion
        #region Flyout events handling
        /// <summary>
        /// The null-conditional skips the Set call when the event field is null.
        /// </summary>
        private void OnFlyoutClosingFinished(object sender, RoutedEventArgs e) { WAIT_HANDLE?.Set(); }
        #endregion

        #region User context menu
        /// <summary>
        /// Expects the view to contain a DataGrid with this name. If it is missing or not a
        /// DataGrid, the cast yields null and the next line throws. Both gestures go through the
        /// command, so its CanExecute check applies to both.
        /// </summary>
        public void InitializeContextMenu(FrameworkElement view)
        {
            DataGrid container = view.FindName("_assets_grid_view") as DataGrid;
            container.InputBindings.Add(new KeyBinding(OpenUserAssetsCommand, Key.Return, ModifierKeys.None));
            container.InputBindings.Add(new MouseBinding(OpenUserAssetsCommand, new MouseGesture(MouseAction.LeftDoubleClick, ModifierKeys.None)));
        }
        #endregion
        /// <summary>
        /// Start the workflow.
        /// </summary>
        public async Task StartAync()
        {
            try
            {
                IsBusy = true;
                // Register flyout
                flyout = MainModule.RegisterFlyout();
                flyout.ClosingFinished += OnFlyoutClosingFinished;
                // Setup flyout menu
                flyout.Content = GetExportedValue<Manager.Views.AssetsMonitoringModuleMainView>();
                flyout.Header = LocUpper("HEADER_ASSET_CHECKOUTS");
                flyout.IsOpen = true;
                // The close command is always enabled and only hides the flyout. Teardown waits
                // until the close animation has finished and ClosingFinished has fired.
                flyout.CloseCommand = new SkinInterfaces.SimpleCommand<object, object>((o) => true, OnCloseCommand);
                // The view binds to this module's Checkouts, SelectedCheckout and IsBusy.
                flyout.DataContext = this;
                // Load current checkouts
                foreach (var c in await CurrentService.AssetCheckoutInfoGetAsync())
                    AddAssetCheckout(c);
                // Attach event handlers
                InitializeContextMenu(flyout.Content as System.Windows.FrameworkElement);
                // Cleared before the wait, so the busy state covers only setup and the initial
                // load.
                IsBusy = false;
                // Await close command invocation
                await WAIT_HANDLE.WaitAsync();
                // The collection is cleared and unregistered before the field is set to null. The
                // handler is removed at the end so that a later close of this flyout no longer
                // signals this module's event.
                checkouts.Clear();
                System.Windows.Data.BindingOperations.DisableCollectionSynchronization(checkouts);
                checkouts = null;
                flyout.DataContext = null;
                flyout.CloseCommand = null;
                flyout.Content = null;
                flyout.ClosingFinished -= OnFlyoutClosingFinished;
                flyout = null;
            }
            catch { throw; }
        }
        private void AddAssetCheckout(AssetCheckoutInfo checkout)
        {
            if (checkout == null)
                throw new ArgumentNullException(nameof(checkout));
            // Translate member information
            UserMemberViewModel user = UserLocator.EnumerableSource.Where(a => a.Id == checkout.UsedById).FirstOrDefault();
            // Resolves display values from the locators. A lookup with no match leaves its field
            // null. For example, a UsedById of 7 that matches no member gives a null CheckoutUser,
            // CheckoutUsername and CheckoutHost. The operator cast also yields null for an
            // operator that is not a UserOperatorViewModel.
            AssetCheckoutViewModel CHECKOUT_MODEL = new AssetCheckoutViewModel()
            {
                AssetId = checkout.AssetId,
                AssetTypeName = AssetTypeLocator.EnumerableSource.Where(a => a.Id == checkout.AssetTypeId).Select(a => a.Name).FirstOrDefault(),
                AssetNumber = checkout.Number,
                AssetTag = checkout.Tag,
                CheckoutUser = user?.Id,
                CheckoutUsername = user?.UserName,
                CheckoutOperator = OperatorLocator.EnumerableSource.Where(a => ((IUserViewModel)a).Id == checkout.CheckOutOperatorId).Select(a => (a as UserOperatorViewModel).UserName).FirstOrDefault(),
                CheckoutTime = checkout.CheckOutTime,
                CheckoutHost = user?.Host?.Name
            };
            // Synchronize access to collection between different threads
            COLLECTION_ACCESS_LOCK.Wait();
            try
            {
                // Passing true as the write flag runs the Add under COLLECTION_LOCK, the lock WPF
                // uses when reading.
                System.Windows.Data.BindingOperations.AccessCollection(Checkouts,
                    () => { Checkouts.Add(CHECKOUT_MODEL); }, true);
            }
            catch { throw; }
            finally { COLLECTION_ACCESS_LOCK.Release(); }
        }
        private void RemoveAssetCheckout(int assetId)
        {
            // Synchronize access to collection between different threads
            COLLECTION_ACCESS_LOCK.Wait();
            try
            {
                // Copies the matching rows into a list before removing, so the collection is not
                // changed while it is being enumerated. Every row with this asset id is removed,
                // since Add does not reject duplicates. If there are no matches, nothing changes.
                List<AssetCheckoutViewModel> CHECKOUT_MODELS = Checkouts.Where(RV => RV.AssetId == assetId).ToList();
                System.Windows.Data.BindingOperations.AccessCollection(Checkouts, () =>
                {
                    CHECKOUT_MODELS.ForEach(MODEL => Checkouts.Remove(MODEL));
                }, true);
            }
            catch { throw; }
            finally { COLLECTION_ACCESS_LOCK.Release(); }
        }
        private void OnCloseCommand(object param)
        {
            flyout.IsOpen = false;
        }
        /// <summary>
        /// Only AssetTransaction events change the list. Each added transaction that is active adds
        /// a row built from it and its Asset. Each inactive one removes all rows for its asset.
        /// Other entity types go only to the base handler.
        /// </summary>
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
            if (e is EntityEventArgs<AssetTransaction>)
                foreach (var a in e.AddedItems)
                {
                    // The 'as' cast yields null for any item that is not an AssetTransaction. The
                    // active branch also reads TRX.Asset, so that navigation property must be
                    // populated.
                    AssetTransaction TRX = a as AssetTransaction;
                    if (TRX.IsActive)
                        AddAssetCheckout(new AssetCheckoutInfo()
                        {
                            AssetId = TRX.AssetId,
                            AssetTypeId = TRX.AssetTypeId,
                            Number = TRX.Asset.Number,
                            Tag = TRX.Asset.Tag,
                            UsedById = TRX.UserId,
                            CheckOutOperatorId = TRX.CreatedById,
                            CheckOutTime = TRX.CreatedTime
                        });
                    else
                        RemoveAssetCheckout(TRX.AssetId);
                }
        }
    }
    /// <summary>
    /// A row of the checkout grid. Its properties are plain auto-properties, and the module adds
    /// and removes whole rows rather than editing existing ones.
    /// </summary>
    public class AssetCheckoutViewModel : SharedLib.PropertyChangedBase
    {
        public int AssetId { get; set; }
        public string AssetTypeName { get; set; }
        public int AssetNumber { get; set; }
        public string AssetTag { get; set; }
        public string CheckoutOperator { get; set; }
        public DateTime CheckoutTime { get; set; }
        /// <summary>
        /// Holds the matched member's id, or null when no member matched.
        /// OnCanOpenUserAssetsCommand checks this value.
        /// </summary>
        public int? CheckoutUser { get; set; }
        public string CheckoutUsername { get; set; }
        public string CheckoutHost { get; set; }
    }
}
