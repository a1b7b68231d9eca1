/*
 * Backs the close-balance screen, where a user's selected invoices are settled with one or more
 * payments. Initialize wraps the invoices, sets the amount due and may pre-fill payments from the
 * user's deposits. After that, the numpad's accept command adds or tops up a payment for the
 * method picked in PaymentMethodsViewModel. Changes to checked invoices, payments or the overall
 * method in PaymentsFullMethodViewModel all refresh TotalRequired, the command states and
 * IsPartialPayment. The wiring is set up in OnImportsSatisfied, so it is in place only after
 * composition has filled every import.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloseBalanceViewModel :
        ViewAwareViewModel<CloseBalanceView>,
        IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public CloseBalanceViewModel(CloseBalanceView view) : base(view)
        {
        }

        [Import]
        public NumpadViewModel NumpadViewModel { get; private set; }

        [Import]
        public PaymentsViewModel PaymentsViewModel { get; private set; }

        /// <summary>
        /// Chooses the overall way of paying; it is the only selector given the Custom entry, and
        /// choosing Custom shows the split-payment area through IsVisible.
        /// </summary>
        [Import]
        public PaymentMethodsViewModel PaymentsFullMethodViewModel { get; private set; }

        /// <summary>
        /// Chooses which method each amount entered on the numpad is booked against in
        /// OnAcceptPaymentCommand.
        /// </summary>
        [Import]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; private set; }

        [Import]
        public PaymentUserViewModel UserViewModel { get; protected set; }

        [Import]
        public InvoicesViewModel InvoicesViewModel { get; protected set; }

        [Import]
        private IViewModelLocator<IUserOperatorViewModel> UserOperatorLocator { get; set; }

        [Import]
        private CompositionService CompositionService { get; set; }

        [Import]
        protected ConfigurationService ConfigurationService { get; private set; }       

        public IExecutionChangedAwareCommand AcceptCommand { get; internal set; }

        #region IsActive

        private bool isActive;

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value);
        }

        #endregion

        #region IsVisible

        private bool isvisible;

        /// <summary>
        /// Only set from the overall-method handler: true exactly while Custom is the overall
        /// method.
        /// </summary>
        public bool IsVisible
        {
            get => isvisible;
            private set => SetProperty(ref isvisible, value);
        }

        #endregion
               

        #region IsSingleInvoice

        public bool IsSingleInvoice { get; set; }

        #endregion

        /// <summary>
        /// True only when every condition holds: a single invoice, Custom as the overall method, a
        /// positive amount due, and less paid than due. For example, 50 due and 30 paid gives true;
        /// 0 due or 50 paid gives false.
        /// </summary>
        public bool IsPartialPayment
        {
            get
            {
                if (IsSingleInvoice)
                {
                    if (PaymentsFullMethodViewModel.SelectedItem?.Id == (int)PaymentMethodType.Custom)
                    {
                        if (PaymentsViewModel.TotalRequired > 0)
                            return PaymentsViewModel.TotalRequired > PaymentsViewModel.TotalPaid;
                    }
                }
                return false;
            }
        }

        bool OnCanAcceptPaymentCommand(object param) => true;

        /// <summary>
        /// Runs when the numpad accepts. The parameter must be the entered amount as a decimal,
        /// because it is cast directly. Payments are kept at one per method: entering Cash 20 and
        /// then Cash 5 leaves a single Cash payment of 25.
        /// </summary>
        void OnAcceptPaymentCommand(object param)
        {
            var currentPaymentMethod = PaymentMethodsViewModel.SelectedItem;
            // With no method selected, the entry is dropped without adding anything.
            if (currentPaymentMethod is null)
                return;
            var p = PaymentsViewModel.Items.Where(x => x.PaymentMethodId == currentPaymentMethod.Id).SingleOrDefault();
            decimal amount = (decimal)param;
            if (p is null)
            {
                var payment = new PaymentViewModel
                {
                    Amount = amount,
                    PaymentMethod = currentPaymentMethod,
                    PaymentMethodId = currentPaymentMethod.Id
                };
                PaymentsViewModel.Add(payment);
            }
            else
                p.Amount += amount;

            // The command states and IsPartialPayment depend on the payment totals, so they are
            // refreshed after each entry.
            ResetCommands();
        }

        /// <summary>
        /// Loads the invoices to close, all checked, and sets the amount due to their outstanding
        /// total. With useSuitablePaymentMethod, it may also pick a method or pre-fill payments
        /// from the user's deposits. Throws on a null sequence.
        /// </summary>
        public void Initialize(IEnumerable<Invoice> invoices, bool useSuitablePaymentMethod = true)
        {
            if (invoices == null)
                throw new ArgumentNullException(nameof(invoices));

            // Each invoice gets a fresh composed InvoiceViewModel, checked by default so it counts
            // toward the outstanding total.
            var vms = invoices.Select(e => CompositionService.GetExportedValue<InvoiceViewModel>().Init(initializer => {
                initializer.IsChecked = true;
                initializer.FromSource(e);
            }));
            InvoicesViewModel.InitFrom(vms);
            var outstanding = InvoicesViewModel.Outstanding;
            PaymentsViewModel.TotalRequired = outstanding;

            if (useSuitablePaymentMethod is true)
            {
                // If the deposits cover the whole debt and the Deposit method is usable, the
                // overall method becomes Deposit and no payments are added.
                if (UserViewModel.SelectedItem?.Deposits >= outstanding &&
                    PaymentMethodsViewModel.IsPaymentMethodUsable(PaymentMethodType.Deposit))
                    PaymentsFullMethodViewModel.SetCurrent(PaymentMethodType.Deposit);
                else
                {
                    var config = ConfigurationService.GetConfiguration();
                    if (config != null)
                        if (config.Financial?.AlwaysUseDeposits ?? false)
                            if (UserViewModel.SelectedItem?.Deposits > 0)
                            {
                                // The configuration asks for deposits to be spent even when they
                                // fall short, so the bill is split. Example: 100 outstanding and
                                // 30 in deposits give a Deposit payment of 30 and a payment of 70
                                // in the other method.
                                var depositMethod = PaymentMethodsViewModel.Items
                                    .Where(a => a.Id == (int)PaymentMethodType.Deposit).FirstOrDefault();
                                if (depositMethod.IsEnabled && depositMethod.IsManager)
                                {
                                    PaymentsFullMethodViewModel.SetCurrent(PaymentMethodType.Custom);
                                    var payment = new PaymentViewModel
                                    {
                                        Amount = UserViewModel.SelectedItem.Deposits,
                                        PaymentMethod = depositMethod,
                                        PaymentMethodId = depositMethod.Id
                                    };
                                    PaymentsViewModel.Add(payment);
                                    // Candidates for the remainder are enabled manager methods
                                    // that are Cash, Voucher or have an id above Custom. Cash is
                                    // preferred, otherwise the lowest id; if none qualifies, only
                                    // the deposit payment is added.
                                    var otherMethods = PaymentMethodsViewModel.Items
                                        .Where(a => a.IsEnabled is true && a.IsManager is true
                                            && (a.Id == (int)PaymentMethodType.Cash || a.Id == (int)PaymentMethodType.Voucher || a.Id > (int)PaymentMethodType.Custom))
                                        .ToList();
                                    PaymentMethodViewModel selectedPm = null;
                                    var exPm = otherMethods.Where(a => a.Id == (int)PaymentMethodType.Cash).FirstOrDefault();
                                    if (exPm != null)
                                        selectedPm = exPm;
                                    else
                                        selectedPm = otherMethods.OrderBy(a => a.Id).FirstOrDefault();
                                    if (selectedPm != null)
                                    {
                                        var payment2 = new PaymentViewModel
                                        {
                                            Amount = InvoicesViewModel.Outstanding - UserViewModel.SelectedItem.Deposits,
                                            PaymentMethod = selectedPm,
                                            PaymentMethodId = selectedPm.Id
                                        };
                                        PaymentsViewModel.Add(payment2);
                                    }
                                }
                            }
                }
            }
            ResetCommands();
        }

        /// <summary>
        /// Ids of the invoices still checked; the set keeps each id once.
        /// </summary>
        public HashSet<int> GetInvoices() =>
                new HashSet<int>(InvoicesViewModel.Items.Where(iv => iv.IsChecked).Select(iv => iv.InvoiceId));

        #region Event Handlers

        /// <summary>
        /// The numpad's accept command is owned by this view model (set in OnImportsSatisfied), so
        /// its can-execute state is refreshed here as well.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            AcceptCommand?.RaiseCanExecuteChanged();
            NumpadViewModel?.AcceptCommand?.RaiseCanExecuteChanged();
        }

        private void OnPaymentsFullMethodViewModelSelectedChanged(object sender, SelectedChangeEventArgs<PaymentMethodViewModel> e)
        {
            IsVisible = e.Current?.Id == (int)PaymentMethodType.Custom;
            ResetCommands();
            RaisePropertyChanged(nameof(IsPartialPayment));
        }

        private void OnPaymentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ResetCommands();
            RaisePropertyChanged(nameof(IsPartialPayment));
        }

        /// <summary>
        /// Unchecking or checking an invoice changes what must be paid, so TotalRequired is
        /// recalculated from the checked invoices.
        /// </summary>
        private void OnCheckedInvoicesChanged(object sender, EventArgs e)
        {
            PaymentsViewModel.TotalRequired = InvoicesViewModel.Outstanding;
            ResetCommands();
            RaisePropertyChanged(nameof(IsPartialPayment));
        }

        #endregion

        private void PaymentsViewModel_PaymentsChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(IsPartialPayment));
        }

        /// <summary>
        /// Called by MEF once all imports are set; every imported view model is used here, so none
        /// of this can run in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            InvoicesViewModel.ShowUserColumn = false;
            InvoicesViewModel.ShowInvoiceActions = false;
            InvoicesViewModel.ShowFilters = false;
            InvoicesViewModel.ShowVoidTimeColumn = false;
            InvoicesViewModel.ShowCheckBoxes = true;
            InvoicesViewModel.RowDetailsVisibilityMode = System.Windows.Controls.DataGridRowDetailsVisibilityMode.Collapsed;

            InvoicesViewModel.CheckedInvoicesChanged += OnCheckedInvoicesChanged;

            // Replaces the numpad's accept action so amounts entered become payments on this
            // screen.
            NumpadViewModel.AcceptCommand = new SimpleCommand<object, object>(OnCanAcceptPaymentCommand, OnAcceptPaymentCommand);

            // Points is disallowed in both selectors before their first item is selected.
            PaymentMethodsViewModel.DisallowMethod(PaymentMethodType.Points);
            PaymentMethodsViewModel.SelectFirstOrDefault();

            PaymentsViewModel.PaymentsChanged += PaymentsViewModel_PaymentsChanged;

            // Subscribed before the initial selection below, so IsVisible is set for that first
            // choice if SelectFirstOrDefault raises SelectedChanged.
            PaymentsFullMethodViewModel.SelectedChanged += OnPaymentsFullMethodViewModelSelectedChanged;

            PaymentsFullMethodViewModel.DisallowMethod(PaymentMethodType.Points);
            PaymentsFullMethodViewModel.ShowCustomMethod = true;
            PaymentsFullMethodViewModel.SelectFirstOrDefault();

            PaymentsViewModel.INotifyCollectionChanged.CollectionChanged += OnPaymentsCollectionChanged;
        }
    }
}
