/*
 * Loads host groups from the service into the shared stores of LocatorModuleBase and exposes their
 * view models as one observable list. InitializeAync fetches the groups and passes them to
 * OnProcessEntitiesAsync, which rebuilds the stores under MODIFY_LOCK. Later changes arrive
 * through the base class's entity events.
 */
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Threading;

namespace Manager.Services
{
    [Export(typeof(IViewModelLocatorList<HostGroupDisplayViewModel>))]
   public class HostGroupLocatorModule:LocatorModuleBase<HostGroup, HostGroupDisplayViewModel>, IViewModelLocatorList<HostGroupDisplayViewModel>
    {
        /// <summary>
        /// All three sources return the same ObservableCollection, so bound views see each add,
        /// remove and clear.
        /// </summary>
        public IList<HostGroupDisplayViewModel> ListSource => MODEL_OBSERVABLE;

        public IEnumerable<HostGroupDisplayViewModel> EnumerableSource => MODEL_OBSERVABLE;

        public IEnumerable<HostGroupDisplayViewModel> Get() => MODEL_OBSERVABLE;

        /// <summary>
        /// Calling this again replaces every entry, because OnProcessEntitiesAsync resets the
        /// stores before adding the fetched groups.
        /// </summary>
        public override async Task InitializeAync(CancellationToken ct)
        {
            var OPERATION = await CurrentService.HostGroupGetAsync();
            
            await OnProcessEntitiesAsync(OPERATION, ct);
        }

        /// <summary>
        /// Waits synchronously on MODIFY_LOCK, so it blocks the calling thread while a reload or
        /// event runs; returns null for an unknown id.
        /// </summary>
        public HostGroupDisplayViewModel TryGetViewModel(int itemId)
        {
            // Block if someone importing
            MODIFY_LOCK.Wait();

            try
            {
                MODEL_STORE.TryGetValue(itemId, out var hostGroup);
                return hostGroup;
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

        // Entity => ViewModel
        protected  override void UpdateModel(HostGroup entity, HostGroupDisplayViewModel viewModel)
        {
             base.UpdateModel(entity, viewModel);

            viewModel.Id = entity.Id;
            viewModel.Name = entity.Name;
        }
    }
}
