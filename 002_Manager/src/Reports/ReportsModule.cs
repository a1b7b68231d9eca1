/*
 * Hosts a set of reports as a plugin module exported through MEF, which supplies its side view,
 * main view and view model. Once imports are satisfied it wires print and export commands to the
 * view model, and Initialize binds both views to that model and subscribes to selection changes.
 * Switching in loads business-day settings from the current service and picks a default report if
 * none is selected. Each selection change cancels the previous report and generates the new one,
 * and Stop clears the selection, dates and range.
 */
using IntegrationLib;
using Microsoft.VisualStudio.Threading;
using System;
using System.ComponentModel.Composition;
using System.Drawing.Printing;
using System.IdentityModel.Services;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using System.Windows;
using WelvinexService = Manager.Services.WelvinexService;

namespace Manager.Modules
{
    [PluginMetadata("MODULE_REPORTS", "1", "MODULE_REPORTS_DESCRIPTION", IconResource = "stats")]
    [ExportMetadata("DisplayOrder", 7)]
    [Export(typeof(IManagerPlugableModule))]
    [ClaimsPrincipalPermission(SecurityAction.Assert, Resource = "Manager", Operation = "*")]
    [ClaimsPrincipalPermission(SecurityAction.Assert, Resource = "Reports", Operation = "*")]
    public class ReportsModule : PlugableModuleBase
    {
        [ImportingConstructor]
        public ReportsModule()
        {
        }

        [Import(typeof(Manager.Views.ReportsModuleSideView))]
        public override FrameworkElement SideView { get => base.SideView; protected set => base.SideView = value; }

        [Import(typeof(Manager.Views.ReportsModuleMainView))]
        public override FrameworkElement MainView { get => base.MainView; protected set => base.MainView = value; }

        [Import]
        public Manager.ViewModels.ReportModuleViewModel ViewModel { get; set; }

        #region Commands
        /// <summary>
        /// Can-execute is true only when the selected entry's lazily created report implements
        /// IReportPrint, so reading Value here can instantiate the report.
        /// </summary>
        private bool OnCanPrintCommand(object param) => ViewModel.SelectedItem?.Value is Manager.ViewModels.IReportPrint printReport;

        /// <summary>
        /// Exceptions are caught here because an async void handler has no caller to observe them;
        /// a failure surfaces as an error message instead.
        /// </summary>
        private async void OnPrintCommand(object param)
        {
            try
            {
                if (ViewModel.SelectedItem?.Value is Manager.ViewModels.IReportPrint printReport)
                {
                    // The document is awaited in full before the preview opens, so a generation
                    // failure skips the preview and falls through to the catch.
                    PrintHelper.ShowPrintPreview(await printReport.GetDocumentAsync());
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        private bool OnCanExportCommand(object param) => ViewModel.SelectedItem?.Value is Manager.ViewModels.IReportExport exportReport;

        /// <summary>
        /// Same pattern as printing: it runs only for reports that implement IReportExport, and
        /// errors are reported rather than rethrown.
        /// </summary>
        private async void OnExportCommand(object param)
        {
            try
            {
                if (ViewModel.SelectedItem?.Value is Manager.ViewModels.IReportExport exportReport)
                {
                    await exportReport.ExportAsync();
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }
        #endregion Commands

        public override void Initialize()
        {
            base.Initialize();

            // Setup events
            ViewModel.SelectedChanged += OnSelectedChanged;

            // Bind DataContexts
            SideView.DataContext = ViewModel;
            MainView.DataContext = ViewModel;
        }

        public override async void OnSwitchingIn(IManagerPlugableModule previous)
        {
            try
            {
                // Without a callable service the settings keep their previous values, but the
                // default selection below still runs.
                if (CanCallCurrentService)
                {
                    WelvinexService service = CurrentService;
                    ViewModel.BusinessDayStart = await service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_START", "BUSINESS");
                    ViewModel.BusinessDayEnd = await service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_END", "BUSINESS");
                    // Unlike the nullable day boundaries, the week start is read as a non-nullable
                    // DayOfWeek.
                    ViewModel.FirstDayOfWeek = await service.SettingGetAsync<DayOfWeek>("BUSINESS_START_WEEK_DAY", "BUSINESS");
                }
            }
            catch (Exception ex)
            {
                // A failed settings load is shown but does not stop the default date range and
                // selection from being applied.
                await ShowErrorMessageAsync(ex);
            }

            // Set default start and end date
            if (ViewModel.SelectedItem == null)
            {
                ViewModel.UpdateRange();
                ViewModel.SelectFirstOrDefault();

                if (ViewModel.SelectedItem?.Value is IReportModule report)
                {
                    report.IsSelected = true;
                }
            }
        }

        public override void OnSwitchingOut(IManagerPlugableModule current)
        {
            base.OnSwitchingOut(current);

        }

        /// <summary>
        /// ViewModel is set by property import after construction, so the commands are attached
        /// here instead of in the constructor, where ViewModel is still null.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Setup commands
            ViewModel.PrintCommand = new SkinInterfaces.SimpleCommand<object, object>(OnCanPrintCommand, OnPrintCommand);
            ViewModel.ExportCommand = new SkinInterfaces.SimpleCommand<object, object>(OnCanExportCommand, OnExportCommand);
        }

        public override void Stop()
        {
            base.Stop();

            // The report is marked unselected before the reference to it is dropped.
            if (ViewModel.SelectedItem?.Value is IReportModule report)
            {
                report.IsSelected = false;
            }

            ViewModel.SelectedItem = null;
            ViewModel.Start = null;
            ViewModel.End = null;
            // Daily is the range restored on Stop, and a later switch-in recomputes dates from it.
            ViewModel.Range = Manager.ViewModels.ReportRange.Daily;
        }

        private async void OnSelectedChanged(object sender, SharedLib.SelectedChangeEventArgs<Lazy<IReportModule, IPluginMetaDataView>> e)
        {
            if (!CanCallCurrentService)
            {
                return;
            }

            // The outgoing report is canceled before the new one starts, so its pending work is
            // abandoned.
            e.Previous?.Value?.EnsureCanceled();

            try
            {
                // With no current selection the chain yields null and nothing is awaited.
                Task generateTask = e?.Current?.Value?.GenerateAsync();
                if (generateTask != null)
                {
                    await generateTask;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }
    }
}
