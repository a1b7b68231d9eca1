using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using IntegrationLib;
using Manager.Services;
using Manager.ViewModels;
using ServerService;
using SharedLib;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.Modules
{
    /// <summary>
    /// Lists the server's log as the server sends it, filtered by category, type, dates and text.
    /// </summary>
    [PluginMetadata("EVENT", "1", IconResource = "list")]
    [ExportMetadata("DisplayOrder", 8)]
    [Export(typeof(IManagerPlugableModule))]
    public class LogModule : PlugableModuleBase
    {
        #region Constants

        /// <summary>
        /// Every category of log message.
        /// </summary>
        private static readonly LogCategories ALL_CATEGORIES = Enum.GetValues(typeof(LogCategories)).Cast<LogCategories>().Aggregate((all, category) => all | category);

        /// <summary>
        /// The type filter that passes every type: <see cref="EventTypes.Information"/> has no bit, so it always passes.
        /// </summary>
        private const EventTypes ALL_TYPES = EventTypes.Warning | EventTypes.Error;

        #endregion

        [Import(typeof(Manager.Views.LogSideView))]
        public override FrameworkElement SideView { get => base.SideView; protected set => base.SideView = value; }

        [Import(typeof(Manager.Views.LogMainView))]
        public override FrameworkElement MainView { get => base.MainView; protected set => base.MainView = value; }

        [Import]
        private LogViewModel ViewModel { get; set; }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            ViewModel.ViewCommand = new SimpleCommand<object, object>(OnViewCommand);
            ViewModel.ResetCommand = new SimpleCommand<object, object>(x => ResetFilter());
            ViewModel.Items = new ObservableCollection<Log>();
            ViewModel.ItemsView.Filter = x => ViewModel.PassFilter((Log)x);
            ViewModel.PropertyChanged += OnFilterChanged;
            ResetFilter();

            SideView.DataContext = ViewModel;
            MainView.DataContext = ViewModel;

            if (CurrentService != null)
                CurrentService.LogChange += OnLogChange;
        }

        protected override void OnCurrentServiceChanged(IRemoteWelvinexService current, IRemoteWelvinexService previous)
        {
            base.OnCurrentServiceChanged(current, previous);

            if (previous is WelvinexService previousService)
                previousService.LogChange -= OnLogChange;
            if (current is WelvinexService currentService)
                currentService.LogChange += OnLogChange;
        }

        private void OnLogChange(object sender, LogChangeEventArgs e)
        {
            if (e.Log != null)
                ViewModel.Add(e.Log);
        }

        private void OnFilterChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel.IsFilterProperty(e.PropertyName))
                ViewModel.ItemsView.Refresh();
        }

        private void OnViewCommand(object param)
        {
            var log = ViewModel.SelectedItem;
            if (log == null)
                return;

            var dialog = GetExportedValue<LogMessageDetailViewModel>();
            dialog.SetMessage(log);
            dialog.ShowDialog();
        }

        private void ResetFilter()
        {
            ViewModel.Category = ALL_CATEGORIES;
            ViewModel.Type = ALL_TYPES;
            ViewModel.Filter = null;
            ViewModel.SelectedDate = default(DateTime);
            ViewModel.SelectedDateEnd = null;
        }
    }
}
