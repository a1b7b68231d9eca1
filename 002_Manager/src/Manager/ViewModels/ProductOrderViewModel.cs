using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace Manager.ViewModels
{
    /// <summary>
    /// The order of the sales screen and of the sale dialog: its lines with quantities, prices, taxes and points, the user
    /// it is sold to, the payment method, and the invoicing of the order.
    /// </summary>
    [Export]
    public class ProductOrderViewModel : ItemsListViewModelBase<ProductOrderLineViewModel, ProductOrderView>, IPartImportsSatisfiedNotification
    {
        #region Fields

        private bool printReceipts = true;
        private bool printReciptsEnableByDefault = true;
        private bool hasReceiptPrinter;
        private bool disallowUserSelection;
        private bool multipleUsersMode;
        private int? multipleUsersHostGroup;
        private UserGroupViewModel multipleUsersUserGroup;
        private int multipleUsersUserGroupId;
        private ObservableCollection<MultiUserSaleViewModel> users;
        private MultiUserSaleViewModel selectedUser;
        private ObservableCollection<IManagerMenuItemViewModel> binders;
        private decimal subTotal;
        private decimal taxTotal;
        private decimal total;
        private int pointsTotal;
        private IExecutionChangedAwareCommand addProductCommand;
        private IExecutionChangedAwareCommand increaseCommand;
        private IExecutionChangedAwareCommand decreaseCommand;
        private IExecutionChangedAwareCommand customPriceCommand;
        private IExecutionChangedAwareCommand payWithPointsCommand;
        private IExecutionChangedAwareCommand openCashDrawerCommand;
        private readonly HashSet<int> invoicedUserIds = new HashSet<int>();

        #endregion

        #region Constructors

        [ImportingConstructor]
        public ProductOrderViewModel(ProductOrderView view)
            : base(view)
        {
            IsItemsPropertyChangeTracking = true;
        }

        #endregion

        #region Imports

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ProductFilterViewModel Products { get; protected set; }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public UserFilterViewModel UserFilterViewModel { get; protected set; }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public PaymentMethodsViewModel PaymentMethodsViewModel { get; protected set; }

        [Import]
        private IViewModelLocator<ProductDisplayViewModel> ProductLocator { get; set; }

        [Import]
        private ServicesManagerService ServiceManager { get; set; }

        [Import]
        private ManagerMessageService MessageService { get; set; }

        [Import]
        private LocalizationService LocalizationService { get; set; }

        [Import]
        private PrintService PrintService { get; set; }

        [Import]
        private POSDeviceManagerService DeviceService { get; set; }

        [Import]
        private ShiftManagerModule ShiftManager { get; set; }

        [Import]
        private Manager.Services.ICompositionService CompositionService { get; set; }

        #endregion

        #region Properties

        [IgnorePropertyModification]
        public ObservableCollection<IManagerMenuItemViewModel> Binders
        {
            get { return binders; }
            set { SetProperty(ref binders, value); }
        }

        [IgnorePropertyModification]
        public bool PrintReceipts
        {
            get { return printReceipts; }
            set { SetProperty(ref printReceipts, value); }
        }

        [IgnorePropertyModification]
        public bool PrintReciptsEnableByDefault
        {
            get { return printReciptsEnableByDefault; }
            set { SetProperty(ref printReciptsEnableByDefault, value); }
        }

        [IgnorePropertyModification]
        public bool HasReceiptPrinter
        {
            get { return hasReceiptPrinter; }
            set { SetProperty(ref hasReceiptPrinter, value); }
        }

        [IgnorePropertyModification]
        public bool DisallowUserSelection
        {
            get { return disallowUserSelection; }
            set { SetProperty(ref disallowUserSelection, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the order is sold to the users of <see cref="Users"/> instead of the user
        /// of the user filter.
        /// </summary>
        [IgnorePropertyModification]
        public bool MultipleUsersMode
        {
            get { return multipleUsersMode; }
            set { SetProperty(ref multipleUsersMode, value); }
        }

        [IgnorePropertyModification]
        public int? MultipleUsersHostGroup
        {
            get { return multipleUsersHostGroup; }
            set { SetProperty(ref multipleUsersHostGroup, value); }
        }

        [IgnorePropertyModification]
        public UserGroupViewModel MultipleUsersUserGroup
        {
            get { return multipleUsersUserGroup; }
            set { SetProperty(ref multipleUsersUserGroup, value); }
        }

        [IgnorePropertyModification]
        public int MultipleUsersUserGroupId
        {
            get { return multipleUsersUserGroupId; }
            set { SetProperty(ref multipleUsersUserGroupId, value); }
        }

        [IgnorePropertyModification]
        public ObservableCollection<MultiUserSaleViewModel> Users
        {
            get { return users; }
            set { SetProperty(ref users, value); }
        }

        /// <summary>
        /// Gets or sets the user the order is sold to in multiple users mode; the entry without a host stands for all users.
        /// </summary>
        [IgnorePropertyModification]
        public MultiUserSaleViewModel SelectedUser
        {
            get { return selectedUser; }
            set { SetProperty(ref selectedUser, value); ResetCommands(); }
        }

        [IgnorePropertyModification]
        public decimal SubTotal
        {
            get { return subTotal; }
            protected set { SetProperty(ref subTotal, value); }
        }

        [IgnorePropertyModification]
        public decimal TaxTotal
        {
            get { return taxTotal; }
            protected set { SetProperty(ref taxTotal, value); }
        }

        [IgnorePropertyModification]
        public decimal Total
        {
            get { return total; }
            protected set { SetProperty(ref total, value); }
        }

        [IgnorePropertyModification]
        public int PointsTotal
        {
            get { return pointsTotal; }
            protected set { SetProperty(ref pointsTotal, value); }
        }

        #endregion

        #region Commands

        public IExecutionChangedAwareCommand AddProductCommand
        {
            get { return addProductCommand ?? (addProductCommand = new SimpleCommand<object, object>(param => param is ProductDisplayViewModel, OnAddProductCommand)); }
        }

        public IExecutionChangedAwareCommand IncreaseCommand
        {
            get { return increaseCommand ?? (increaseCommand = new SimpleCommand<object, object>(param => param is ProductOrderLineViewModel, OnIncreaseCommand)); }
        }

        public IExecutionChangedAwareCommand DecreaseCommand
        {
            get { return decreaseCommand ?? (decreaseCommand = new SimpleCommand<object, object>(param => param is ProductOrderLineViewModel line && line.Quantity > 1, OnDecreaseCommand)); }
        }

        public IExecutionChangedAwareCommand CustomPriceCommand
        {
            get { return customPriceCommand ?? (customPriceCommand = new SimpleCommand<object, object>(param => param is ProductOrderLineViewModel, OnCustomPriceCommand)); }
        }

        /// <summary>
        /// Gets the command that switches a line between paying with money and paying with points.
        /// </summary>
        public IExecutionChangedAwareCommand PayWithPointsCommand
        {
            get { return payWithPointsCommand ?? (payWithPointsCommand = new SimpleCommand<object, object>(param => param is ProductOrderLineViewModel line && line.UnitPointsPrice > 0, OnPayWithPointsCommand)); }
        }

        public IExecutionChangedAwareCommand OpenCashDrawerCommand
        {
            get { return openCashDrawerCommand ?? (openCashDrawerCommand = new SimpleCommand<object, object>(param => DeviceService?.HasAnyCashDrawer == true, OnOpenCashDrawerCommand)); }
        }

        private async void OnAddProductCommand(object param)
        {
            try
            {
                await CreateOrUpdateOrderLine(((ProductDisplayViewModel)param).Id, null);
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        private async void OnIncreaseCommand(object param)
        {
            var line = (ProductOrderLineViewModel)param;
            try
            {
                if (await HasStockAsync(line.ProductId, 1))
                {
                    line.Quantity++;
                    Recalculate(line);
                }
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        private void OnDecreaseCommand(object param)
        {
            var line = (ProductOrderLineViewModel)param;
            line.Quantity--;
            Recalculate(line);
        }

        private void OnCustomPriceCommand(object param)
        {
            var line = (ProductOrderLineViewModel)param;
            var dialog = CompositionService.GetExportedValue<CustomPriceViewModel>();
            dialog.ProductName = line.DisplayName;
            if (dialog.ShowDialog() == true)
            {
                line.UnitPrice = dialog.ResultAmount;
                line.CustomPrice = true;
                Recalculate(line);
            }
        }

        private void OnPayWithPointsCommand(object param)
        {
            var line = (ProductOrderLineViewModel)param;
            line.PayType = line.PayType == OrderLinePayType.Points ? OrderLinePayType.All : OrderLinePayType.Points;
            Recalculate(line);
        }

        private async void OnOpenCashDrawerCommand(object param)
        {
            try
            {
                await DeviceService.OpenAllCashDrawersAsync();
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        protected override bool OnCanAcceptCommand(object parameter)
        {
            if (!HasItems || !IsValid)
                return false;

            if (MultipleUsersMode)
                return SelectedUser != null;

            var user = UserFilterViewModel.SelectedItem;
            if (PointsTotal > 0 && (user == null || UserFilterViewModel.PointsBalance < PointsTotal))
                return false;

            var method = PaymentMethodsViewModel.SelectedItem;
            if (Total > 0 && method == null)
                return false;

            return method?.Id != (int)PaymentMethodType.Deposit || (user != null && user.Deposits >= Total);
        }

        /// <summary>
        /// Invoices the order to its user or users, paid in full with the selected payment method, and prints the receipt.
        /// </summary>
        protected override async void OnAcceptCommand(object parameter)
        {
            try
            {
                if (!await ShiftManager.PreFinancalCheckAsync())
                    return;

                var method = PaymentMethodsViewModel.SelectedItem;
                var userIds = !MultipleUsersMode ? new[] { UserFilterViewModel.CurrentUserId ?? 0 }
                    : SelectedUser.HostId < 0 ? Users.Where(x => x.UserId.HasValue && !invoicedUserIds.Contains(x.UserId.Value)).Select(x => x.UserId.Value).ToArray()
                    : new[] { SelectedUser.UserId ?? 0 };

                ProductOrder order = null;
                List<Payment> payments = null;
                foreach (var userId in userIds)
                {
                    order = new ProductOrder { UserId = userId };
                    foreach (var line in Items)
                    {
                        line.UserId = userId;
                        order.OrderLines.Add(line.ToSource());
                    }

                    payments = new List<Payment>();
                    if (Total > 0 && method != null)
                        payments.Add(new Payment { PaymentMethodId = method.Id, Amount = Total, AmountReceived = Total });

                    var invoice = await OnOrderInvoice(order, payments, method?.Options.HasFlag(PaymentMethodOptionType.Cash) == true);
                    invoicedUserIds.Add(userId);
                    if (invoice != null && PrintReceipts && HasReceiptPrinter)
                        await PrintService.PrintInvoiceReceiptAsync(invoice.Id);
                }

                invoicedUserIds.Clear();
                if (method?.Id == (int)PaymentMethodType.Cash && DeviceService.HasAnyCashDrawer)
                    await DeviceService.OpenAllCashDrawersAsync();

                Reset();
                Recalculate(null);
                PrintReceipts = PrintReciptsEnableByDefault;
                SetDefaultPaymentMethod();

                await OnOrderAccepted(order, payments);
            }
            catch (DepositException ex)
            {
                await UserFriendlyErrors.ShowDepositError(MessageService, LocalizationService, ex);
            }
            catch (FiscalPrinterException ex)
            {
                await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, ex);
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        protected override void OnClearCommand(object parameter)
        {
            base.OnClearCommand(parameter);
            invoicedUserIds.Clear();
            Recalculate(null);
        }

        protected override void OnRemoveCommand(object parameter)
        {
            base.OnRemoveCommand(parameter);
            Recalculate(null);
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            IncreaseCommand.RaiseCanExecuteChanged();
            DecreaseCommand.RaiseCanExecuteChanged();
            PayWithPointsCommand.RaiseCanExecuteChanged();
            OpenCashDrawerCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Methods

        public void SelectUser(int userId)
        {
            UserFilterViewModel.SelectUser(userId);
        }

        public void SetDefaultPaymentMethod()
        {
            if (!PaymentMethodsViewModel.SetCurrent(PaymentMethodType.Cash))
                PaymentMethodsViewModel.SelectFirstOrDefault();
        }

        /// <summary>
        /// Allows the deposit payment method only when the user's deposits cover the order.
        /// </summary>
        public void ProcessMethods()
        {
            var user = UserFilterViewModel.SelectedItem;
            if (user != null && user.Deposits >= Total)
                PaymentMethodsViewModel.EnableMethod(PaymentMethodType.Deposit);
            else
                PaymentMethodsViewModel.DisableMethod(PaymentMethodType.Deposit);

            ResetCommands();
        }

        /// <summary>
        /// Adds one of the product to the order: raises the quantity of its line or adds a line priced for the user's group;
        /// refused when the product cannot be sold or its stock does not cover the quantity.
        /// </summary>
        public async Task CreateOrUpdateOrderLine(int productId, byte[] rawData)
        {
            var product = ProductLocator.TryGetViewModel(productId);
            if (product == null)
                return;

            if (product.OrderOptions.HasFlag(OrderOptionType.CannotBePurchased))
            {
                await MessageService.ShowWarningMessageAsync(LocalizationService.Loc("PRODUCT_SALE_DISALLOWED"));
                return;
            }

            var line = Items.FirstOrDefault(x => x.ProductId == productId && !x.CustomPrice && x.RawData == null && rawData == null);
            if (!await HasStockAsync(productId, 1))
                return;

            if (line != null)
            {
                line.Quantity++;
                Recalculate(line);
                return;
            }

            var service = ServiceManager.Current;
            var entity = await service.ProductGetAsync(productId);
            var taxes = (await service.TaxGetAsync()).ToDictionary(x => x.Id);
            var groupId = MultipleUsersMode ? MultipleUsersUserGroupId : UserFilterViewModel.UserGroupId;
            var groupPrice = entity.UserGroupPrices.FirstOrDefault(x => x.IsEnabled && x.UserGroupId == groupId);

            line = new ProductOrderLineViewModel
            {
                ProductId = productId,
                DisplayName = entity.Name,
                Description = entity.Description,
                Type = entity is ProductTime ? OrderLineType.ProductTime : OrderLineType.Product,
                ProductType = product.Type,
                Quantity = 1,
                UnitListPrice = entity.Price,
                UnitPrice = groupPrice?.Price ?? entity.Price,
                UnitPointsListPrice = entity.PointsPrice,
                UnitPointsPrice = groupPrice?.PointsPrice ?? entity.PointsPrice ?? 0,
                UnitCost = entity.Cost,
                TaxRate = entity.Taxes.Where(x => x.IsEnabled && taxes.ContainsKey(x.TaxId)).Sum(x => taxes[x.TaxId].Value),
                PurchaseOptions = entity.PurchaseOptions,
                OrderOptions = entity.OrderOptions,
                StockOptions = entity.StockOptions,
                UserId = UserFilterViewModel.CurrentUserId ?? 0,
                RawData = rawData,
            };

            Add(line);
            Recalculate(line);
        }

        /// <summary>
        /// Gets a value indicating whether the stock of a stock controlled product covers the quantity added to what the
        /// order's lines already hold of it; warns when not.
        /// </summary>
        private async Task<bool> HasStockAsync(int productId, decimal quantity)
        {
            quantity += Items.Where(x => x.ProductId == productId).Sum(x => x.Quantity);
            var product = ProductLocator.TryGetViewModel(productId);
            if (product == null || !product.StockOptions.HasFlag(StockOptionType.IsStockControlled))
                return true;

            var usesStockProduct = product.StockOptions.HasFlag(StockOptionType.UsesStockProduct) && product.StockProductId.HasValue;
            var available = await ServiceManager.Current.StockGetLogicalAsync(usesStockProduct ? product.StockProductId.Value : productId);
            if (available == null || available >= quantity * (usesStockProduct ? product.StockProductAmount : 1))
                return true;

            await MessageService.ShowWarningMessageAsync(LocalizationService.Loc(quantity > 1 ? "PRODUCT_SALE_EXCEEDS_STOCK" : "PRODUCT_SALE_OUT_OF_STOCK"));
            return false;
        }

        /// <summary>
        /// Computes the totals of the line (prices include tax) and of the order.
        /// </summary>
        private void Recalculate(ProductOrderLineViewModel line)
        {
            if (line != null)
            {
                var byPoints = line.PayType == OrderLinePayType.Points;
                line.Total = byPoints ? 0 : decimal.Round(line.UnitPrice * line.Quantity, 2);
                line.PointsTotal = byPoints ? (int)(line.UnitPointsPrice * line.Quantity) : 0;
                line.PreTaxTotal = decimal.Round(line.Total / (1 + line.TaxRate / 100), 2);
                line.TaxTotal = line.Total - line.PreTaxTotal;
            }

            SubTotal = Items.Sum(x => x.PreTaxTotal);
            TaxTotal = Items.Sum(x => x.TaxTotal);
            Total = Items.Sum(x => x.Total);
            PointsTotal = Items.Sum(x => x.PointsTotal);
            ProcessMethods();
        }

        protected virtual Task<Invoice> OnOrderInvoice(ProductOrder order, IEnumerable<Payment> payments, bool receiptOverride)
        {
            return ServiceManager.Current.ProductOrderInvoiceAsync(order, payments, receiptOverride);
        }

        protected virtual Task OnOrderAccepted(ProductOrder order, IEnumerable<Payment> payments)
        {
            return Task.CompletedTask;
        }

        private void OnUserChanged(object sender, SelectedChangeEventArgs<UserMemberViewModel> e)
        {
            ProcessMethods();
        }

        #endregion

        #region IPartImportsSatisfiedNotification

        public void OnImportsSatisfied()
        {
            UserFilterViewModel.SelectedChanged += OnUserChanged;
            PaymentMethodsViewModel.SelectedChanged += (sender, e) => ResetCommands();
            SetDefaultPaymentMethod();
        }

        #endregion
    }
}
