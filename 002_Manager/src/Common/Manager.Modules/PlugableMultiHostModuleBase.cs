/*
 * Keeps a live list of host view models for a manager module: it loads them from the current
 * service on enumeration and keeps them current from host, host-property and host-group events.
 * Each view model sits both in a dictionary keyed by host id and in an observable collection the
 * UI binds to, and both are guarded by DEFAULT_OP_LOCK. Property dictionaries from the service are
 * copied onto a view model key by key in OnBaseViewModelUpdate, after which derived classes get
 * hook calls. Derived classes supply view-model creation and the current selection; SwitchinModule
 * is a separate base whose switch hooks are empty.
 */
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.ViewModels;
using ServerService;
using SharedLib;
using SharedLib.Configuration;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;

namespace Manager.Modules
{
    /// <summary>
    /// Marks this abstract generic base so MEF catalogs skip it as a part; only concrete derived
    /// modules are composed.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class PlugableMultiHostModuleBase<THost> : PlugableInitEnumerator, IHostViewModelExposer where THost : IManagerHostViewModel
    {
        #region Инжекты

        /// <summary>
        /// Filled in by MEF composition when the part is composed, not through a constructor.
        /// </summary>
        [Import(typeof(IUserViewModelLocator))]
        IUserViewModelLocator UserLocator { get; set; }

        #endregion

        #region Абстрактные члены

        /// <summary>
        /// Each selection flag and selection helper below enumerates this again, so an
        /// implementation should be cheap to enumerate repeatedly.
        /// </summary>
        protected abstract IEnumerable<THost> SelectedItems { get; }

        protected abstract THost SelectedItem { get; }

        /// <summary>
        /// May return null; Add then caches nothing, calls no hook and returns null, and
        /// enumeration skips property updates for that host.
        /// </summary>
        protected abstract THost CreateHostViewModel(Welvinex.DAL.Entities.Host hostInfo);

        #endregion

        #region Переменные

        Dictionary<int, THost> viewModelsCache;

        /// <summary>
        /// Кеширующий словарь. Ключ = Id компьютер, Значение = Хостовый viewmodel 
        /// </summary>
        protected Dictionary<int, THost> ViewModelCache
        {
            // Double-checked creation: the outer null test avoids taking the lock on every read,
            // and the inner test stops two threads that both saw null from creating two
            // dictionaries.
            get
            {
                if (viewModelsCache == null)
                    lock (DEFAULT_OP_LOCK)
                        if (viewModelsCache == null)
                            viewModelsCache = new Dictionary<int, THost>();

                return viewModelsCache;
            }
        }

        ObservableCollection<THost> items;

        protected ObservableCollection<THost> Items
        {
            get
            {
                if (items == null)
                    lock (DEFAULT_OP_LOCK)
                        if (items == null)
                        {
                            items = new ObservableCollection<THost>();
                            // Registers DEFAULT_OP_LOCK with WPF binding, so the UI takes the same
                            // lock when it reads the collection; writes elsewhere go through
                            // BindingOperations.AccessCollection for the same reason.
                            BindingOperations.EnableCollectionSynchronization(items, DEFAULT_OP_LOCK);
                        }

                return items;
            }
        }

        Dictionary<int, Welvinex.DAL.Entities.HostGroup> hostGroups;

        protected Dictionary<int, Welvinex.DAL.Entities.HostGroup> HostGroups
        {
            get
            {
                if (hostGroups == null)
                    lock (DEFAULT_OP_LOCK)
                        if (hostGroups == null)
                            hostGroups = new Dictionary<int, Welvinex.DAL.Entities.HostGroup>();

                return hostGroups;
            }

            // Replaced wholesale by OnEnumerate with a dictionary built from the service's group
            // list.
            set
            {
                hostGroups = value;
            }
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Флаг, показывающий что среди выбранных хостов есть подключенные.
        /// </summary>
        protected bool IsConnectedSelected { get => GetConnectedFromSelection().Count() > 0; }

        /// <summary>
        /// Флаг, показывающий что среди выбранных хостов есть не подключенные.
        /// </summary>
        protected bool IsDisconnectedSelected { get => GetDisconnectedFromSelection().Count() > 0; }

        /// <summary>
        /// Флаг, показывающий что какие-либо хосты выбраны.
        /// </summary>
        protected bool IsItemsSelected { get => SelectedItems.Count() > 0; }
        #endregion

        #region Методы

        /// <summary>
        /// Handles only host-group entity events and lets the base class see every event first.
        /// Added and Updated are treated alike: the group is stored or overwritten by id, and every
        /// cached host in it gets the new name.
        /// </summary>
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);

            switch (e)
            {
                case EntityEventArgs<HostGroup> hg:

                    switch (hg.Type)
                    {
                        case EntityEventType.Added:
                        case EntityEventType.Updated:

                            foreach (var hostGroup in hg.AddedItems)
                            {
                                // Storing the group here lets later property updates resolve the
                                // group name for hosts that move into it.
                                HostGroups[hostGroup.Id] = hostGroup;
                                var group = Enumerable.Empty<THost>();
                                // The matching view models are copied to a list under the lock, so
                                // setting GroupName runs outside the lock and never enumerates the
                                // dictionary while another thread changes it.
                                lock (DEFAULT_OP_LOCK)
                                    group = ViewModelCache.Values.Where(x => x.HostGroupId == hostGroup.Id).ToList();
                                foreach (var vm in group)
                                {
                                    vm.GroupName = hostGroup.Name;
                                }
                            }

                            break;

                        case EntityEventType.Removed:

                            // Hosts that belonged to a removed group lose both their group id and
                            // their group name.
                            foreach (var hostGroup in hg.RemovedItems)
                            {
                                var group = Enumerable.Empty<THost>();
                                lock (DEFAULT_OP_LOCK)
                                    group = ViewModelCache.Values.Where(x => x.HostGroupId == hostGroup.Id).ToList();
                                foreach (var vm in group)
                                {
                                    vm.HostGroupId = null;
                                    vm.GroupName = null;
                                }
                            }

                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Events for hosts not in the cache are ignored, but the completion hook still runs for
        /// them.
        /// </summary>
        protected override void OnHostPropertiesChange(object sender, HostPropertiesChangedEventArgs e)
        {
            var viewModel = TryGet(e.HostId);
            if (viewModel != null)
                OnBaseViewModelUpdate(viewModel, e.Properties);

            OnHostPropertiesEventProcessCompleted(e);
        }

        /// <summary>
        /// Dispatches on the event type; ParametersArray[0] carries the host entity for CreateHost,
        /// and ParametersArray[1] carries the property dictionary for Connect and
        /// PropertiesChanged.
        /// </summary>
        protected override void OnHostEvent(object sender, HostIdEventArgs e)
        {
            if (e.Type == HostEventType.CreateHost)
            {
                var host = e.ParametersArray[0] as Welvinex.DAL.Entities.Host;
                Add(host);
            }

            else if (e.Type == HostEventType.DestroyHost)
            {
                Remove(e.HostId);
            }

            else if (e.Type == HostEventType.Connect)
            {
                var vm = TryGet(e.HostId);
                if (vm != null)
                {
                    var hostProperies = e.ParametersArray[1] as IDictionary<HostPropertyType, object>;
                    vm.IsConnected = true;
                    OnBaseViewModelUpdate(vm, hostProperies);
                }
            }

            else if (e.Type == HostEventType.Disconnect)
            {
                var vm = TryGet(e.HostId);
                if (vm != null)
                {
                    // On disconnect, maintenance mode is reset to false and security to true
                    // without asking the service for values.
                    vm.IsConnected = false;

                    vm.IsMaintenanceMode = false;
                    vm.IsSecurityEnabled = true;
                }
            }

            else if (e.Type == HostEventType.PropertiesChanged)
            {
                var vm = TryGet(e.HostId);
                if (vm != null)
                {
                    var hostProperies = e.ParametersArray[1] as IDictionary<HostPropertyType, object>;
                    OnBaseViewModelUpdate(vm, hostProperies);
                }
            }

            else if (e.Type == HostEventType.HostStateParametersChanged)
            {
                var vm = TryGet(e.HostId);
                if (vm != null)
                {
                    // This event carries no properties, so the current set is fetched from the
                    // service for this host.
                    var hostProperies = CurrentService.HostGetProperties(e.HostId);
                    OnBaseViewModelUpdate(vm, hostProperies);
                }
            }

            else if (e.Type == HostEventType.Deleted)
            {
                // Deleted and UnDeleted only take effect when the cached view model derives from
                // HostViewModelBase.
                if (TryGet(e.HostId) is HostViewModelBase viewModel)
                    viewModel.IsDeleted = true;
            }

            else if (e.Type == HostEventType.UnDeleted)
            {
                if (TryGet(e.HostId) is HostViewModelBase hostViewModel)
                    hostViewModel.IsDeleted = false;
            }

            // Runs for every event, including unhandled types and hosts that are not cached.
            OnHostEventProcessCompleted(e);
        }

        /// <summary>
        /// Builds a view model for the entity and registers it. Dictionary.Add throws
        /// ArgumentException if a view model with the same host id is already cached.
        /// </summary>
        protected THost Add(Welvinex.DAL.Entities.Host entity)
        {
            var viewModel = CreateHostViewModel(entity);
            if (viewModel != null)
            {
                // The cache and the bound collection change under one lock, so a reader holding
                // the lock sees the host in both or in neither.
                lock (DEFAULT_OP_LOCK)
                {
                    ViewModelCache.Add(entity.Id, viewModel);
                    BindingOperations.AccessCollection(Items, () =>
                    {
                        Items.Add(viewModel);
                    }, true);
                }

                // The hook runs after the lock is released, so derived code can take its time or
                // lock again without holding up other threads.
                OnBaseViewModelAdded(viewModel);
            }
            return viewModel;
        }

        /// <summary>
        /// Removing an id that is not cached changes nothing and calls no hook.
        /// </summary>
        protected void Remove(int entityId)
        {
            var viewModel = default(THost);

            lock (DEFAULT_OP_LOCK)
            {
                // TryGet takes DEFAULT_OP_LOCK again; Monitor locks are re-entrant on the same
                // thread, so this nesting does not block.
                viewModel = TryGet(entityId);

                ViewModelCache.Remove(entityId);
                if (viewModel != null)
                    BindingOperations.AccessCollection(Items, () => Items.Remove(viewModel), true);
            }

            if (viewModel != null)
                OnBaseViewModelRemoved(viewModel);
        }

        /// <summary>
        /// Returns default(THost), null for reference types, when the id is not cached.
        /// </summary>
        protected THost TryGet(int entityId)
        {
            var host = default(THost);
            lock (DEFAULT_OP_LOCK)
                ViewModelCache.TryGetValue(entityId, out host);

            return host;
        }

        /// <summary>
        /// ToList gives the caller a snapshot, so later changes to Items do not alter the result.
        /// </summary>
        protected IEnumerable<THost> GetConnected() => Items.Where(x => x.IsConnected).ToList();

        protected IEnumerable<THost> GetDisconnected() => Items.Where(x => !x.IsConnected).ToList();

        /// <summary>
        /// Получить список выбранных подключенных хостов.
        /// </summary>
        protected IEnumerable<THost> GetConnectedFromSelection() => SelectedItems.Where(x => x.IsConnected).ToList();

        /// <summary>
        /// Получить список выбранных отключенных хостов.
        /// </summary>
        protected IEnumerable<THost> GetDisconnectedFromSelection() => SelectedItems.Where(x => !x.IsConnected).ToList();

        protected IEnumerable<THost> GetSelected() => SelectedItems.ToList();

        /// <summary>
        /// Applies only the keys present in the dictionary; absent keys leave the current value. A
        /// null for an int or bool key becomes 0 or false, nullable int keys are unboxed directly,
        /// and string or object keys use 'as', so a wrong type yields null. A boxed value of
        /// another type under an int or bool key throws InvalidCastException.
        /// </summary>
        private void OnBaseViewModelUpdate(THost viewModel, IDictionary<HostPropertyType, object> properties)
        {
            if (properties.ContainsKey(HostPropertyType.Id))
                viewModel.Id = properties[HostPropertyType.Id] != null ? (int)properties[HostPropertyType.Id] : 0;

            if (properties.ContainsKey(HostPropertyType.DispatcherId))
                viewModel.DispatcherId = (int?)properties[HostPropertyType.DispatcherId];

            if (properties.ContainsKey(HostPropertyType.Number))
                viewModel.Number = properties[HostPropertyType.Number] != null ? (int)properties[HostPropertyType.Number] : 0;

            // If the id names a group missing from HostGroups, GroupName keeps its old value; a
            // null id clears the name.
            if (properties.ContainsKey(HostPropertyType.HostGroupId))
            {
                var hostGroupId = (int?)properties[HostPropertyType.HostGroupId];
                viewModel.HostGroupId = hostGroupId;
                if (hostGroupId != null)
                {
                    if (HostGroups != null && HostGroups.TryGetValue(hostGroupId.Value, out var group))
                        viewModel.GroupName = group.Name;
                }
                else
                    viewModel.GroupName = null;
            }

            if (properties.ContainsKey(HostPropertyType.IsConnected))
                viewModel.IsConnected = properties[HostPropertyType.IsConnected] != null ? (bool)properties[HostPropertyType.IsConnected] : false;

            if (properties.ContainsKey(HostPropertyType.HostName))
                viewModel.HostName = properties[HostPropertyType.HostName] as string;

            if (properties.ContainsKey(HostPropertyType.Name))
                viewModel.Name = properties[HostPropertyType.Name] as string;

            if (properties.ContainsKey(HostPropertyType.Address))
                viewModel.IPAddress = properties[HostPropertyType.Address] as string;

            if (properties.ContainsKey(HostPropertyType.MacAddress))
                viewModel.MacAddress = properties[HostPropertyType.MacAddress] as string;

            if (properties.ContainsKey(HostPropertyType.Port))
                viewModel.Port = properties[HostPropertyType.Port] != null ? (int)properties[HostPropertyType.Port] : 0;

            if (properties.ContainsKey(HostPropertyType.IsSecurityEnabled))
                viewModel.IsSecurityEnabled = properties[HostPropertyType.IsSecurityEnabled] != null ? (bool)properties[HostPropertyType.IsSecurityEnabled] : false;

            if (properties.ContainsKey(HostPropertyType.IsMaintenanceMode))
                viewModel.IsMaintenanceMode = properties[HostPropertyType.IsMaintenanceMode] != null ? (bool)properties[HostPropertyType.IsMaintenanceMode] : false;

            if (properties.ContainsKey(HostPropertyType.IsOutOfOrder))
            {
                viewModel.IsOutOfOrder = properties[HostPropertyType.IsOutOfOrder] != null ? (bool)properties[HostPropertyType.IsOutOfOrder] : false;
                // Keeps the OutOfOrder flag in State in step with the bool. For example, with
                // State = Locked and IsOutOfOrder true, State becomes Locked | OutOfOrder; a later
                // false clears only the OutOfOrder bit.
                viewModel.State = viewModel.IsOutOfOrder ? viewModel.State | HostState.OutOfOrder : viewModel.State & ~HostState.OutOfOrder;
            }

            if (properties.ContainsKey(HostPropertyType.IsLocked))
            {
                viewModel.IsLocked = properties[HostPropertyType.IsLocked] != null ? (bool)properties[HostPropertyType.IsLocked] : false;
                // Same flag sync for Locked: true ORs the Locked bit into State, false masks only
                // that bit out and leaves the others.
                viewModel.State = viewModel.IsLocked ? viewModel.State | HostState.Locked : viewModel.State & ~HostState.Locked;
            }

            if (properties.ContainsKey(HostPropertyType.Module))
                viewModel.Module = properties[HostPropertyType.Module] as ApplicationModule;

            if (properties.ContainsKey(HostPropertyType.OsInfo))
                viewModel.OsInfo = properties[HostPropertyType.OsInfo] as CoreLib.Tools.OperatingSystemInfo;

            if (properties.ContainsKey(HostPropertyType.MaximumUsers))
                viewModel.MaximumUsers = properties[HostPropertyType.MaximumUsers] != null ? (int)properties[HostPropertyType.MaximumUsers] : 0;

            if (properties.ContainsKey(HostPropertyType.IconId))
                viewModel.IconId = (int?)properties[HostPropertyType.IconId];

            // The hook receives the whole dictionary, so derived classes can handle keys this
            // method does not cover.
            OnBaseViewModelUpdated(viewModel, properties);
        }

        /// <summary>
        /// Called after the view model is in both the cache and the bound collection, outside the
        /// lock.
        /// </summary>
        protected virtual void OnBaseViewModelAdded(THost viewModel)
        {
        }

        /// <summary>
        /// Called after the view model has left both the cache and the collection, outside the
        /// lock.
        /// </summary>
        protected virtual void OnBaseViewModelRemoved(THost viewModel)
        {
        }

        protected virtual void OnBaseViewModelUpdated(THost viewModel, IDictionary<HostPropertyType, object> properties)
        {
        }

        /// <summary>
        /// Called last for every host event, whether it was handled or not.
        /// </summary>
        protected virtual void OnHostEventProcessCompleted(HostIdEventArgs args)
        {
        }

        protected virtual void OnHostPropertiesEventProcessCompleted(HostPropertiesChangedEventArgs args)
        {
        }

        /// <summary>
        /// Does nothing when CurrentService is null. Groups are loaded before hosts, so
        /// OnBaseViewModelUpdate can resolve each host's group name as it is added.
        /// </summary>
        protected override void OnEnumerate()
        {
            var service = CurrentService;
            if (service != null)
            {
                //Кэшируем группы хостов.
                HostGroups = service.HostGroupGet().ToDictionary(x => x.Id, x => x);
                //Получаем текущие параметры хостов.
                var properties = service.HostGetProperties();

                var hosts = service.HostsGet();
                foreach (var entity in hosts)
                {
                    var viewModel = Add(entity);

                    // Hosts with no entry in the property map keep only what CreateHostViewModel
                    // set.
                    if (viewModel != null && properties.TryGetValue(entity.Id, out var propertyDict))
                        OnBaseViewModelUpdate(viewModel, propertyDict);
                }
            }
        }

        /// <summary>
        /// Empties the groups, the bound collection and the cache, so a later OnEnumerate can call
        /// Add again without duplicate-key errors.
        /// </summary>
        protected override void OnEnumerationClear()
        {
            HostGroups.Clear();
            // Cleared through AccessCollection so the clear runs under the lock registered with
            // WPF binding.
            BindingOperations.AccessCollection(Items, () => Items.Clear(), true);
            ViewModelCache.Clear();
        }

        /// <summary>
        /// Получить список вью-моделей.
        /// </summary>
        public IEnumerable<THost> Get()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while hosts are
            // added or removed.
            lock (DEFAULT_OP_LOCK)
                return ViewModelCache.Values.ToList();
        }

        /// <summary>
        /// Typed lookup for callers that know THost; like TryGet, it returns default when the id is
        /// unknown.
        /// </summary>
        public THost TryGetViewModel(int itemId)
        {
            return TryGet(itemId);
        }

        IHostViewModel IHostViewModelExposer.TryGetViewModel(int itemId)
        {
            return TryGet(itemId);
        }

        IEnumerable<IHostViewModel> IHostViewModelExposer.Get()
        {
            // OfType drops null entries and anything that is not an IHostViewModel.
            return Get().OfType<IHostViewModel>();
        }

        #endregion
    }

    /// <summary>
    /// Kept out of MEF discovery like the class above; the empty virtual hooks make overriding
    /// optional, and receive the previous item on switching in and the current item on switching
    /// out.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class SwitchinModule<T> : ModuleBase, ISwitchinModule<T>
    {
        public virtual void OnSwitchingIn(T previous)
        {
        }

        public virtual void OnSwitchingOut(T current)
        {
        }
    }
}
