/*
 * Keeps in-memory copies of service entities keyed by id. The generic locator also keeps one view
 * model per entity in a dictionary, an observable list and a cache of container exports. A bulk
 * load, each entity event and each disconnection change these stores only while holding
 * MODIFY_LOCK. Additions and updates go through OnAddOrUpdated, which stores the entity, creates a
 * view model the first time an id is seen and copies fields through UpdateModel. Removals and
 * resets hand the cached exports back to CompositionService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Welvinex.DAL.Entities;
using Welvinex.DAL;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Manager.Modules;
using System.ComponentModel.Composition;
using SharedLib.ViewModels;
using SharedLib.Dispatcher;
using CyClone.Core;

namespace Manager.Services
{
    /// <summary>
    /// Tracks entities without view models; add, update and remove handling is left to the virtual
    /// hooks, which do nothing by default.
    /// </summary>
    public abstract class EntityLocatorBase<TEntityType> : ModuleBase where TEntityType : EntityBase
    {
        protected readonly Dictionary<int, TEntityType> ENTITY_STORE = new Dictionary<int, TEntityType>();

        /// <summary>
        /// The lock is private and not reentrant, and OnProcessEntitiesAsync runs while
        /// InitializeAync holds it.
        /// </summary>
        private readonly SemaphoreSlim MODIFY_LOCK = new SemaphoreSlim(1,1);

        protected abstract Task OnProcessEntitiesAsync(IEnumerable<TEntityType> entities, CancellationToken ct);
        protected abstract Task<IEnumerable<TEntityType>> OnEnumerateEntitiesAsync(CancellationToken ct);

        /// <summary>
        /// Enumerating and processing both happen under the lock, so no entity event or reset can
        /// interleave with the load; a cancelled wait throws before the try block, and nothing is
        /// then released.
        /// </summary>
        public async Task InitializeAync(CancellationToken ct)
        {
            await MODIFY_LOCK.WaitAsync(ct);

            try
            {
                var OPERATION = await OnEnumerateEntitiesAsync(ct);

                await OnProcessEntitiesAsync(OPERATION, ct);
            }
            catch
            {
                throw;
            }
            finally
            {
                MODIFY_LOCK.Release();
            }
        }

        protected virtual async Task OnResetAsync()
        {
            await Task.Yield();

            ENTITY_STORE.Clear();
        }

        protected virtual void OnEntityAddOrUpdated(TEntityType entity) { }
        protected virtual void OnUpdateEntity(TEntityType originalEntity, TEntityType newEntity) { }
        protected virtual void OnEntityRemoved(int entityId) { }

        protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
        
            // Non-Generic
            if (e is EntityEventArgs<TEntityType> ENTITY_ARGS)
            {
                // Yielding lets the raising code continue before this handler waits for the lock;
                // since the handler is async void, failures inside the lock are traced rather than
                // returned to the caller.
                await Task.Yield();
                await MODIFY_LOCK.WaitAsync();

                try
                {
                    var ADDED = ENTITY_ARGS.AddedItems;
                    // Added items are handled before removed ones, so an id that appears in both
                    // lists ends up removed.
                    var REMOVED = ENTITY_ARGS.RemovedItems.Select(ENTITY => ENTITY.Id);

                    // Process Added | Updated
                    foreach (var ENTITY in ADDED)
                        OnEntityAddOrUpdated(ENTITY);

                    // Process Removed
                    foreach (var ENTITY_ID in REMOVED)
                        OnEntityRemoved(ENTITY_ID);

                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    MODIFY_LOCK.Release();
                }
            }
        }

        protected override async void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);

            // Check for disconnection
            if (!e.IsConnected)
            {
                // A reconnection does nothing here; the store stays empty until the next load or
                // entity event.
                await MODIFY_LOCK.WaitAsync();

                try
                {
                    await OnResetAsync();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    MODIFY_LOCK.Release();
                }
            }
        }
    }


    /// <summary>
    /// PartNotDiscoverable keeps the abstract base out of catalogs, while InheritedExport exports
    /// every derived class as ILocatorModule.
    /// </summary>
    [PartNotDiscoverable]
    [InheritedExport(typeof(ILocatorModule))]
    public abstract class LocatorModuleBase<TEntityType, TViewMoldelType> : ModuleBase, ILocatorModule
    where TEntityType : EntityBase
    {
   
        /// <summary>
        /// ENTITY_STORE, MODEL_STORE and EXPORT_CACHE are kept in step by id: OnAddOrUpdated adds
        /// to all three for a new id, and OnRemoved and OnReset remove from all three.
        /// </summary>
        protected readonly Dictionary<int, TEntityType> ENTITY_STORE = new Dictionary<int, TEntityType>();
        protected readonly Dictionary<int, TViewMoldelType> MODEL_STORE = new Dictionary<int, TViewMoldelType>();
        protected readonly ObservableCollection<TViewMoldelType> MODEL_OBSERVABLE = new ObservableCollection<TViewMoldelType>();
        protected readonly Dictionary<int, Lazy<TViewMoldelType>> EXPORT_CACHE = new Dictionary<int, Lazy<TViewMoldelType>>();

        /// <summary>
        /// Guards all four collections. SemaphoreSlim is not reentrant, so code already running
        /// under it must not wait on it again, including the hooks called from
        /// OnProcessEntitiesAsync and the event handler.
        /// </summary>
        protected readonly SemaphoreSlim MODIFY_LOCK = new SemaphoreSlim(1,1);

        public abstract Task InitializeAync(CancellationToken ct);

        /// <summary>
        /// Rebuilds the stores from a full snapshot by calling OnReset and then adding each entity
        /// in order. Cancellation or any error partway through is traced and swallowed, leaving
        /// only the entities processed so far. A null argument throws before the lock is taken.
        /// </summary>
        protected async Task OnProcessEntitiesAsync(IEnumerable<TEntityType> entities, CancellationToken ct)
        {
            if (entities == null) throw new ArgumentNullException(nameof(entities));

            await MODIFY_LOCK.WaitAsync(ct);

            try
            {
                OnReset();

                foreach (var ENTITY in entities)
                {
                    // Check if cancelled
                    ct.ThrowIfCancellationRequested();

                    OnAddOrUpdated(ENTITY);
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
            finally
            {
                MODIFY_LOCK.Release();
            }
        }

        /// <summary>
        /// Each call caches a new export under the entity id, and Dictionary.Add throws if that id
        /// is already cached. For this reason, callers use it only for ids that have no view model
        /// yet.
        /// </summary>
        protected TViewMoldelType CreateViewModel(TEntityType entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));

            var VALUE_EXPORT = CompositionService.GetExport<TViewMoldelType>();
            EXPORT_CACHE.Add(entity.Id, VALUE_EXPORT);
            return VALUE_EXPORT.Value;
        }

        /// <summary>
        /// Example: the first event for id 5 stores the entity, creates a view model, adds it to
        /// MODEL_STORE and MODEL_OBSERVABLE, and then copies the fields. A later event for id 5
        /// swaps in the new entity via UpdateEntity and refreshes the same view model, leaving the
        /// list unchanged.
        /// </summary>
        protected virtual void OnAddOrUpdated(TEntityType entity)
        {
            TViewMoldelType VIEW_MODEL;
            TEntityType REF_ENTITY;

            if (ENTITY_STORE.TryGetValue(entity.Id, out REF_ENTITY))
                UpdateEntity(REF_ENTITY, entity);
            else
                ENTITY_STORE.Add(entity.Id, entity);

            if (!MODEL_STORE.TryGetValue(entity.Id, out VIEW_MODEL))
            {
                VIEW_MODEL = CreateViewModel(entity);
                MODEL_STORE.Add(entity.Id, VIEW_MODEL);

                // Passing true requests write access, so any synchronization registered for this
                // collection through BindingOperations.EnableCollectionSynchronization wraps the
                // change.
                BindingOperations.AccessCollection(MODEL_OBSERVABLE, () =>
                {
                    MODEL_OBSERVABLE.Add(VIEW_MODEL);
                }, true);
            }

            UpdateModel(entity, VIEW_MODEL);
        }

        /// <summary>
        /// Unknown ids pass through every step without effect, so duplicate or late removals do
        /// nothing.
        /// </summary>
        protected virtual void OnRemoved(int entityId)
        {
            TViewMoldelType VIEW_MODEL;

            if (EXPORT_CACHE.TryGetValue(entityId, out var value))
            {
                CompositionService.ReleaseExport(value);
                EXPORT_CACHE.Remove(entityId);
            }

            ENTITY_STORE.Remove(entityId);

            if (MODEL_STORE.TryGetValue(entityId, out VIEW_MODEL))
            {
                MODEL_STORE.Remove(entityId);

                BindingOperations.AccessCollection(MODEL_OBSERVABLE, () =>
                {
                    MODEL_OBSERVABLE.Remove(VIEW_MODEL);
                }, true);
            }
        }

        /// <summary>
        /// Exports are released before the cache is cleared, so each one goes back to
        /// CompositionService. Clearing MODEL_OBSERVABLE raises a single Reset notification for
        /// bound views.
        /// </summary>
        protected virtual void OnReset()
        {
            ENTITY_STORE.Clear();
            MODEL_STORE.Clear();

            // Release Exports
            foreach (var VALUE in EXPORT_CACHE.Values)
                CompositionService.ReleaseExport(VALUE);
            
            EXPORT_CACHE.Clear();

            // Clear Observable
            BindingOperations.AccessCollection(MODEL_OBSERVABLE, () =>
            {
                MODEL_OBSERVABLE.Clear();
            }, true);
        }
        /// <summary>
        /// The base method only throws ArgumentException on a null argument; overrides call it
        /// first and then copy the entity fields.
        /// </summary>
        protected virtual void UpdateModel(TEntityType entity, TViewMoldelType viewModel)
        {
            if (entity == null) throw new ArgumentException(nameof(entity));
            if (viewModel == null) throw new ArgumentException(nameof(viewModel));
        }

        // Entity Backref
        protected virtual void UpdateEntity(TEntityType orginalEntity, TEntityType newEntity) => ENTITY_STORE[newEntity.Id] = newEntity;

        protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
        
            // Non-Generic
            if (e is EntityEventArgs<TEntityType> ENTITY_ARGS)
            {
                await Task.Yield();

                await MODIFY_LOCK.WaitAsync();

                try
                {
                    var ADDED = ENTITY_ARGS.AddedItems;
                    var REMOVED = ENTITY_ARGS.RemovedItems.Select(ENTITY => ENTITY.Id);

                    // Process Added | Updated
                    foreach (var ENTITY in ADDED)
                        OnAddOrUpdated(ENTITY);

                    // Process Removed
                    foreach (var ENTITY_ID in REMOVED)
                        OnRemoved(ENTITY_ID);

                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    MODIFY_LOCK.Release();
                }
            }
        }

        protected override async void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);

            // Check for disconnection
            if (!e.IsConnected) 
            {
                // On disconnect, clears entities, view models and exports, so the list empties
                // instead of keeping stale entries.
                await MODIFY_LOCK.WaitAsync();

                try
                {
                    OnReset();
                }
                catch (Exception ex)
                {
                    TraceException(ex);
                }
                finally
                {
                    MODIFY_LOCK.Release();
                }
            }
        }
    }
}
