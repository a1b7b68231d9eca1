/*
 * A tree list node labelled "Deployments" with modification tracking on. When its assigned item
 * changes, it asks the current service which apps depend on that deployment and exposes the answer
 * as DependentItems.
 */
using Manager.Services;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using System;

namespace Manager.ViewModels
{
    /// <summary>
    /// Deployment composite edit list item
    /// </summary>
    public class AppExeDeploymentEditListTreeViewItem : TreeItemViewModelObservableItemList
    {
        public AppExeDeploymentEditListTreeViewItem() : base("Deployments", false)
        {
            IsTrackingModifications = true;
        }

        protected override async void OnAssignedItemChanged(object item)
        {
            try
            {
                // An Id of zero means the item has not been saved yet, so the lookup is skipped
                // and DependentItems is cleared. Any exception is swallowed and leaves the
                // previous value in place.
                if (item is IProxyItem proxyItem && proxyItem.Id != 0)
                {
                    var servicesManagerService = ImportComposer.Container.GetExportedValue<IServicesManagerService>();
                    DependentItems = await ((WelvinexService)servicesManagerService.Current).DeploymentGetDependentAppAync(proxyItem.Id);
                }
                else
                    DependentItems = null;
            }
            catch { }
        }
    }
}
