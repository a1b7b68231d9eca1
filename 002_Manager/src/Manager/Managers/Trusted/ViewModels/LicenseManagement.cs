/*
 * Edits the licenses of an application and the keys of each license. LicenseProxy maps a License
 * entity and picks its license manager plugin from the supplied lazy exports by matching the
 * stored type name. For configurable plugins it also loads settings and a configuration view. Keys
 * are created and edited by calling the selected plugin and are kept as serialized bytes in
 * LicenseKeyProxy items. Each key offers a sorted, filtered view of the application's hosts that
 * hides deleted hosts and hosts already assigned to another key of the same license; changing an
 * assignment or removing a key refreshes the sibling views through ReloadHosts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CoreLib;
using SharedLib;
using Welvinex.DAL.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SharedLib.Views;
using IntegrationLib;
using TransformLib;

namespace Manager.ViewModels
{
    using License = Welvinex.DAL.Entities.License;

    /// <summary>
    /// The constructor sets Parent first, loads fields and keys, and only then picks a plugin: the
    /// first one whose type full name equals the loaded Plugin. Reading Value creates each lazy
    /// plugin. When none matches, the null selection clears Plugin, Assembly and Settings through
    /// the SelectedLicenseManager setter.
    /// </summary>
    public class LicenseProxy : ItemsListViewModelBase<IView>, ISourceConverter<License>, IProxyItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseProxy"/> class.
        /// </summary>
        public LicenseProxy(License source, IEnumerable<Lazy<ILicenseManagerPlugin, IPluginMetadata>> managers, AppEditViewModel parent)
        {
            // Store the parent.
            Parent = parent;

            // Initilize data fromsource..
            FromSource(source);

            // Validate parameters.
            LicenseManagers = managers ?? throw new ArgumentNullException();

            // Try to find the existing plugin to use as the selected manager.
            SelectedLicenseManager = managers.Select(x => x.Value).Where(x => x.GetType().FullName == Plugin).FirstOrDefault();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stores the parent view model for the current license.
        /// </summary>
        public AppEditViewModel Parent { get; protected set; }

        /// <summary>
        /// Mapped from <see cref="License.Id"/>.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Validated on every set. Besides the attributes, AfterValidatePropery rejects a name that
        /// another license already uses.
        /// </summary>
        private string name;
        /// <summary>
        /// Mapped from <see cref="License.Name"/>.
        /// </summary>
        [Required, StringLength(255)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        /// <summary>
        /// Mapped from <see cref="License.Guid"/>.
        /// </summary>
        [Required]
        public Guid Guid { get; set; }

        /// <summary>
        /// Full type name of the plugin. The constructor uses it to find the matching manager, and
        /// every set of SelectedLicenseManager rewrites it.
        /// </summary>
        private string plugin;
        /// <summary>
        /// Mapped from <see cref="License.Plugin"/>.
        /// </summary>
        [Required, StringLength(255)]
        public string Plugin
        {
            get { return plugin; }
            set { SetPropertyAndValidate(ref plugin, value); }
        }

        /// <summary>
        /// Full assembly name of the selected plugin's type, also rewritten by the
        /// SelectedLicenseManager setter.
        /// </summary>
        private string assembly;
        /// <summary>
        /// Mapped from <see cref="License.Assembly"/>.
        /// </summary>
        [Required, StringLength(255)]
        public string Assembly
        {
            get { return assembly; }
            set { SetPropertyAndValidate(ref assembly, value); }
        }

        /// <summary>
        /// Serialized plugin settings as loaded from the entity. They are read only when a
        /// configurable plugin is selected, and ToSource serializes PluginSettings instead of these
        /// bytes.
        /// </summary>
        private byte[] settings;
        /// <summary>
        /// Mapped from <see cref="License.Settings"/>.
        /// </summary>
        [DataMember]
        public byte[] Settings
        {
            get { return settings; }
            set { SetProperty(ref settings, value); }
        }

        private ILicenseManagerPlugin selectedPlugin;
        /// <summary>
        /// Gets or set the currently selected <see cref="ILicenseManagerPlugin"/>.
        /// </summary>
        [Required]
        public ILicenseManagerPlugin SelectedLicenseManager
        {
            get { return selectedPlugin; }
            set
            {
                SetPropertyAndValidate(ref selectedPlugin, value);

                // For a configurable plugin, settings come from the stored bytes when present and
                // from a fresh instance otherwise. They are passed to Initialize and bound as the
                // DataContext of the plugin's configuration view.
                if (value is IConfigurableLicenseManager configurablePlugin)
                {
                    var settings = this.Settings == null ? configurablePlugin.GetSettingsInstance() : Transformation.DeSerialize<IPluginSettings>(this.Settings);
                    configurablePlugin.Initialize(settings);
                    this.PluginSettings = settings;
                    this.SettingsView = configurablePlugin.GetConfigurationUI();
                    this.SettingsView.DataContext = this.PluginSettings;
                }
                else
                {
                    // Any other value, including null, drops the stored settings bytes as well as
                    // the view and its settings object.
                    this.Settings = null;
                    this.PluginSettings = null;
                    this.SettingsView = null;
                }

                // Plugin and Assembly always follow the current selection, so the entity written
                // by ToSource names the chosen plugin.
                if (value != null)
                {
                    this.Assembly = value.GetType().Assembly.FullName;
                    this.Plugin = value.GetType().FullName;
                }
                else
                {
                    this.Assembly = null;
                    this.Plugin = null;
                }
                // Add and edit depend on the selection, so their command state is refreshed.
                ResetCommands();
            }
        }

        /// <summary>
        /// Lazy plugin exports supplied at construction; the constructor rejects null.
        /// </summary>
        private IEnumerable<Lazy<ILicenseManagerPlugin, IPluginMetadata>> licenseManagers;
        /// <summary>
        /// Gets the avaliable <see cref="ILicenseManagerPlugin"/>.
        /// </summary>
        public IEnumerable<Lazy<ILicenseManagerPlugin, IPluginMetadata>> LicenseManagers
        {
            get { return licenseManagers; }
            private set { SetProperty(ref licenseManagers, value); }
        }

        private UserControl settingsView;
        /// <summary>
        /// Gets the settings view for the current <see cref="SelectedLicenseManager"/>.
        /// </summary>
        public UserControl SettingsView
        {
            get { return settingsView; }
            private set { SetProperty(ref settingsView, value); }
        }

        /// <summary>
        /// Settings object edited through SettingsView. ToSource serializes this instance.
        /// </summary>
        private IPluginSettings pluginSettings;
        public IPluginSettings PluginSettings
        {
            get { return pluginSettings; }
            private set { SetProperty(ref pluginSettings, value); }
        }

        public object CurrentType { get; set; }

        #endregion

        #region Protected Methods

        /// <inheritdoc />
        protected override bool OnCanAddCommand(object parameter)
        {
            // Keys can be added only once a license manager is selected.
            return this.SelectedLicenseManager != null;
        }

        /// <inheritdoc />
        protected override void OnAddCommand(object parameter)
        {
            var plugin = this.SelectedLicenseManager;
            if (plugin != null)
            {
                var profile = new LicenseProfile();
                var cancel = false;
                // The plugin is asked for a new key with the main window as owner. A key is added
                // only when the plugin left cancel false and returned a non-null key that reports
                // itself valid. It is stored serialized, enabled, and tied to this license's Id.
                var newLicenseKey = plugin.GetLicense(profile, ref cancel, System.Windows.Application.Current.MainWindow);
                if (!cancel && newLicenseKey != null && newLicenseKey.IsValid)
                {
                    var licenseKey = new LicenseKey();
                    licenseKey.LicenseId = this.Id;
                    licenseKey.Value = newLicenseKey.Serialize();
                    licenseKey.IsEnabled = true;
                    Add(new LicenseKeyProxy(licenseKey, this));
                }
            }
        }

        /// <inheritdoc />
        protected override void OnEditCommand(object parameter)
        {
            var plugin = this.SelectedLicenseManager;
            if (plugin != null)
            {
                // Assumes the selected item is a LicenseKeyProxy. Its stored bytes are
                // deserialized and handed to the plugin. An accepted, valid result replaces Value,
                // which also clears the cached KeyString.
                var theLicenseProxy = this.SelectedItem as LicenseKeyProxy;
                var currentLicenseKey = theLicenseProxy.Value.DeSerialize<IApplicationLicenseKey>();
                var profile = new LicenseProfile();
                var cancel = false;
                var result = plugin.EditLicense(currentLicenseKey, profile, ref cancel, System.Windows.Application.Current.MainWindow);
                if (!cancel && result != null && result.IsValid)
                {
                    theLicenseProxy.Value = result.Serialize();
                }
            }
        }

        ///<inheritdoc/>
        protected override void OnRemoveCommand(object parameter)
        {
            base.OnRemoveCommand(parameter);
            // Refreshes the host view of every remaining key, so a host that the removed key held
            // becomes selectable again.
            this.ReloadHosts(null);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return this.Name;
        }

        /// <inheritdoc />
        protected override void AfterValidatePropery(string propertyName, object value)
        {
            // Case-insensitive uniqueness check: if another license is named Office, entering
            // office adds the VE_NAME_USED error. The license list comes from the AppEditViewModel
            // exported by the container, and this proxy itself is skipped.
            if (propertyName == "Name" && value != null)
            {
                var container = ImportComposer.Container;
                var source = container.GetExportedValue<AppEditViewModel>();
                if (source.LicenseProxies != null)
                {
                    if (source.LicenseProxies.Any(x => string.Compare(Name, x.Name, true) == 0 && x != this))
                    {
                        var msg = source.LocalizationService.Loc("VE_NAME_USED");
                        AddError(propertyName, msg);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <inheritdoc />
        public License ToSource()
        {
            // Settings bytes are written only for a configurable manager: the edited
            // PluginSettings when present, otherwise a fresh default instance. Any other manager,
            // or none, stores null. The returned entity sets no keys.
            byte[] extSettings = null;
            var manager = this.SelectedLicenseManager;
            if (manager != null)
            {
                if (manager is IConfigurableLicenseManager configurablePlugin)
                {
                    extSettings = this.PluginSettings != null ? this.PluginSettings.Serialize() : configurablePlugin.GetSettingsInstance().Serialize();
                }
            }

            return new License
            {
                Assembly = Assembly,
                Guid = Guid,
                Name = Name,
                Plugin = Plugin,
                Id = Id,
                Settings = extSettings,
            };
        }

        /// <inheritdoc />
        public void FromSource(License source)
        {
            // Scalar fields are set first. Each entity key is then wrapped in a LicenseKeyProxy
            // with this proxy as parent and loaded through InitFrom.
            Id = source.Id;
            Assembly = source.Assembly;
            Guid = source.Guid;
            Name = source.Name;
            Plugin = source.Plugin;
            Settings = source.Settings;
            InitFrom(from k in source.LicenseKeys select new LicenseKeyProxy(k, this));
        }

        /// <summary>
        /// Each key's host filter depends on the other keys' AssignedHostId, so all views except
        /// exclude are refreshed. The changed key can be skipped because its own filter ignores its
        /// own assignment.
        /// </summary>
        internal void ReloadHosts(LicenseKeyProxy exclude)
        {
            foreach (var item in this.Items)
            {
                if (item is LicenseKeyProxy theLicense && item != exclude)
                {
                    theLicense.HostsView.Refresh();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Implements a view model for <see cref="Welvinex.DAL.Entities.LicenseKey"/>.
    /// </summary>
    public class LicenseKeyProxy : ValidateViewModelBase<IView>, ISourceConverter<LicenseKey>, IProxyItem
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseKeyProxy"/> class.
        /// </summary>
        public LicenseKeyProxy(LicenseKey entity, LicenseProxy parent)
        {
            // Parent is set before FromSource because HostsView and the host filter reach the
            // hosts and the sibling keys through it.
            this.Parent = parent;
            FromSource(entity);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stores the parent view model for the current license key.
        /// </summary>
        public LicenseProxy Parent { get; protected set; }

        private ICollectionView hostsView;
        public ICollectionView HostsView
        {
            get
            {
                if (hostsView == null)
                {
                    // Built on first read over the host collection of the application editor,
                    // reached through Parent.Parent.HostLocator. It is sorted by Name and filtered
                    // by OnFilterHosts, and it needs both parents set and a source that is an
                    // IList.
                    hostsView = new ListCollectionView(this.Parent.Parent.HostLocator.EnumerableSource as IList)
                    {
                        SortDescriptions =
                                            {
                                                new SortDescription("Name", ListSortDirection.Ascending)
                                            },
                        Filter = OnFilterHosts,
                    };
                }
                return hostsView;
            }
        }



        /// <summary>
        /// Mapped from <see cref="LicenseKey.Id"/>.
        /// </summary>
        public int Id { get; set; }

        private byte[] keyValue;
        /// <summary>
        /// Mapped from <see cref="LicenseKey.Value"/>.
        /// </summary>
        [Required]
        public byte[] Value
        {
            get { return keyValue; }
            set
            {
                SetProperty(ref keyValue, value);
                // Clearing the cached key string makes the next KeyString read deserialize the new
                // bytes.
                this.KeyString = null;
            }
        }

        private string comment;
        /// <summary>
        /// Mapped from <see cref="LicenseKey.Comment"/>.
        /// </summary>
        [StringLength(255)]
        public string Comment
        {
            get { return comment; }
            set { SetPropertyAndValidate(ref comment, value); }
        }

        /// <summary>
        /// Mapped from <see cref="LicenseKey.Guid"/>.
        /// </summary>
        public Guid Guid { get; private set; }

        private bool isEnabled;
        /// <summary>
        /// Mapped from <see cref="LicenseKey.IsEnabled"/>.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        /// <summary>
        /// Mapped from <see cref="LicenseKey.LicenseId"/>.
        /// </summary>
        public int LicenseId { get; set; }

        /// <summary>
        /// Provides the <see cref="IApplicationLicenseKey"/> serial number.
        /// </summary>
        [IgnorePropertyModification]
        public string KeyString
        {
            get
            {
                try
                {
                    // Deserializes the key once and caches its KeyString until Value changes. A
                    // null Value yields null. Any exception caches the text Error, which is then
                    // returned until Value is set again.
                    if (this.keyString == null && this.Value != null)
                    {
                        var license = Transformation.DeSerialize<IApplicationLicenseKey>(this.Value);
                        this.keyString = license.KeyString;
                    }
                    return this.keyString;
                }
                catch
                {
                    this.keyString = "Error";
                }
                return this.keyString;
            }
            private set { SetProperty(ref this.keyString, value); }
        }
        private string keyString;

        /// <summary>
        /// Host this key is assigned to, or null. A change triggers ReloadHosts through
        /// OnPropertyChanged.
        /// </summary>
        private int? assignedHostId;
        public int? AssignedHostId
        {
            get { return assignedHostId; }
            set { SetProperty(ref assignedHostId, value); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps only hosts that are not deleted and not assigned to another key of the same
        /// license. Example: if key A holds host 5 and key B holds none, B's view hides host 5
        /// while A's view still shows it, so A keeps its selection. Objects that are not
        /// HostComputerViewModel are hidden.
        /// </summary>
        private bool OnFilterHosts(object obj)
        {
            if (obj is HostComputerViewModel host)
            {
                if (host.IsDeleted)
                    return false;

                foreach (var item in this.Parent.Items)
                {
                    if (item is LicenseKeyProxy theLicense && theLicense != this)
                    {
                        if (theLicense.AssignedHostId == host.Id)
                            return false;
                    }
                }
                return true;
            }
            return false;
        }

        #endregion

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // Only assignment changes affect the sibling filters. This key is excluded because its
            // own filter does not look at its own assignment.
            if (args.PropertyName == nameof(this.AssignedHostId))
            {
                this.Parent.ReloadHosts(this);
            }
        }

        #region Public Methods

        /// <inheritdoc />
        public LicenseKey ToSource()
        {
            // Maps every field back, including the host assignment.
            return new LicenseKey
            {
                Id = this.Id,
                Comment = Comment,
                Guid = Guid,
                LicenseId = LicenseId,
                Value = Value,
                IsEnabled = IsEnabled,
                AssignedHostId = AssignedHostId,
            };
        }

        /// <inheritdoc />
        public void FromSource(LicenseKey source)
        {
            Id = source.Id;
            Comment = source.Comment;
            // Guid has a private setter, so the value loaded here can only be replaced by another
            // FromSource call.
            Guid = source.Guid;
            LicenseId = source.LicenseId;
            Value = source.Value;
            IsEnabled = source.IsEnabled;
            AssignedHostId = source.AssignedHostId;
        }

        #endregion
    }
}
