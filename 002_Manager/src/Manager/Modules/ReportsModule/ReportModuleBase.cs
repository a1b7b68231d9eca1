using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Manager.Services;
using Manager.ViewModels;
using Microsoft.Win32;
using SharedLib;
using SharedLib.Views;

namespace Manager.Modules
{
    /// <summary>
    /// Base of the reports: generates the report for the range chosen in <see cref="ReportModuleViewModel"/>, and again when
    /// the range or a property marked <see cref="PropertyChangeFilterAttribute"/> changes while the report is selected.
    /// </summary>
    [PartNotDiscoverable]
    public abstract class ReportModuleBase : ModuleBase, IReportModule
    {
        #region Fields
        private IView view;
        private bool isSelected;
        private CancellationTokenSource generateSource;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the reports module's view model, which holds the range.
        /// </summary>
        [Import]
        protected ReportModuleViewModel ReportViewModel { get; set; }

        public virtual IView View
        {
            get => view;
            protected set => SetProperty(ref view, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (!SetProperty(ref isSelected, value))
                    return;

                if (value)
                {
                    ReportViewModel.PropertyChanged += OnRangeChanged;
                }
                else
                {
                    ReportViewModel.PropertyChanged -= OnRangeChanged;
                    EnsureCanceled();
                }
            }
        }

        #endregion

        #region Functions

        public async Task GenerateAsync()
        {
            EnsureCanceled();
            var source = generateSource = new CancellationTokenSource();
            var model = ReportViewModel;
            await OnGenerateAsync(CurrentService, model.Range, model.Start, model.End, source.Token);
        }

        public void EnsureCanceled()
        {
            generateSource?.Cancel();
        }

        /// <summary>
        /// Generates the report from the server's data of the range.
        /// </summary>
        protected abstract Task OnGenerateAsync(WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct);

        /// <summary>
        /// Called when a filter property marked <see cref="PropertyChangeFilterIgnoreAttribute"/> changes.
        /// </summary>
        protected virtual void OnFilterPropertyIgnored(object sender, PropertyChangedEventArgsEx args)
        {
        }

        /// <summary>
        /// Asks the operator for the spreadsheet file to export to.
        /// </summary>
        protected virtual Task<(bool Sucess, string FileName)> SaveFileDialogAsync()
        {
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var dialog = new SaveFileDialog { Filter = "Excel (*.xlsx)|*.xlsx", DefaultExt = ".xlsx" };
                return (dialog.ShowDialog() == true, dialog.FileName);
            }).Task;
        }

        public override void RaisePropertyChanged(PropertyChangedEventArgs e)
        {
            base.RaisePropertyChanged(e);

            var property = e.PropertyName == null ? null : GetType().GetProperty(e.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null || !property.IsDefined(typeof(PropertyChangeFilterAttribute), true))
                return;

            if (property.IsDefined(typeof(PropertyChangeFilterIgnoreAttribute), true))
                OnFilterPropertyIgnored(this, e as PropertyChangedEventArgsEx);
            else if (IsSelected)
                Regenerate();
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            if (View != null)
                View.DataContext = this;
        }

        private void OnRangeChanged(object sender, PropertyChangedEventArgs e)
        {
            // A range generates on its end, which it sets last; only a custom range's start generates on its own.
            if (e.PropertyName == nameof(ReportModuleViewModel.End) || (e.PropertyName == nameof(ReportModuleViewModel.Start) && ReportViewModel.Range == ReportRange.Custom))
                Regenerate();
        }

        private async void Regenerate()
        {
            try
            {
                await GenerateAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        #endregion
    }
}
