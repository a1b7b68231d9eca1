using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using SharedLib.ViewModels;
using Manager.Services;
using SkinInterfaces;
using MahApps.Metro.Controls;

namespace Manager.ViewModels
{
    /// <summary>
    /// Human interface logic.
    /// </summary>
    [Export(typeof(IManagerShellViewModel))]
    [Export(typeof(ShellViewModel))]
    public class ShellViewModel : SelectViewModelBaseOfType<Lazy<Manager.Modules.IManagerPlugableModule, IPluginMetaDataView>, Views.IShellView>, IManagerShellViewModel
    {
        private IEnumerable<IMenuItemViewModel> binders;
        private IRemoteWelvinexService currentService;
        private FrameworkElement currentView;
        private SideModulesViewModel sideModules;
        private bool posMode;
        private object overlayView;

        private ObservableCollection<Flyout> flyouts = new ObservableCollection<Flyout>();

        /// <summary>
        /// Gets shift manager module.
        /// </summary>
        public Manager.Modules.ShiftManagerModule ShiftManager { get; internal set; }

        /// <summary>
        /// Create new instance of this class.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="sideModules"><see cref="SideModulesViewModel"/></param>
        [ImportingConstructor]
        public ShellViewModel(Views.IShellView view, SideModulesViewModel sideModules) : base(view)
        {
            // Lets flyouts be changed from any thread as long as writers take itemsLock. A
            // collection assigned through Flyouts later is not registered here.
            BindingOperations.EnableCollectionSynchronization(this.flyouts, this.itemsLock);
            SideModules = sideModules;
            // The shell starts outside POS mode until something sets POSMode.
            POSMode = false;
        }

        /// <summary>
        /// Gets or sets binders for initialization.
        /// </summary>
        public IEnumerable<IMenuItemViewModel> Binders
        {
            get => binders;
            set => SetProperty(ref binders, value);
        }

        /// <summary>
        /// Collection of flyouts.
        /// </summary>
        public ObservableCollection<Flyout> Flyouts
        {
            get => flyouts;
            set => SetProperty(ref flyouts, value);
        }

        /// <summary>
        /// Manager's <see cref="IRemoteWelvinexService"/>.
        /// </summary>
        public IRemoteWelvinexService CurrentService
        {
            get => currentService;
            set => SetProperty(ref currentService, value);
        }

        /// <summary>
        /// Gets or sets current active module.
        /// </summary>
        public FrameworkElement CurrentView
        {
            get => currentView;
            set => SetProperty(ref currentView, value);
        }

        /// <summary>
        /// Imports <see cref="SideModulesViewModel"/>.
        /// </summary>
        public SideModulesViewModel SideModules
        {
            get => sideModules;
            private set => SetProperty(ref sideModules, value);
        }

        /// <summary>
        /// Sets value indicating that app runs in only POS mode.
        /// </summary>
        public bool POSMode
        {
            get => posMode;
            set => SetProperty(ref posMode, value);
        }

        /// <summary>
        /// Gets current overlay content.
        /// </summary>
        public object OverlayContent
        {
            get => overlayView;
            set => SetProperty(ref overlayView, value);
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            // Side modules are refreshed with the shell. SideModules comes from the constructor
            // and is never reassigned.
            SideModules.Refresh();
        }
    }
}
