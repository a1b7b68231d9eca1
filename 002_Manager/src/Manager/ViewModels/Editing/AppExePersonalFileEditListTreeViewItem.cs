/*
 * A tree list node labelled "Personal Files" with modification tracking on. When its assigned item
 * changes to a proxy item with a non-zero Id, it queries the current service for the apps that
 * depend on that personal file and stores them in DependentItems. Otherwise it clears them.
 */
using Manager.Services;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Manager.ViewModels
{
    /// <summary>
    /// Personal files composite edit list item
    /// </summary>
    public class AppExePersonalFileEditListTreeViewItem : TreeItemViewModelObservableItemList
    {
        public AppExePersonalFileEditListTreeViewItem() : base("Personal Files", false)
        {
            IsTrackingModifications = true;
        }

        protected override async void OnAssignedItemChanged(object item)
        {
            try
            {
                if (item is IProxyItem proxyItem && proxyItem.Id != 0)
                {
                    var servicesManagerService = ImportComposer.Container.GetExportedValue<IServicesManagerService>();
                    // The current service is cast to WelvinexService, and any exception from the
                    // cast or from the awaited call is swallowed, leaving DependentItems as it
                    // was.
                    var service =  ((WelvinexService)servicesManagerService.Current);
                    DependentItems = await service.PersonalFileGetDependentAppAsync(proxyItem.Id);
                }
                else
                    DependentItems = null;
            }
            catch { }
        }
    }
}
