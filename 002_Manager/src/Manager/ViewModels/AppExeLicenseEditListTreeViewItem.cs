/*
 * Holds two view models for an application's licensing settings. The list node tracks
 * modifications and, whenever its assigned item changes, asks the current service for the apps
 * that depend on that license group and stores them in DependentItems. AppExeMaxUserProxy maps a
 * max-user entity to bindable Mode and MaxUsers properties, with the selectable max-user types
 * taken from the localization service when the proxy is created.
 */
using System;
using System.Collections.Generic;
using Welvinex.DAL.Entities;
using IntegrationLib;
using SharedLib.ViewModels;
using SharedLib.Plugins;
using Manager.Services;
using SharedLib;

namespace Manager.ViewModels
{
    public class AppExeLicenseEditListTreeViewItem : TreeItemViewModelObservableItemList
    {
        public AppExeLicenseEditListTreeViewItem()
            : base("License Profiles", false, null)
        {
            IsTrackingModifications = true;
        }

        public IEnumerable<Lazy<ILicenseManagerPlugin, IPluginMetadata>> LicenseManagers { get; set; }

        /// <summary>
        /// Declared async void, so callers can't await it. Any exception, including the one from
        /// calling a method on a null result of the WelvinexService cast or a failed service call,
        /// is caught and dropped, and DependentItems keeps its previous value.
        /// </summary>
        protected async override void OnAssignedItemChanged(object item)
        {
            try
            {
                var licenseGroup = item as IProxyItem;

                // Items that aren't IProxyItem, or whose Id is 0, clear DependentItems instead of
                // querying the service.
                if (licenseGroup != null && licenseGroup.Id != 0)
                {
                    DependentItems = await (ImportComposer.Container.GetExportedValue<IServicesManagerService>().Current as WelvinexService).LicenseGetDependentAppAsync(licenseGroup.Id);

                    // Returning here keeps the fetched list from being cleared by the line below.
                    return;
                }
                DependentItems = null;
            }
            catch
            {
            }
        }
    }
    public class AppExeMaxUserProxy : PropertyChangedBase, ISourceConverter<AppExeMaxUser>
    {
        private ApplicationModes mode;
        private int? maxUsers;

        /// <summary>
        /// Resolves the localization service from the container, so the container must be composed
        /// before this proxy is created.
        /// </summary>
        public AppExeMaxUserProxy()
        {
            var localizationService = ImportComposer.Container.GetExportedValue<LocalizationService>();

            MaxUsersTypes = localizationService.MaximUsersTypes;
        }

        public int Id { get; set; }

        public int AppExeId { get; set; }

        public Dictionary<int, string> MaxUsersTypes { get; protected set; }
        public ApplicationModes Mode
        {
            get
            {
                return mode;
            }
            set
            {
                SetProperty(ref mode, value);
            }
        }

        public int? MaxUsers
        {
            get
            {
                return maxUsers;
            }
            set
            {
                SetProperty(ref maxUsers, value);
            }
        }


        public AppExeMaxUser ToSource()
        {
            AppExeMaxUser maxUser = new AppExeMaxUser();

            maxUser.Id = this.Id;
            maxUser.AppExeId = this.AppExeId;
            maxUser.Mode = this.Mode;
            maxUser.MaxUsers = this.MaxUsers;

            return maxUser;
        }

        public void FromSource(AppExeMaxUser source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            Id = source.Id;
            AppExeId = source.AppExeId;
            MaxUsers = source.MaxUsers;
            Mode = source.Mode;
        }
    }

}
