/*
 * Holds the lookup lists that configuration editors bind to, such as user groups, security
 * profiles, apps, taxes, products, hosts, skins and icons, along with the first day of the week.
 * The part is Shared and is exported both as itself and as IEntityDependencyLocator, so every
 * importer in the same container gets this one instance. A list filled through one importer is
 * therefore seen by all the others. Each collection getter creates an empty collection on first
 * read, and each setter replaces the whole collection through SetProperty from
 * PropertyChangedBase.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using SharedLib;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using Manager.ViewModels;
using System.Windows;

namespace Manager.Services
{
    using App = Welvinex.DAL.Entities.App;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IEntityDependencyLocator))]
    public class ConfigurationDependencyLocator : PropertyChangedBase, IEntityDependencyLocator
    {
        /// <summary>
        /// The lists for user groups, apps, app categories, taxes, products and hosts use the
        /// three-argument SelectDisplayViewModel, with the entity type as the last argument. The
        /// lists such as securityProfiles carry only the int key type.
        /// </summary>
        private ObservableCollection<SelectDisplayViewModel<int, string, UserGroup>> userGroups;

        private ObservableCollection<SelectDisplayViewModel<int>> securityProfiles;

        private ObservableCollection<SelectDisplayViewModel<int>> appGroups;

        private ObservableCollection<SelectDisplayViewModel<int>> billingProfiles;

        private ObservableCollection<SelectDisplayViewModel<int>> productGroups;

        private ObservableCollection<IconViewModel> icons;

        /// <summary>
        /// Skins are keyed by string, unlike the int-keyed lists around them.
        /// </summary>
        private ObservableCollection<SelectDisplayViewModel<string>> skins;

        private ObservableCollection<SelectDisplayViewModel<int>> hostGroups;

        /// <summary>
        /// App here resolves through the namespace-level alias to Welvinex.DAL.Entities.App.
        /// </summary>
        private ObservableCollection<SelectDisplayViewModel<int, string, App>> apps;

        private ObservableCollection<SelectDisplayViewModel<int, string, AppCategory>> appCategories;

        private ObservableCollection<SelectDisplayViewModel<int, string, Tax>> taxes;

        private ObservableCollection<SelectDisplayViewModel<int, string, ProductBase>> products;

        private ObservableCollection<SelectDisplayViewModel<int, string, Host>> hosts;

        private ObservableCollection<SelectDisplayViewModel<int>> hdmiDevices;

        /// <summary>
        /// Until it is set, this is default(DayOfWeek), which is Sunday.
        /// </summary>
        private DayOfWeek firstDayOfWeek;

        public ObservableCollection<SelectDisplayViewModel<int, string, UserGroup>> UserGroups
        {
            // A binding that reads the property before any loader assigns it gets a live empty
            // collection. A later set replaces that instance, so anything still holding the old
            // reference keeps the old, empty list.
            get => userGroups ?? (userGroups = new ObservableCollection<SelectDisplayViewModel<int, string, UserGroup>>());
            // Assigning null stores null. The next get then builds a fresh empty collection and
            // stores it without raising a change notification. The other collection properties
            // below follow the same pattern.
            set => SetProperty(ref userGroups, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> SecurityProfiles
        {
            get => securityProfiles ?? (securityProfiles = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref securityProfiles, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> BillingProfiles
        {
            get => billingProfiles ?? (billingProfiles = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref billingProfiles, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> AppGroups
        {
            get => appGroups ?? (appGroups = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref appGroups, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> HostGroups
        {
            get => hostGroups ?? (hostGroups = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref hostGroups, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> ProductGroups
        {
            get => productGroups ?? (productGroups = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref productGroups, value);
        }

        public ObservableCollection<SelectDisplayViewModel<string>> Skins
        {
            get => skins ?? (skins = new ObservableCollection<SelectDisplayViewModel<string>>());
            set => SetProperty(ref skins, value);
        }

        public ObservableCollection<IconViewModel> Icons
        {
            get => icons ?? (icons = new ObservableCollection<IconViewModel>());
            set => SetProperty(ref icons, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int, string, App>> Apps
        {
            get => apps ?? (apps = new ObservableCollection<SelectDisplayViewModel<int, string, App>>());
            set => SetProperty(ref apps, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int, string, AppCategory>> AppCategories
        {
            get => appCategories ?? (appCategories = new ObservableCollection<SelectDisplayViewModel<int, string, AppCategory>>());
            set => SetProperty(ref appCategories, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int, string, Tax>> Taxes
        {
            get => taxes ?? (taxes = new ObservableCollection<SelectDisplayViewModel<int, string, Tax>>());
            set => SetProperty(ref taxes, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int, string, ProductBase>> Products
        {
            get => products ?? (products = new ObservableCollection<SelectDisplayViewModel<int, string, ProductBase>>());
            set => SetProperty(ref products, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int, string, Host>> Hosts
        {
            get => hosts ?? (hosts = new ObservableCollection<SelectDisplayViewModel<int, string, Host>>());
            set => SetProperty(ref hosts, value);
        }

        public ObservableCollection<SelectDisplayViewModel<int>> HdmiDevices
        {
            get => hdmiDevices ?? (hdmiDevices = new ObservableCollection<SelectDisplayViewModel<int>>());
            set => SetProperty(ref hdmiDevices, value);
        }

        /// <summary>
        /// Unlike the collections, this is a plain value with no lazily created default.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get => firstDayOfWeek;
            set => SetProperty(ref firstDayOfWeek, value);
        }

    }
}
