using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using Newtonsoft.Json;
using SharedLib;
using SharedLib.Configuration;

namespace Manager.Services
{
    /// <summary>
    /// A service of for remote service discovery and management
    /// </summary>
    /// <remarks>
    /// This is a global singleton service 
    /// </remarks>
    [Export]
    [Export(typeof(IServicesManagerService))]
    public class ServicesManagerService : IServicesManagerService
    {
        /// <summary>
        /// A private lock object used for blocking completing threads that mutate the collection of services
        /// </summary>
        private readonly object OP_LOCK = new object();

        /// <summary>
        /// Maps a service connection configuration object to an <see cref="IRemoteWelvinexService"/> 
        /// </summary>
        private Dictionary<ServiceConnectionConfig, IRemoteWelvinexService> configurationMap;

        /// <summary>
        /// Private field for the current service
        /// </summary>
        private WelvinexService current;

        /// <summary>
        /// Creates the service
        /// </summary>
        /// <param name="configurationService">The configuration service</param>
        [ImportingConstructor]
        public ServicesManagerService(IManagerConfigurationService configurationService)
        {
            ConfigurationService = configurationService;
            // The handler is attached before the initial load. Changed raised by OnAddConfig
            // during construction cannot have subscribers yet.
            ConfigurationService.ConfigurationChanged += OnConfigurationChanged;
            var config = ConfigurationService.GetConfiguration();
            // Two configs that are equal as dictionary keys make Dictionary.Add throw here.
            foreach (var serviceConfig in config.Services)
            {
                OnAddConfig(serviceConfig);
            }
        }

        #region IServicesManagerService

        /// <summary>
        /// Raised when the collection of service(s) changes.
        /// </summary>
        public event EventHandler<CollectionChangeEventArgs> Changed;

        /// <summary>
        /// Raises when the current service changes
        /// </summary>
        public event EventHandler<CurrentServiceChangedEventArgs> CurrentChanged;

        /// <summary>
        /// The configuration Service
        /// </summary>
        private IManagerConfigurationService ConfigurationService
        {
            get;
            set;
        }
        
        /// <summary>
        /// Maps a service connection configuration object to an <see cref="IRemoteWelvinexService"/> 
        /// </summary>
        private Dictionary<ServiceConnectionConfig, IRemoteWelvinexService> ConfigurationMap
        {
            get
            {
                // Double-checked creation under OP_LOCK makes concurrent first callers share one
                // dictionary.
                if (configurationMap == null)
                {
                    lock (OP_LOCK)
                    {
                        if (configurationMap == null)
                        {
                            configurationMap = new Dictionary<ServiceConnectionConfig, IRemoteWelvinexService>();
                        }
                    }
                }
                return configurationMap;
            }
            set => configurationMap = value;
        }

        /// <summary>
        /// Determines whether services that exist but are not stored within configuration are valid for use
        /// </summary>
        public bool AllowServiceNotInConfig { get; set; }

        /// <summary>
        /// Gets or sets the current active service
        /// </summary>
        /// <exception cref="InvalidEnumArgumentException">Attempting to set a service not stored in configuration</exception>
        public WelvinexService Current
        {
            get => current;
            set
            {
                // With AllowServiceNotInConfig off, only null or a service held in the map is
                // accepted. Anything else throws before the current service changes.
                if (AllowServiceNotInConfig == false)
                {
                    if (value != null)
                    {
                        if (ConfigurationMap.ContainsValue(value) == false)
                            throw new InvalidEnumArgumentException();
                    }
                }

                var previous = current;
                // Setting the same instance again raises no CurrentChanged.
                if (value != previous)
                {
                    current = value;
                    CurrentChanged?.Invoke(this, new CurrentServiceChangedEventArgs(value, previous));
                }
            }
        }

        IRemoteWelvinexService IServicesManagerService.Current
        {
            get => Current;
            // A value that is not a WelvinexService becomes null, which clears the current
            // service.
            set => Current = value as WelvinexService;
        }

        /// <summary>
        /// The collection of services
        /// </summary>
        public IReadOnlyCollection<IRemoteWelvinexService> Services
        {
            get
            {
                lock (OP_LOCK)
                {
                    // A copy is taken under the lock, so callers can enumerate it while the map
                    // changes.
                    return new ReadOnlyCollection<IRemoteWelvinexService>(ConfigurationMap.Values.ToList());
                }
            }
        }

        #endregion IServicesManagerService

        #region Private

