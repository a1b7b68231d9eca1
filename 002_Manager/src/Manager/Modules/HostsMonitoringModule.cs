using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows;
using CoreLib.Diagnostics;
using IntegrationLib;
using Manager.ViewModels;
using Manager.Views;
using SkinInterfaces;
using Welvinex.DAL.Entities;

namespace Manager.Modules
{
    /// <summary>
    /// Monitors the host computers: their screens, refreshed while monitored, and their processes.
    /// </summary>
    [PluginMetadata("PERMISSION_GROUP_MONITORING", "1", "PERMISSION_GROUP_MONITORING", IconResource = "appbar_eye")]
    [ExportMetadata("DisplayOrder", 6)]
    [Export(typeof(IManagerPlugableModule))]
    public class HostsMonitoringModule : PlugableMultiHostModuleBase<HostComputerMonitorViewModel>
    {
        #region Properties

        [Import]
        private HostsMonitoringViewModel ViewModel { get; set; }

        [Import(typeof(HostsMonitoringSideView))]
        public override FrameworkElement SideView { get; protected set; }

        [Import(typeof(HostsMonitoringMainView))]
        public override FrameworkElement MainView { get; protected set; }

        protected override IEnumerable<HostComputerMonitorViewModel> SelectedItems => ViewModel.SelectedItems;

        protected override HostComputerMonitorViewModel SelectedItem => ViewModel.SelectedItem;

        private HostComputerMonitorViewModel Current => ViewModel.FullScreenModel ?? ViewModel.SelectedItem;

        #endregion

        #region Methods

        public override void Initialize()
        {
            ViewModel.Intervals = new Dictionary<int, string> { [500] = "0.5 s", [1000] = "1 s", [2000] = "2 s", [5000] = "5 s" };
            ViewModel.Qualities = new Dictionary<int, string> { [25] = "25 %", [50] = "50 %", [75] = "75 %", [100] = "100 %" };
            ViewModel.MonitorActionCommand = new ClaimAwareCommand<object, object>(OnCanMonitorAction, OnMonitorAction);
            ViewModel.RefreshCurrentCommand = new ClaimAwareCommand<object, object>(OnCanRefreshCurrent, OnRefreshCurrent);
            ViewModel.SetItemSource(Items);

            SideView.DataContext = ViewModel;
            MainView.DataContext = ViewModel;
        }

        public override void Stop()
        {
            base.Stop();
            foreach (var host in Get())
            {
                host.IsMonitoring = false;
            }
        }

        protected override HostComputerMonitorViewModel CreateHostViewModel(Host host)
        {
            if (host is HostComputer computer)
            {
                var item = GetExportedValue<HostComputerMonitorViewModel>();
                item.FromSource(computer);
                return item;
            }
            return null;
        }

        protected override void OnHostEventProcessCompleted(ServerService.HostIdEventArgs args)
        {
            ViewModel.ResetCommands();
        }

        private bool OnCanMonitorAction(object param)
        {
            return param is ProcessViewModel || (param is HostComputerMonitorViewModel host && host.DispatcherId.HasValue);
        }

        /// <summary>
        /// Shows the details of a process, or starts or stops monitoring the screen of a host.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Monitoring")]
        private async void OnMonitorAction(object param)
        {
            try
            {
                if (param is ProcessViewModel process)
                {
                    var export = CompositionService.GetExport<ProcessDetailViewModel>();
                    try
                    {
                        export.Value.Process = process;
                        export.Value.ShowDialog();
                    }
                    finally
                    {
                        CompositionService.ReleaseExport(export);
                    }
                }
                else if (param is HostComputerMonitorViewModel host)
                {
                    host.IsMonitoring = !host.IsMonitoring;
                    while (host.IsMonitoring && host.DispatcherId is int dispatcherId)
                    {
                        await CaptureAsync(host, dispatcherId);
                        await Task.Delay(ViewModel.Interval);
                    }
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        private bool OnCanRefreshCurrent(object param)
        {
            return Current?.DispatcherId.HasValue == true;
        }

        /// <summary>
        /// Gets the screen and the processes of the host shown full screen, else of the selected one.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Monitoring")]
        private async void OnRefreshCurrent(object param)
        {
            try
            {
                var host = Current;
                if (host?.DispatcherId is int dispatcherId)
                {
                    await CaptureAsync(host, dispatcherId);
                    var processes = await CoreProcess.GetProcessesAsync(CurrentService.ProxyDispatcherGet(dispatcherId));
                    host.Processes = processes.Select(x => new ProcessViewModel(x)).ToList();
                }
            }
            catch (Exception x)
            {
                await ShowErrorMessageAsync(x);
            }
        }

        private async Task CaptureAsync(HostComputerMonitorViewModel host, int dispatcherId)
        {
            host.IsGettingImage = true;
            try
            {
                host.CurrentImage = await CurrentService.HostScreenCaptureAsync(dispatcherId, ViewModel.Quality);
            }
            catch
            {
                host.IsMonitoring = false;
                throw;
            }
            finally
            {
                host.IsGettingImage = false;
            }
        }

        #endregion
    }
}
