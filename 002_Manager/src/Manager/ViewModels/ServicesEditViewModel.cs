using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using SharedLib.Configuration;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Edits list of <see cref="ServiceConnectionConfig"/>.
    /// </summary>
    [Export]
    public class ServicesEditViewModel : ItemsListViewModelBaseOfType<ServiceConnectionConfigViewModel, Views.ServicesEditView>
    {
        /// <summary>
        /// Imports <see cref="DevicesViewModel"/>.
        /// </summary>
        [Import]
        public DevicesViewModel Devices { get; set; }

        /// <summary>
        /// Imports <see cref="OptionsViewModel"/>.
        /// </summary>
        [Import]
        public OptionsViewModel Options { get; set; }

        /// <summary>
        /// Create new instance of <see cref="ServicesEditViewModel"/>.
        /// </summary>
        /// <param name="view"></param>
        [ImportingConstructor]
        public ServicesEditViewModel(Views.ServicesEditView view) : base(view)
        {
            IsTrackingModifications = true;
        }

        /// <summary>
        /// Handles adding of new <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        protected override void OnAddCommand(object parameter)
        {
            var config = new ServiceConnectionConfig();
            // Defaults are applied first so the name set next is not overwritten.
            config.SetDefaults();
            config.FriendlyName = "New connection";
            var model = new ServiceConnectionConfigViewModel(config);
            Add(model);            
            // Validated after adding so any errors in the defaults, such as the port range, show
            // at once for the new entry.
            model.Validate();
        }

        /// <summary>
        /// Handles canExecute for removing of <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        protected override bool OnCanRemoveCommand(object parameter)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// Handles removing of <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        protected override void OnRemoveCommand(object parameter)
        {
            Remove(SelectedItem);
        }

        /// <summary>
        /// Handles dublication of available <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        protected override bool OnCanDuplicateCommand(object parameter)
        {
            var model = SelectedItem;
            // Only valid entries can be duplicated, so an invalid configuration is never copied.
            return model != null && model.IsValid;
        }

        /// <summary>
        /// Handles duplication of <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        protected override void OnDuplicateCommand(object param)
        {
            // The copy has the same FriendlyName and StartName as its source.
            var model = SelectedItem.Clone();
            Add(model);
            SelectedItem = model;
        }

        /// <summary>
        /// Updates selection.
        /// </summary>
        protected override void OnRemoved(ServiceConnectionConfigViewModel item)
        {
            // After removal, the last item is selected, or nothing when the list is empty.
            this.SelectLastOrDefault();
        }

        /// <summary>
        /// Updates selection.
        /// </summary>
        protected override void OnAdded(ServiceConnectionConfigViewModel item)
        {
            this.SelectLastOrDefault();
        }

        /// <summary>
        /// Creates <see cref="ObservableCollection{T}"/> of <see cref="IList{T}"/> of <see cref="ServiceConnectionConfigViewModel"/> from <see cref="IEnumerable{T}"/> of <see cref="ServiceConnectionConfig"/>.
        /// </summary>
        /// <param name="services">Collection of source.</param>
        public static IList<ServiceConnectionConfigViewModel> CreateViewModels(IEnumerable<ServiceConnectionConfig> services)
        {
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }
            // Each config is wrapped in its own view model. A null element throws from FromSource.
            return new ObservableCollection<ServiceConnectionConfigViewModel>(services.Select(x => new ServiceConnectionConfigViewModel(x)));
        }

        /// <summary>
        /// Gets <see cref="ServiceConnectionConfig"/> for every <see cref="ServiceConnectionConfigViewModel"/> in the collection.
        /// </summary>
        public IEnumerable<ServiceConnectionConfig> GetConfigs()
        {
            // Deferred: the configs are rebuilt from the current Items each time the result is
            // enumerated.
            return this.Items.Select(x => x.ToSource());
        }
    }
}