        /// <summary>
        /// Accepts a service connection configuration and creates a service from it
        /// </summary>
        /// <param name="config">The connection configuration to store in the service collection</param>
        private void OnAddConfig(ServiceConnectionConfig config)
        {
            IRemoteWelvinexService service;
            lock (OP_LOCK)
            {
                service = new WelvinexService(config);
                // Add throws if config is already a key. Changed is raised only after the lock is
                // released.
                ConfigurationMap.Add(config, service);
            }
            Changed?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, service));
        }

        /// <summary>
        /// Accepts a connection configuration and removes the service connection from the current collection
        /// </summary>
        /// <param name="config">The connection configuration to store in the service collection</param>
        private void OnRemoveConfig(ServiceConnectionConfig config)
        {
            IRemoteWelvinexService service = null;
            lock (OP_LOCK)
            {
                // The indexer throws KeyNotFoundException for an unknown config.
                service = ConfigurationMap[config];
                ConfigurationMap.Remove(config);
            }
            Changed?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, service));
        }

        /// <summary>
        /// Gets the prevously made connection for the configured connection
        /// </summary>
        /// <param name="config">The config</param>
        /// <param name="service">the service</param>
        /// <returns>bool</returns>
        public bool TryGetByConfig(ServiceConnectionConfig config, out IRemoteWelvinexService service)
        {
            lock (OP_LOCK)
            {
                return ConfigurationMap.TryGetValue(config, out service);
            }
        }

        /// <summary>
        /// Gets the current service -or- NULL
        /// </summary>
        /// <returns>WelvinexService</returns>
        public WelvinexService GetCurrentAndValid()
        {
            var curr = Current;
            // Only a connected and authenticated current service is returned; otherwise the result
            // is null.
            return curr != null ? curr.IsConnected ? curr.IsAuthenticated ? curr : null : null : null;
        }
        #endregion Private

        #region Events

        /// <summary>
        /// Raised when the configuration changes
        /// </summary>
        /// <param name="sender">The service Connection Configuration class</param>
        /// <param name="e">The event arguments</param>
        private void OnConfigurationChanged(object sender,EventArgs e)
        {
            // Old and new entries are paired by CompareTo. Unpaired old entries are removed,
            // unpaired new ones are added, and paired ones are replaced; the map is then
            // reordered.
            var remove = new List<ServiceConnectionConfig>();
            var add = new List<ServiceConnectionConfig>();

            //a map of the old config to new for mutation identification 
            var foundMutations = new Dictionary<ServiceConnectionConfig, ServiceConnectionConfig>();

            lock (OP_LOCK)
            {
                List<ServiceConnectionConfig> configedServices = ConfigurationService.Current.Services;
                foreach (var newConfig in configedServices)
                {
                    foreach (var oldConfig in ConfigurationMap.Keys)
                    {
                        // An old entry that is already paired is skipped, so each old entry pairs
                        // with at most one new entry.
                        if (foundMutations.ContainsKey(oldConfig) == false)
                        {
                            //An old configuration shares the same name but might have mutations in other fields
                            if (newConfig.CompareTo(oldConfig) == 0)
                            {
                                foundMutations.Add(oldConfig, newConfig);
                                break;
                            }
                        }
                    }
                }

                //black list keys that are not mapped yet (these do not exist on the new configuration key)
                foreach (var oldConfig in ConfigurationMap.Keys)
                {
                    if (foundMutations.ContainsKey(oldConfig) == false)
                    {
                        remove.Add(oldConfig);
                    }
                }

                //collect configurations that do not exist in the current collection
                foreach (var newConfig in configedServices)
                {
                    if (foundMutations.ContainsValue(newConfig) == false)
                    {
                        add.Add(newConfig);
                    }
                }
               
                //purge old configurations
                foreach (var key in remove)
                {
                    OnRemoveConfig(key);
                }

                //add the new configurations to the collection
                foreach (var key in add)
                {
                    OnAddConfig(key);
                }

                foreach (var keyValue in foundMutations)
                {
                    OnReplaceConfig(keyValue.Key, keyValue.Value);
                }

                //these services need to appear in the proper UI order which is preserved in configuration
                ConfigurationMap = new Dictionary<ServiceConnectionConfig, IRemoteWelvinexService>(ConfigurationMap.OrderBy(x => configedServices.IndexOf(x.Key)).ToDictionary(x => x.Key,y=>y.Value));
            }
        }

        #endregion Events

        #region Helpers

        private void OnReplaceConfig(ServiceConnectionConfig oldConfig, ServiceConnectionConfig newConfig)
        {
            IRemoteWelvinexService service = null;
            lock (OP_LOCK)
            {
                service = ConfigurationMap[oldConfig];
                // Configs are compared by their JSON form. An unchanged config keeps its existing
                // service instance, and any field change creates a new one.
                if (JsonConvert.SerializeObject(oldConfig) != JsonConvert.SerializeObject(newConfig))
                    service = new WelvinexService(newConfig);
                // The key is swapped to the new config object even when the service is kept.
                ConfigurationMap.Remove(oldConfig);
                ConfigurationMap.Add(newConfig, service);                
            }
            // Refresh is raised for every paired entry, whether it changed or not.
            Changed?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, service));
        }

        #endregion Helpers

    }
}
