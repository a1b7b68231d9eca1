/*
 * Keeps an in-memory cache of view models for operators, product groups, products, stock levels,
 * payment methods, preset time sales (plain and money), registers, asset types and assistance
 * request types, and hands them out through the locator interfaces. For each kind, a dictionary
 * keyed by id finds a view model, and an observable collection holds the same view models for data
 * binding. When the service connection authenticates, every kind is fetched and loaded section by
 * section. For most kinds, entity events then add, refresh or remove single entries, and a
 * disconnect clears every cache. Lookups, entity events and the disconnect clear take the
 * DEFAULT_OP_LOCK object, which is also registered with WPF collection synchronization so the
 * bound collections can be changed off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using SharedLib.Dispatcher;
using SharedLib.ViewModels;

namespace Manager.Services
{
    /// <summary>
    /// Each Export attribute registers this class with the MEF composition container under one
    /// locator contract. A consumer importing, for example,
    /// IViewModelLocatorList&lt;ProductDisplayViewModel&gt; is handed this class and reads the
    /// product caches below.
    /// </summary>
    [Export(typeof(IViewModelLocator<ProductDisplayViewModel>))]
    [Export(typeof(IViewModelLocator<StockTransactionViewModel>))]
    [Export(typeof(IViewModelLocatorList<ProductDisplayViewModel>))]
    [Export(typeof(IViewModelLocatorList<StockTransactionViewModel>))]
    [Export(typeof(IViewModelLocator<IUserOperatorViewModel>))]
    [Export(typeof(IViewModelLocatorList<ProductGroupDisplayViewModel>))]
    [Export(typeof(IViewModelLocator<ProductGroupDisplayViewModel>))]
    [Export(typeof(IViewModelLocator<PaymentMethodViewModel>))]
    [Export(typeof(IViewModelLocatorList<PresetTimeSaleMoneyViewModel>))]
    [Export(typeof(IViewModelLocator<RegisterViewModel>))]
    [Export(typeof(IViewModelLocatorList<PresetTimeSaleViewModel>))]
    [Export(typeof(IViewModelLocatorList<AssetTypeViewModel>))]
    [Export(typeof(IViewModelLocatorList<AssistanceRequestTypeViewModel>))]
    public class EntityViewModelLocatorService : Modules.ModuleBase, IViewModelLocator<IUserOperatorViewModel>,
        IViewModelLocator<ProductGroupDisplayViewModel>,
        IViewModelLocator<RegisterViewModel>,
        IViewModelLocator<PaymentMethodViewModel>,
        IViewModelLocator<ProductDisplayViewModel>,
        IViewModelLocator<StockTransactionViewModel>,
        IViewModelLocatorList<ProductGroupDisplayViewModel>,
        IViewModelLocatorList<ProductDisplayViewModel>,
        IViewModelLocatorList<StockTransactionViewModel>,
        IViewModelLocatorList<PresetTimeSaleMoneyViewModel>,
        IViewModelLocator<PresetTimeSaleMoneyViewModel>,

        IViewModelLocatorList<PresetTimeSaleViewModel>,
        IViewModelLocator<PresetTimeSaleViewModel>,
        IViewModelLocatorList<AssetTypeViewModel>,
        IViewModelLocator<AssetTypeViewModel>,
        IViewModelLocatorList<AssistanceRequestTypeViewModel>,
        IViewModelLocator<AssistanceRequestTypeViewModel>
    {
        #region Users

        // Operators by id, each paired with the entity it was built from. It is replaced wholesale
        // on authentication and cleared on disconnect, and no entity event branch touches it, so
        // it changes only on those two paths.
        private Dictionary<int, KeyValuePair<UserOperator, IUserOperatorViewModel>> operatorStore = new Dictionary<int, KeyValuePair<UserOperator, IUserOperatorViewModel>>();
        // Holds the same operator view models as operatorStore, for binding. It is registered for
        // collection synchronization in OnImportsSatisfied so it can be filled from an async
        // continuation.
        private System.Collections.ObjectModel.ObservableCollection<IUserOperatorViewModel> operatorBindable = new System.Collections.ObjectModel.ObservableCollection<IUserOperatorViewModel>();

        // Returns the live observable collection, not a copy, so bound views see later additions
        // and the disconnect clear.
        IEnumerable<IUserOperatorViewModel> IViewModelLocator<IUserOperatorViewModel>.EnumerableSource
        {
            get { return operatorBindable; }
        }

        // Returns a snapshot array, so the caller can enumerate it while the live collection keeps
        // changing.
        IEnumerable<IUserOperatorViewModel> IViewModelLocator<IUserOperatorViewModel>.Get()
        {
            return operatorBindable.ToArray();
        }

        // Looks the id up in operatorStore under the shared lock. It returns null when the id is
        // not cached, which includes the time before authentication and after a disconnect.
        IUserOperatorViewModel IViewModelLocator<IUserOperatorViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {

                if (operatorStore.TryGetValue(itemId, out KeyValuePair<UserOperator, IUserOperatorViewModel> v))
                {
                    return v.Value;
                }
            }
            return null;
        }

        #endregion

        #region Product Groups
        // Product groups by id. Unlike products, an entity event for a cached group refreshes the
        // existing view model in place, so the bound item keeps its identity and its position in
        // the list.
        private Dictionary<int, KeyValuePair<ProductGroup, ProductGroupDisplayViewModel>> productGroupsStore = new Dictionary<int, KeyValuePair<ProductGroup, ProductGroupDisplayViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<ProductGroupDisplayViewModel> productGroupBindable = new System.Collections.ObjectModel.ObservableCollection<ProductGroupDisplayViewModel>();

        IEnumerable<ProductGroupDisplayViewModel> IViewModelLocator<ProductGroupDisplayViewModel>.EnumerableSource
        {
            get { return productGroupBindable; }
        }

        // The list form also exposes the live collection. Adding or removing through it changes
        // what bound views show but does not touch productGroupsStore.
        IList<ProductGroupDisplayViewModel> IViewModelLocatorList<ProductGroupDisplayViewModel>.ListSource
        {
            get { return productGroupBindable; }
        }

        // A miss in productGroupsStore yields null rather than an exception, the same as every
        // other TryGetViewModel in this class.
        ProductGroupDisplayViewModel IViewModelLocator<ProductGroupDisplayViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (productGroupsStore.TryGetValue(itemId, out KeyValuePair<ProductGroup, ProductGroupDisplayViewModel> vm))
                {
                    return vm.Value;
                }
            }
            return null;
        }

        // Copies the live collection into a new list while holding the lock, so the result does
        // not change under the caller.
        IEnumerable<ProductGroupDisplayViewModel> IViewModelLocator<ProductGroupDisplayViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return new List<ProductGroupDisplayViewModel>(productGroupBindable);
            }
        }
        #endregion

        #region ProductBase
        // Products by id. An entity event for a cached product drops the old view model and
        // appends a fresh one instead of updating it, so the product moves to the end of
        // productBaseBindable.
        private Dictionary<int, KeyValuePair<ProductBase, ProductDisplayViewModel>> productBaseStore = new Dictionary<int, KeyValuePair<ProductBase, ProductDisplayViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<ProductDisplayViewModel> productBaseBindable = new System.Collections.ObjectModel.ObservableCollection<ProductDisplayViewModel>();

        IEnumerable<ProductDisplayViewModel> IViewModelLocator<ProductDisplayViewModel>.EnumerableSource
        {
            get { return productBaseBindable; }
        }

        IList<ProductDisplayViewModel> IViewModelLocatorList<ProductDisplayViewModel>.ListSource
        {
            get { return productBaseBindable; }
        }

        // Because entity events replace product view models, a reference returned earlier may no
        // longer be the one held in the cache.
        ProductDisplayViewModel IViewModelLocator<ProductDisplayViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (productBaseStore.TryGetValue(itemId, out KeyValuePair<ProductBase, ProductDisplayViewModel> vm))
                {
                    return vm.Value;
                }
            }
            return null;
        }

        // The array is taken under the lock, so later entity events do not affect it.
        IEnumerable<ProductDisplayViewModel> IViewModelLocator<ProductDisplayViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return productBaseBindable.ToArray();
            }
        }


        #endregion

        #region Stock Levels

        // Stock entries are keyed by ProductId, not by the transaction's own id, so at most one
        // transaction per product is cached. For example, if the service returned two transactions
        // for product 7, ToDictionary would throw on the duplicate key and the whole stock section
        // would be skipped.
        private Dictionary<int, KeyValuePair<StockTransaction, StockTransactionViewModel>> stockLevelsStore = new Dictionary<int, KeyValuePair<StockTransaction, StockTransactionViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<StockTransactionViewModel> stockLevelsBindable = new System.Collections.ObjectModel.ObservableCollection<StockTransactionViewModel>();


        #endregion
        IEnumerable<ViewModels.StockTransactionViewModel> IViewModelLocator<ViewModels.StockTransactionViewModel>.EnumerableSource
        {
            get { return stockLevelsBindable; }
        }

        IList<StockTransactionViewModel> IViewModelLocatorList<StockTransactionViewModel>.ListSource
        {
            get { return stockLevelsBindable; }
        }

        // The itemId here is a product id, because stockLevelsStore is keyed by ProductId.
        StockTransactionViewModel IViewModelLocator<StockTransactionViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (stockLevelsStore.TryGetValue(itemId, out KeyValuePair<StockTransaction, StockTransactionViewModel> vm))
                {
                    return vm.Value;
                }
            }
            return null;
        }
        IEnumerable<ViewModels.StockTransactionViewModel> IViewModelLocator<ViewModels.StockTransactionViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return stockLevelsBindable.ToArray();
            }
        }
        #region Payment Method
        // Payment methods by id. The two localized entries added during authentication go only
        // into paymentMethodBindable, so TryGetViewModel never finds them, while Get and
        // EnumerableSource include them.
        private Dictionary<int, KeyValuePair<PaymentMethod, PaymentMethodViewModel>> paymentMethodStore = new Dictionary<int, KeyValuePair<PaymentMethod, PaymentMethodViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<PaymentMethodViewModel> paymentMethodBindable = new System.Collections.ObjectModel.ObservableCollection<PaymentMethodViewModel>();

        IEnumerable<PaymentMethodViewModel> IViewModelLocator<PaymentMethodViewModel>.EnumerableSource
        {
            get { return paymentMethodBindable; }
        }

        PaymentMethodViewModel IViewModelLocator<PaymentMethodViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (paymentMethodStore.TryGetValue(itemId, out KeyValuePair<PaymentMethod, PaymentMethodViewModel> vm))
                {
                    return vm.Value;
                }
            }
            return null;
        }

        IEnumerable<PaymentMethodViewModel> IViewModelLocator<PaymentMethodViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return new List<PaymentMethodViewModel>(paymentMethodBindable);
            }
        }
        #endregion

        #region Preset Time Sales
        // Preset time sales map the id straight to the view model, with no entity kept beside it.
        // Refreshes go through FromSource on the cached view model.
        private Dictionary<int, PresetTimeSaleViewModel> presetTimeStore = new Dictionary<int, PresetTimeSaleViewModel>();
        private System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleViewModel> presetTimeBindable = new System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleViewModel>();


        #endregion

        #region Preset Time Live Money
        // Uses the same id-to-view-model layout as presetTimeStore, but for the money variant.
        private Dictionary<int, PresetTimeSaleMoneyViewModel> presetTimeMoneyStore = new Dictionary<int, PresetTimeSaleMoneyViewModel>();
        private System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleMoneyViewModel> presetTimeMoneyBindable = new System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleMoneyViewModel>();




        IEnumerable<PresetTimeSaleMoneyViewModel> IViewModelLocator<PresetTimeSaleMoneyViewModel>.EnumerableSource
        {
            get { return presetTimeMoneyBindable; }
        }

        IList<PresetTimeSaleMoneyViewModel> IViewModelLocatorList<PresetTimeSaleMoneyViewModel>.ListSource
        {
            get { return presetTimeMoneyBindable; }
        }

        // Returns the stored view model directly, because this store holds no entity/view model
        // pair.
        PresetTimeSaleMoneyViewModel IViewModelLocator<PresetTimeSaleMoneyViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (presetTimeMoneyStore.TryGetValue(itemId, out PresetTimeSaleMoneyViewModel vm))
                {
                    return vm;
                }
            }
            return null;
        }

        IEnumerable<PresetTimeSaleMoneyViewModel> IViewModelLocator<PresetTimeSaleMoneyViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return presetTimeMoneyBindable.ToArray();
            }
        }
        #endregion

        #region Register
        // Registers by id, each paired with its entity. Entity events refresh a cached register in
        // place through FromSource.
        private Dictionary<int, KeyValuePair<Register, RegisterViewModel>> registerStore = new Dictionary<int, KeyValuePair<Register, RegisterViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<RegisterViewModel> registerBindable = new System.Collections.ObjectModel.ObservableCollection<RegisterViewModel>();


        IEnumerable<RegisterViewModel> IViewModelLocator<RegisterViewModel>.EnumerableSource
        {
            get { return registerBindable; }
        }

        RegisterViewModel IViewModelLocator<RegisterViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (registerStore.TryGetValue(itemId, out KeyValuePair<Register, RegisterViewModel> vm))
                {
                    return vm.Value;
                }
            }

            return null;
        }

        IEnumerable<RegisterViewModel> IViewModelLocator<RegisterViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return new List<RegisterViewModel>(registerBindable);
            }
        }
        #endregion

        // These preset time sale locator members read presetTimeStore and presetTimeBindable,
        // which are declared in the Preset Time Sales region above.
        IEnumerable<PresetTimeSaleViewModel> IViewModelLocator<PresetTimeSaleViewModel>.EnumerableSource
        {
            get { return presetTimeBindable; }
        }

        IList<PresetTimeSaleViewModel> IViewModelLocatorList<PresetTimeSaleViewModel>.ListSource
        {
            get { return presetTimeBindable; }
        }

        PresetTimeSaleViewModel IViewModelLocator<PresetTimeSaleViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (presetTimeStore.TryGetValue(itemId, out PresetTimeSaleViewModel vm))
                {
                    return vm;
                }
            }
            return null;
        }

        IEnumerable<PresetTimeSaleViewModel> IViewModelLocator<PresetTimeSaleViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return presetTimeBindable.ToArray();
            }
        }

        #region Asset Types
        // Asset types by id, each paired with its entity. Entity events refresh a cached type in
        // place, as they do for registers and groups.
        private Dictionary<int, KeyValuePair<AssetType, AssetTypeViewModel>> assetTypeStore = new Dictionary<int, KeyValuePair<AssetType, AssetTypeViewModel>>();
        private System.Collections.ObjectModel.ObservableCollection<AssetTypeViewModel> assetTypeBindable = new System.Collections.ObjectModel.ObservableCollection<AssetTypeViewModel>();


        IEnumerable<AssetTypeViewModel> IViewModelLocator<AssetTypeViewModel>.EnumerableSource
        {
            get { return assetTypeBindable; }
        }

        IList<AssetTypeViewModel> IViewModelLocatorList<AssetTypeViewModel>.ListSource
        {
            get { return assetTypeBindable; }
        }

        AssetTypeViewModel IViewModelLocator<AssetTypeViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (assetTypeStore.TryGetValue(itemId, out KeyValuePair<AssetType, AssetTypeViewModel> vm))
                {
                    return vm.Value;
                }
            }

            return null;
        }

        IEnumerable<AssetTypeViewModel> IViewModelLocator<AssetTypeViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return new List<AssetTypeViewModel>(assetTypeBindable);
            }
        }
        #endregion



        #region AssistanceRequestType

        // Assistance request types are cached against the web API model rather than a DAL entity.
        // Entity events convert incoming entities into that model before storing them.
        private Dictionary<int, KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel>> assistanceRequestTypeStore =
                                                                                  new Dictionary<int, KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel>>();
        // This bound collection is filled both by the authentication load and by entity events.
        private System.Collections.ObjectModel.ObservableCollection<AssistanceRequestTypeViewModel> assistanceRequestTypeBindable =
                                                                                                      new System.Collections.ObjectModel.ObservableCollection<AssistanceRequestTypeViewModel>();


        IEnumerable<AssistanceRequestTypeViewModel> IViewModelLocator<AssistanceRequestTypeViewModel>.EnumerableSource
        {
            get { return assistanceRequestTypeBindable; }
        }

        IList<AssistanceRequestTypeViewModel> IViewModelLocatorList<AssistanceRequestTypeViewModel>.ListSource
        {
            get { return assistanceRequestTypeBindable; }
        }

        AssistanceRequestTypeViewModel IViewModelLocator<AssistanceRequestTypeViewModel>.TryGetViewModel(int itemId)
        {
            lock (DEFAULT_OP_LOCK)
            {
                if (assistanceRequestTypeStore.TryGetValue(itemId, out KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel> vm))
                {
                    return vm.Value;
                }
            }

            return null;
        }

        IEnumerable<AssistanceRequestTypeViewModel> IViewModelLocator<AssistanceRequestTypeViewModel>.Get()
        {
            lock (DEFAULT_OP_LOCK)
            {
                return new List<AssistanceRequestTypeViewModel>(assistanceRequestTypeBindable);
            }
        }
        #endregion

        // This Id is set on the synthetic no-refund payment method built during authentication.
        // The custom entry built next to it keeps the default Id instead.
        const int NO_REFUND_ID = -999;
        // Runs after MEF has supplied the imports. Each bound collection is registered with
        // DEFAULT_OP_LOCK, so WPF takes that lock when it reads the collection, and
        // AccessCollection calls elsewhere in this class run under the same lock. The registration
        // is what lets the authentication load and entity events change these collections from a
        // thread other than the UI thread.
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            // Enable all Collection Synchronization
            BindingOperations.EnableCollectionSynchronization(operatorBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(productGroupBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(productBaseBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(paymentMethodBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(presetTimeBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(presetTimeMoneyBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(registerBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(assetTypeBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(assistanceRequestTypeBindable, DEFAULT_OP_LOCK);
            BindingOperations.EnableCollectionSynchronization(stockLevelsBindable, DEFAULT_OP_LOCK);
        }



        // Loads every kind from the service after authentication, using one try block per kind, so
        // a failure for one kind is traced and the other kinds still load. Each block replaces its
        // store with a new dictionary and then appends to its bound collection. The bound
        // collection is not cleared here; the code relies on the disconnect handler having emptied
        // it. Because the method is async void, the caller resumes at the first await, and the
        // calls then run one after another.
        protected override async void OnCurrentServiceAuthenticated(object sender, AuthEventArgs e)
        {
            base.OnCurrentServiceAuthenticated(sender, e);

            try
            {
                var ops = await CurrentService.UserOperatorGetAsync();
                // ToDictionary builds the whole map before the assignment. If it throws, for
                // example when two operators share an id, operatorStore keeps its previous content
                // and this section adds nothing to the bound collection.
                operatorStore = ops.ToDictionary(entity => entity.Id, value => new KeyValuePair<UserOperator, IUserOperatorViewModel>(value, new UserOperatorViewModel(value)));
                // Each add runs through AccessCollection with write access, which takes the lock
                // registered for operatorBindable. The ToList copy is there so that the List
                // ForEach method can be used.
                operatorStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(operatorBindable, () => { operatorBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var pgs = await CurrentService.ProductGroupGetAsync();
                productGroupsStore = pgs.ToDictionary(entity => entity.Id, value => new KeyValuePair<ProductGroup, ProductGroupDisplayViewModel>(value, new ProductGroupDisplayViewModel(value)));
                productGroupsStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(productGroupBindable, () => { productGroupBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var pbs = await CurrentService.ProductGetBasicAsync();
                // Products come from the basic product call. The view models built here are the
                // ones that product entity events later replace one at a time.
                productBaseStore = pbs.ToDictionary(entity => entity.Id, value => new KeyValuePair<ProductBase, ProductDisplayViewModel>(value, new ProductDisplayViewModel(value)));
                productBaseStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(productBaseBindable, () => { productBaseBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var stocks = await CurrentService.StockGetAsync();
                // The dictionary is keyed by ProductId so that TryGetViewModel and stock entity
                // events find an entry by product.
                stockLevelsStore = stocks.ToDictionary(entity => entity.ProductId, value => new KeyValuePair<StockTransaction, StockTransactionViewModel>(value, new StockTransactionViewModel(value)));
                stockLevelsStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(stockLevelsBindable, () => { stockLevelsBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var pms = await CurrentService.PaymentMethodGetAsync();
                paymentMethodStore = pms.ToDictionary(entity => entity.Id, value => new KeyValuePair<PaymentMethod, PaymentMethodViewModel>(value, new PaymentMethodViewModel(value)));
                paymentMethodStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(paymentMethodBindable, () => { paymentMethodBindable.Add(m); }, true));
                #region Custom
                // After the service's methods, two extra entries are appended: a localized custom
                // method and a no-refund method. Both use DisplayOrder int.MaxValue, so an
                // ascending sort on display order puts no real method after them. If the service
                // call above throws, neither extra entry is added.
                var Custom = Loc("CUSTOM");
                paymentMethodBindable.Add(new PaymentMethodViewModel(new PaymentMethod { IsManager = true, IsEnabled = true, Name = Custom, DisplayOrder = int.MaxValue }));
                #endregion
                #region NoRefund
                // This entry carries NO_REFUND_ID as its Id; apart from that and its name, it is
                // built like the custom entry above.
                var NoRefund = Loc("REFUND_TYPE_NONE");
                paymentMethodBindable.Add(new PaymentMethodViewModel(new PaymentMethod { Id = NO_REFUND_ID, IsManager = true, IsEnabled = true, Name = NoRefund, DisplayOrder = int.MaxValue }));
                #endregion
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var presetTimeMoney = await CurrentService.PresetTimeSaleMoneyGetAsync();
                // The money presets store the view model alone, so the value selector builds the
                // view model directly and no pair is needed.
                presetTimeMoneyStore = presetTimeMoney.ToDictionary(entity => entity.Id, model => new PresetTimeSaleMoneyViewModel(model));
                presetTimeMoneyStore.Values.ToList().ForEach(m => BindingOperations.AccessCollection(presetTimeMoneyBindable, () => { presetTimeMoneyBindable.Add(m); }, true));

            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var presetTime = await CurrentService.PresetTimeSaleGetAsync();
                presetTimeStore = presetTime.ToDictionary(entity => entity.Id, model => new PresetTimeSaleViewModel(model));
                presetTimeStore.Values.ToList().ForEach(m => BindingOperations.AccessCollection(presetTimeBindable, () => { presetTimeBindable.Add(m); }, true));

            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var _registers = await CurrentService.RegisterGetAsync();
                registerStore = _registers.ToDictionary(entity => entity.Id, value => new KeyValuePair<Register, RegisterViewModel>(value, new RegisterViewModel(value)));
                registerStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(registerBindable, () => { registerBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

            try
            {
                var _assetTypes = await CurrentService.AssetTypeGetAsync();
                assetTypeStore = _assetTypes.ToDictionary(entity => entity.Id, value => new KeyValuePair<AssetType, AssetTypeViewModel>(value, new AssetTypeViewModel(value)));
                assetTypeStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(assetTypeBindable, () => { assetTypeBindable.Add(m); }, true));
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
            try
            {
                // This is the only load that goes through a filtered call; its result wraps the
                // items in Data, which the next step enumerates.
                var _assistanceRequestTypes = await CurrentService.AssistanceRequestTypesGetAsync(new Welvinex.Web.Api.Models.AssistanceRequestTypeFilter { Pagination = new Welvinex.Web.Api.Models.ModelFilterPagination { Limit = -1 } });
                // The view model is filled by copying Id, Title, IsDeleted and DisplayOrder from
                // the model. The entity event handler copies the same four fields, so a new field
                // has to be added in both places.
                assistanceRequestTypeStore = _assistanceRequestTypes.Data.ToDictionary(entity => entity.Id, value => new KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel>(value, new AssistanceRequestTypeViewModel
                {
                    Id = value.Id,
                    Title = value.Title,
                    IsDeleted = value.IsDeleted,
                    DisplayOrder = value.DisplayOrder
                }));
                assistanceRequestTypeStore.Values.Select(x => x.Value).ToList().ForEach(m => BindingOperations.AccessCollection(assistanceRequestTypeBindable, () => { assistanceRequestTypeBindable.Add(m); }, true));

            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

        }
        // On a disconnect, every store and bound collection is emptied. Lookups then return null
        // and bound lists go blank until the next authentication load refills them. A connect
        // event does nothing here beyond the base handler.
        protected override void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            try
            {
                base.OnServiceConnectionStateChanged(sender, e);

                if (!e.IsConnected)
                {
                    // locking everything to clear cache when service is disconnected
                    lock (DEFAULT_OP_LOCK)
                    {
                        // Each store is cleared before its bound collection, all inside the outer
                        // lock. The lock statement is re-entrant, so AccessCollection taking the
                        // registered lock again on the same thread does not block.
                        operatorStore.Clear();
                        BindingOperations.AccessCollection(operatorBindable, () => { operatorBindable.Clear(); }, true);

                        productGroupsStore.Clear();
                        BindingOperations.AccessCollection(productGroupBindable, () => { productGroupBindable.Clear(); }, true);

                        productBaseStore.Clear();
                        BindingOperations.AccessCollection(productBaseBindable, () => { productBaseBindable.Clear(); }, true);

                        stockLevelsStore.Clear();
                        BindingOperations.AccessCollection(productBaseBindable, () => { stockLevelsBindable.Clear(); }, true);

                        paymentMethodStore.Clear();
                        BindingOperations.AccessCollection(paymentMethodBindable, () => { paymentMethodBindable.Clear(); }, true);

                        presetTimeStore.Clear();
                        BindingOperations.AccessCollection(presetTimeBindable, () => { presetTimeBindable.Clear(); }, true);

                        presetTimeMoneyStore.Clear();
                        BindingOperations.AccessCollection(presetTimeMoneyBindable, () => { presetTimeMoneyBindable.Clear(); }, true);

                        registerStore.Clear();
                        BindingOperations.AccessCollection(registerBindable, () => { registerBindable.Clear(); }, true);

                        assetTypeStore.Clear();
                        BindingOperations.AccessCollection(assetTypeBindable, () => { assetTypeBindable.Clear(); }, true);

                        assistanceRequestTypeStore.Clear();
                        BindingOperations.AccessCollection(assistanceRequestTypeBindable, () =>
                        {
                            assistanceRequestTypeBindable.Clear();
                        }, true);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }

        }

        // Applies entity change events to the caches, with one branch per entity type and all work
        // done under the shared lock. For most types, an added item updates the cached view model
        // or creates, stores and appends a new one. A removed item drops both the store entry and
        // the bound item, and ids that are not cached are ignored. Any exception is traced rather
        // than rethrown.
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            try
            {
                base.OnEntityEvent(sender, e);

                // IsSubclassOf is true only for types derived from ProductBase, so this branch
                // takes any product subtype, and OfType filters the items to products.
                if (e.EntityType.IsSubclassOf(typeof(ProductBase)))
                {
                    var adds = e.AddedItems.OfType<ProductBase>();
                    var removes = e.RemovedItems.OfType<ProductBase>();

                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in adds)
                        {
                            // An added product always replaces its cache entry: the old view model
                            // is removed from the bound list, the entry is removed, and a fresh
                            // view model is appended. For example, if product 12 is cached at
                            // index 0 and arrives again, it ends up as a new view model at the end
                            // of the list.
                            if (productBaseStore.TryGetValue(item.Id, out KeyValuePair<ProductBase, ProductDisplayViewModel> vm))
                            {
                                productBaseBindable.Remove(vm.Value);
                            }
                            // Remove does nothing for an uncached id, and it clears any existing
                            // key, so the Add that follows never meets a duplicate.
                            productBaseStore.Remove(item.Id);
                            var value = new ProductDisplayViewModel(item);
                            productBaseStore.Add(item.Id, new KeyValuePair<ProductBase, ProductDisplayViewModel>(item, value));
                            productBaseBindable.Add(value);
                        }
                        // Removals run after additions, so an id listed in both ends up removed.
                        foreach (var item in removes)
                        {
                            if (productBaseStore.TryGetValue(item.Id, out KeyValuePair<ProductBase, ProductDisplayViewModel> vm))
                            {
                                productBaseStore.Remove(item.Id);
                                productBaseBindable.Remove(vm.Value);
                            }
                        }
                    }

                    return;
                }
                if (e is EntityEventArgs<ProductGroup> pe)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe.AddedItems)
                        {
                            // A cached group keeps its view model, which re-reads the new entity
                            // through FromSource. The stored KeyValuePair is not replaced, so its
                            // Key still holds the entity the entry was created with.
                            if (productGroupsStore.TryGetValue(item.Id, out KeyValuePair<ProductGroup, ProductGroupDisplayViewModel> vm))
                            {
                                vm.Value.FromSource(item);
                            }
                            else
                            {
                                var value = new ProductGroupDisplayViewModel(item);
                                productGroupsStore.Add(item.Id, new KeyValuePair<ProductGroup, ProductGroupDisplayViewModel>(item, value));
                                productGroupBindable.Add(value);
                            }
                        }

                        foreach (var item in pe.RemovedItems)
                        {
                            if (productGroupsStore.TryGetValue(item.Id, out KeyValuePair<ProductGroup, ProductGroupDisplayViewModel> vm))
                            {
                                productGroupsStore.Remove(item.Id);
                                productGroupBindable.Remove(vm.Value);
                            }
                        }
                    }
                    return;
                }

                // Money presets use the same update-or-create pattern as groups, but the view
                // model is stored directly.
                if (e is EntityEventArgs<PresetTimeSaleMoney> pe2)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe2.AddedItems)
                        {
                            if (presetTimeMoneyStore.TryGetValue(item.Id, out PresetTimeSaleMoneyViewModel vm))
                            {
                                vm.FromSource(item);
                            }
                            else
                            {
                                vm = new PresetTimeSaleMoneyViewModel(item);
                                presetTimeMoneyStore.Add(item.Id, vm);
                                presetTimeMoneyBindable.Add(vm);
                            }
                        }

                        foreach (var item in pe2.RemovedItems)
                        {
                            if (presetTimeMoneyStore.TryGetValue(item.Id, out PresetTimeSaleMoneyViewModel vm))
                            {
                                presetTimeMoneyStore.Remove(item.Id);
                                presetTimeMoneyBindable.Remove(vm);
                            }
                        }
                    }

                    return;
                }

                if (e is EntityEventArgs<PresetTimeSale> pe3)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe3.AddedItems)
                        {
                            if (presetTimeStore.TryGetValue(item.Id, out PresetTimeSaleViewModel vm))
                            {
                                vm.FromSource(item);
                            }
                            else
                            {
                                vm = new PresetTimeSaleViewModel(item);
                                presetTimeStore.Add(item.Id, vm);
                                presetTimeBindable.Add(vm);
                            }
                        }

                        foreach (var item in pe3.RemovedItems)
                        {
                            if (presetTimeStore.TryGetValue(item.Id, out PresetTimeSaleViewModel vm))
                            {
                                presetTimeStore.Remove(item.Id);
                                presetTimeBindable.Remove(vm);
                            }
                        }
                    }

                    return;
                }

                if (e is EntityEventArgs<Register> pe4)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe4.AddedItems)
                        {
                            if (registerStore.TryGetValue(item.Id, out KeyValuePair<Register, RegisterViewModel> vm))
                            {
                                vm.Value.FromSource(item);
                            }
                            else
                            {
                                var value = new RegisterViewModel(item);
                                registerStore.Add(item.Id, new KeyValuePair<Register, RegisterViewModel>(item, value));
                                registerBindable.Add(value);
                            }
                        }

                        foreach (var item in pe4.RemovedItems)
                        {
                            if (registerStore.TryGetValue(item.Id, out KeyValuePair<Register, RegisterViewModel> vm))
                            {
                                registerStore.Remove(item.Id);
                                registerBindable.Remove(vm.Value);
                            }
                        }
                    }

                    return;
                }

                if (e is EntityEventArgs<AssetType> pe5)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe5.AddedItems)
                        {
                            if (assetTypeStore.TryGetValue(item.Id, out KeyValuePair<AssetType, AssetTypeViewModel> vm))
                            {
                                vm.Value.FromSource(item);
                            }
                            else
                            {
                                var value = new AssetTypeViewModel(item);
                                assetTypeStore.Add(item.Id, new KeyValuePair<AssetType, AssetTypeViewModel>(item, value));
                                assetTypeBindable.Add(value);
                            }
                        }

                        foreach (var item in pe5.RemovedItems)
                        {
                            if (assetTypeStore.TryGetValue(item.Id, out KeyValuePair<AssetType, AssetTypeViewModel> vm))
                            {
                                assetTypeStore.Remove(item.Id);
                                assetTypeBindable.Remove(vm.Value);
                            }
                        }
                    }

                    return;
                }


                // Only methods from the service or from these events are in paymentMethodStore, so
                // removals here cannot reach the custom or no-refund entries.
                if (e is EntityEventArgs<PaymentMethod> pe6)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in pe6.AddedItems)
                        {
                            if (paymentMethodStore.TryGetValue(item.Id, out KeyValuePair<PaymentMethod, PaymentMethodViewModel> vm))
                            {
                                vm.Value.FromSource(item);
                            }
                            else
                            {
                                var value = new PaymentMethodViewModel(item);
                                paymentMethodStore.Add(item.Id, new KeyValuePair<PaymentMethod, PaymentMethodViewModel>(item, value));
                                paymentMethodBindable.Add(value);
                            }
                        }

                        foreach (var item in pe6.RemovedItems)
                        {
                            if (paymentMethodStore.TryGetValue(item.Id, out KeyValuePair<PaymentMethod, PaymentMethodViewModel> vm))
                            {
                                paymentMethodStore.Remove(item.Id);
                                paymentMethodBindable.Remove(vm.Value);
                            }
                        }
                    }

                    return;
                }

                // Stock events use the products' replace pattern, keyed by ProductId. For example,
                // with a transaction cached for product 7, a new one for product 7 removes the old
                // view model and appends a new one, so the list keeps one entry per product.
                if (e is EntityEventArgs<StockTransaction>)
                {
                    var adds = e.AddedItems.OfType<StockTransaction>();
                    var removes = e.RemovedItems.OfType<StockTransaction>();

                    lock (DEFAULT_OP_LOCK)
                    {
                        foreach (var item in adds)
                        {
                            if (stockLevelsStore.TryGetValue(item.ProductId, out KeyValuePair<StockTransaction, StockTransactionViewModel> vm))
                            {
                                stockLevelsBindable.Remove(vm.Value);
                            }
                            stockLevelsStore.Remove(item.ProductId);
                            var value = new StockTransactionViewModel(item);
                            stockLevelsStore.Add(item.ProductId, new KeyValuePair<StockTransaction, StockTransactionViewModel>(item, value));
                            stockLevelsBindable.Add(value);
                        }
                        foreach (var item in removes)
                        {
                            if (stockLevelsStore.TryGetValue(item.ProductId, out KeyValuePair<StockTransaction, StockTransactionViewModel> vm))
                            {
                                stockLevelsStore.Remove(item.ProductId);
                                stockLevelsBindable.Remove(vm.Value);
                            }
                        }
                    }
                }

                // Each entity is first mapped to the API model, so the store holds the same type
                // it holds after the authentication load.
                if(e is EntityEventArgs<AssistanceRequestType> pe7)
                {
                    lock (DEFAULT_OP_LOCK)
                    {
                     
                        foreach (var item in pe7.AddedItems)
                        {
                            var mapped = new Welvinex.Web.Api.Models.AssistanceRequestTypeModel
                            {
                                Id = item.Id,
                                Title = item.Title,
                                IsDeleted = item.IsDeleted,
                                DisplayOrder = item.DisplayOrder
                            };
                            // A cached entry has its four fields set on the existing view model.
                            // The stored pair keeps the model from when the entry was first added.
                            if (assistanceRequestTypeStore.TryGetValue(mapped.Id, out KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel> vm))
                            {
                                vm.Value.Id = mapped.Id;
                                vm.Value.Title = mapped.Title;
                                vm.Value.IsDeleted = mapped.IsDeleted;
                                vm.Value.DisplayOrder = mapped.DisplayOrder;
                            }
                            else
                            {
                                var value = new AssistanceRequestTypeViewModel
                                {
                                    Id = mapped.Id,
                                    Title = mapped.Title,
                                    IsDeleted = mapped.IsDeleted,
                                    DisplayOrder = mapped.DisplayOrder
                                };
                                assistanceRequestTypeStore.Add(mapped.Id, new KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel>(mapped, value));
                                assistanceRequestTypeBindable.Add(value);
                            }
                        }

                        // Removals are matched by entity id, which is the same key the mapped
                        // model used when the entry was added.
                        foreach (var item in pe7.RemovedItems)
                        {
                            if (assistanceRequestTypeStore.TryGetValue(item.Id, out KeyValuePair<Welvinex.Web.Api.Models.AssistanceRequestTypeModel, AssistanceRequestTypeViewModel> vm))
                            {
                                assistanceRequestTypeStore.Remove(item.Id);
                                assistanceRequestTypeBindable.Remove(vm.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while applying an event is traced. Changes already made for that event
                // before the failure stay applied.
                TraceException(ex);
            }
        }

    }
}
