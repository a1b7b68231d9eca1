using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Manager.Services
{
    /// <summary>
    /// Holds one service for each configured server and the one logged in to.
    /// </summary>
    public interface IServicesManagerService
    {
        /// <summary>
        /// Occurs when a service is added, removed or its configuration replaced.
        /// </summary>
        event EventHandler<CollectionChangeEventArgs> Changed;

        /// <summary>
        /// Occurs when the current service changes.
        /// </summary>
        event EventHandler<CurrentServiceChangedEventArgs> CurrentChanged;

        /// <summary>
        /// Gets or sets the service logged in to.
        /// </summary>
        IRemoteWelvinexService Current { get; set; }

        /// <summary>
        /// Gets the services in the order of the configuration.
        /// </summary>
        IReadOnlyCollection<IRemoteWelvinexService> Services { get; }
    }
}
