namespace Manager.Modules
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using IntegrationLib;
    using SharedLib.Configuration;

    /// <summary>
    /// ModuleConfiguration matches ModuleType against the full type name, ignoring case. It is null
    /// when Modules is null or nothing matches, and SingleOrDefault throws when two entries match.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class PlugableModuleBase : SwitchinModule<IManagerPlugableModule>, IManagerPlugableModule
    {
        private FrameworkElement mainView;
        private FrameworkElement sideView;
        /// <summary>
        /// Returns the module's configuration from the settings file, or null if none exists
        /// </summary>
        public ManagerModuleConfig ModuleConfiguration => this.ConfigurationService.GetConfiguration().Modules?.SingleOrDefault(x => !String.IsNullOrWhiteSpace(x.ModuleType) && String.Compare(x.ModuleType, this.GetType().FullName, true) == 0);
        /// <summary>
        /// Gets a value indicating whether this Module is hidden in the side menu, set via configuration
        /// </summary>
        public bool IsHidden => this.ModuleConfiguration?.IsHidden ?? false;
        /// <summary>
        /// Gets a value indicating whether this Module is the currently loaded One
        /// </summary>
        public virtual bool IsCurrentModule => MainModule.CurrentModule == this;

        /// <summary>
        /// Gets or sets the shown portion of the module SideMenu
        /// </summary>
        /// <value>
        /// A framework element instance
        /// </value>
        public virtual FrameworkElement SideView {
            get => this.sideView;
            protected set => this.SetProperty(ref this.sideView, value);
        }

        /// <summary>
        /// Gets or sets the shown portion of the module to show in the main View
        /// </summary>
        /// <value>
        /// A framework element instance
        /// </value>
        public virtual FrameworkElement MainView {
            get => this.mainView;
            protected set => this.SetProperty(ref this.mainView, value);
        }

        /// <summary>
        /// Start, Stop, Initialize and Deinitialize do nothing in the base; subclasses override the
        /// ones they need.
        /// </summary>
        public virtual void Start() {
        }

        public virtual void Stop() {
        }

        public virtual void Initialize() {
        }

        public virtual void Deinitialize() {
        }

    }
}
