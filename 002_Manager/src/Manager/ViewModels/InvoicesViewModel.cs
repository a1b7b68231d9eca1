/*
 * Backs an invoice list: the base class holds the items and their collection view, and this class
 * adds a payment-status filter, per-row check boxes with a three-state header, and a running
 * outstanding total of checked invoices. It also loads refunds on demand for a voided selected
 * invoice. Changing PaymentStatusFilter defers a view refresh, after which OnFilter hides rows by
 * invoice status. Each IsChecked change on an item updates AllChecked and Outstanding, then raises
 * CheckedInvoicesChanged. Newest-first sorting is added once MEF has satisfied the imports.
 */
using DataInterfaces;
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Manager.ViewModels
{
    #region Invoices
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class InvoicesViewModel : ItemsListViewModelBase<InvoiceViewModel, ProductOrdersView>, IPartImportsSatisfiedNotification
    {
        #region ctor
        /// <summary>
        /// Turns on item property change tracking, which the IsChecked handling in
        /// OnItemPropertyChanged depends on.
        /// </summary>
        [ImportingConstructor]
        public InvoicesViewModel(ProductOrdersView view) : base(view)
        {
            ShowInvoiceActions = true;
            IsItemsPropertyChangeTracking = true;
        }
        #endregion
        /// <summary>
        /// Raised after every IsChecked change on an item, once AllChecked and Outstanding have
        /// been brought up to date.
        /// </summary>
        public event EventHandler<EventArgs> CheckedInvoicesChanged;

        #region Properties
        private bool _showFilters;

        /// <summary>
        /// A NonShared import, so each invoice list gets its own filter instance.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public InvoiceFilterViewModel Filter { get; protected set; }

        [Import]
        ServicesManagerService ServiceManager { get; set; }

        private IExecutionChangedAwareCommand _VoidCommand;
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand VoidCommand { get => _VoidCommand; set => SetProperty(ref _VoidCommand, value); }

        private IExecutionChangedAwareCommand payCommand;
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand PayCommand { get => payCommand; set => SetProperty(ref payCommand, value); }

        private IExecutionChangedAwareCommand printCommand;
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand PrintCommand { get => printCommand; set => SetProperty(ref printCommand, value); }

        [IgnorePropertyModification]
        public bool ShowUserColumn { get => showUserColumn; set => SetProperty(ref showUserColumn, value); }

        [IgnorePropertyModification]
        public bool ShowInvoiceActions { get => showInvoiceActions; set => SetProperty(ref showInvoiceActions, value); }

        [IgnorePropertyModification]
        public bool ShowVoidTimeColumn { get => showVoidTimeColumn; set => SetProperty(ref showVoidTimeColumn, value); }

        private bool showCheckBoxes;
        [IgnorePropertyModification]
        public bool ShowCheckBoxes { get => showCheckBoxes; set => SetProperty(ref showCheckBoxes, value); }

        private bool isThreeState;
        [IgnorePropertyModification]
        public bool IsThreeState { get => isThreeState; protected set => SetProperty(ref isThreeState, value); }

        /// <summary>
        /// Null means some, but not all, visible rows are checked.
        /// </summary>
        private bool? allChecked;

        [IgnorePropertyModification]
        public bool? AllChecked
        {
            // Setting true or false pushes that value into every visible item. Setting null
            // changes no item. Each item change comes back through OnItemPropertyChanged, which
            // recomputes this field.
            get => allChecked; set
            {
                SetProperty(ref allChecked, value);
                if (value is false)
                {
                    GetViewItems().ForEach(x => x.IsChecked = false);
                }
                else if (value is true)
                {
                    GetViewItems().ForEach(x => x.IsChecked = true);
                }
            }
        }

        private decimal outstanding;
        [IgnorePropertyModification]
        public decimal Outstanding { get => outstanding; protected set => SetProperty(ref outstanding, value); }

        /// <summary>
        /// The check column is shown only when there are at least two visible rows.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsCheckColumnVisible => ShowCheckBoxes && ItemsViewCount > 1;

        [IgnorePropertyModification]
        public bool ShowFilters { get => _showFilters; set => SetProperty(ref _showFilters, value); }

        private DataGridRowDetailsVisibilityMode rowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
        [IgnorePropertyModification]
        public DataGridRowDetailsVisibilityMode RowDetailsVisibilityMode { get => rowDetailsVisibilityMode; set => SetProperty(ref rowDetailsVisibilityMode, value); }

        /// <summary>
        /// A flags value, and All makes OnFilter accept every row without checking its status.
        /// </summary>
        private InvoiceFilterStatus _PaymentStatusFilter = InvoiceFilterStatus.All;
        /// <summary>
        /// The three Show properties are derived from this value, so their change notifications are
        /// raised here as well.
        /// </summary>
        [IgnorePropertyModification]
        public InvoiceFilterStatus PaymentStatusFilter { get => _PaymentStatusFilter; set { SetProperty(ref _PaymentStatusFilter, value); RaisePropertyChanged("ShowUnpaid"); RaisePropertyChanged("ShowPartiallyPaid"); RaisePropertyChanged("ShowPaid"); } }
        /// <summary>
        /// Reads true for All or when the Paid bit is set. Setting true ORs the bit in, and setting
        /// false XORs it.
        /// </summary>
        [IgnorePropertyModification]
        public bool ShowPaid { get => PaymentStatusFilter == InvoiceFilterStatus.All || PaymentStatusFilter.HasFlag(InvoiceFilterStatus.Paid); set => PaymentStatusFilter = (value ? PaymentStatusFilter | InvoiceFilterStatus.Paid : PaymentStatusFilter ^ InvoiceFilterStatus.Paid); }

        /// <summary>
        /// This checkbox is driven by the Refunded flag and the Refunded status.
        /// </summary>
        [IgnorePropertyModification]
        public bool ShowPartiallyPaid { get => PaymentStatusFilter == InvoiceFilterStatus.All || PaymentStatusFilter.HasFlag(InvoiceFilterStatus.Refunded); set => PaymentStatusFilter = (value ? PaymentStatusFilter | InvoiceFilterStatus.Refunded : PaymentStatusFilter ^ InvoiceFilterStatus.Refunded); }
        [IgnorePropertyModification]
        public bool ShowUnpaid { get => PaymentStatusFilter == InvoiceFilterStatus.All || PaymentStatusFilter.HasFlag(InvoiceFilterStatus.UnPaid); set => PaymentStatusFilter = (value ? PaymentStatusFilter | InvoiceFilterStatus.UnPaid : PaymentStatusFilter ^ InvoiceFilterStatus.UnPaid); }

        private bool showUserColumn = true;

        private bool showInvoiceActions = true;

        private bool showVoidTimeColumn = true;
        #endregion

        #region Methods

        /// <summary>
        /// Re-evaluates CanExecute for the invoice commands after the base reset. The null checks
        /// cover commands that were never assigned.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            PayCommand?.RaiseCanExecuteChanged();
            VoidCommand?.RaiseCanExecuteChanged();
            PrintCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only IsChecked changes update the header state, the total and the event.
        /// </summary>
        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            if (e.PropertyName == "IsChecked")
            {
                // Example: with 5 visible rows and 2 checked, AllChecked becomes null and
                // IsThreeState becomes true. With 5 of 5 checked it becomes true, and with 0 it
                // becomes false.
                var all = ItemsViewCount;
                var selected = GetViewItems().Where(iv => iv.IsChecked).Count();
                if (all > selected && selected > 0)
                {
                    IsThreeState = true;
                    // The backing field is written directly because the AllChecked setter would
                    // push the value into every item. Notifications are raised by hand below.
                    allChecked = null;
                }
                else if (all == selected && selected > 0)
                {
                    IsThreeState = false;
                    allChecked = true;
                }
                else if (selected == 0)
                {
                    IsThreeState = false;
                    allChecked = false;
                }
                else
                {
                    // Any other combination falls back to unchecked.
                    IsThreeState = false; allChecked = false;
                }
                RaisePropertyChanged("IsThreeState");
                RaisePropertyChanged("AllChecked");
                Recalculate();
                this.CheckedInvoicesChanged?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// A PaymentStatusFilter change schedules a refresh so OnFilter runs again. A SelectedItem
        /// change triggers a refund load.
        /// </summary>
        protected override async void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            if (args.PropertyName == "PaymentStatusFilter")
            {
                DeferrRefresh();
            }
            if (args.PropertyName == "SelectedItem")
                await LoadRefunds();
        }

        public override void InitFrom(IEnumerable<InvoiceViewModel> list)
        {
            base.InitFrom(list);
            Recalculate();
            RaisePropertyChanged("IsCheckColumnVisible");
        }

        /// <summary>
        /// Example: with the filter set to Paid|UnPaid, a Refunded invoice is hidden. Objects that
        /// are not InvoiceViewModel, and statuses outside these three, always pass.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            if (PaymentStatusFilter == InvoiceFilterStatus.All)
                return true;
            if (obj is InvoiceViewModel transaction)
            {
                if (!PaymentStatusFilter.HasFlag(InvoiceFilterStatus.Paid) && transaction.InvoiceStatus == InvoiceStatus.Paid)
                    return false;
                if (!PaymentStatusFilter.HasFlag(InvoiceFilterStatus.UnPaid) && transaction.InvoiceStatus == InvoiceStatus.UnPaid)
                    return false;
                if (!PaymentStatusFilter.HasFlag(InvoiceFilterStatus.Refunded) && transaction.InvoiceStatus == InvoiceStatus.Refunded)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sums over all Items, not only visible rows, so checked invoices hidden by the filter
        /// still count. Example: checked outstanding amounts of 10.00 and 2.50 give 12.50.
        /// </summary>
        private void Recalculate()
        {
            Outstanding = Items.Where(iv => iv.IsChecked).Select(iv => iv.Outstanding).Sum();
        }

        /// <summary>
        /// Only a voided selected invoice gets refunds. Its refund list is cleared first, and the
        /// refunds are then fetched by InvoiceId when a connected service is available.
        /// </summary>
        public async Task LoadRefunds()
        {
            if (SelectedItem is not null)
            {
                if (SelectedItem.IsVoided)
                {
                    try
                    {
                        // The reset runs on the UI dispatcher, and any exception it throws is
                        // swallowed. If there is no current Application, the reset is skipped.
                        Application.Current?.Dispatcher.Invoke(() => SelectedItem.InvoiceRefundsViewModel.Reset());
                    }
                    catch (Exception)
                    {
                    }
                    var service = ServiceManager.Current;
                    if (service != null && service.IsConnected)
                    {
                        // The invoice is captured before the await, so fetched refunds go to the
                        // invoice that was selected when the request started, even if the
                        // selection changes meanwhile.
                        var invoice = this.SelectedItem;
                        var result = await service.InvoiceRefundGetAsync(invoice.InvoiceId);
                        foreach (var item in result)
                        {
                            invoice.AddRefund(item);
                        }
                    }
                }
            }
        }
        #endregion

        public void OnImportsSatisfied()
        {
            // Sorts the view by CreatedTime, newest first.
            ItemsView.SortDescriptions.Add(new SortDescription("CreatedTime", ListSortDirection.Descending));
        }
    }
    #endregion
}
