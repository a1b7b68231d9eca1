/*
 * Runs the sales area of the manager, which covers the order screen plus lists of invoices,
 * deposit transactions, stock levels, stock transactions and register transactions. Composition
 * supplies the view models and services, and OnImportsSatisfied and Initialize then attach
 * commands and filter handlers. Entity events, filter edits, view switches and connection changes
 * all lead to RefreshCurrentView. That method debounces through the shared REFRESH_CTS and then
 * loads only the list for the current view type. Barcode and RFID scans select a user or add an
 * order line, and this only happens while the Sales view is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using IntegrationLib;
using Manager;
using Manager.Modules;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using POSDeviceService;
using ServerService;
using SharedLib;
using SharedLib.Dispatcher;
using SharedLib.Dispatcher.Exceptions;
using SharedLib.ViewModels;
using SkinInterfaces;
using Filter = System.Linq.Expressions.Filter;

namespace Manager.Modules
{
	/// <summary>
	/// Exported under its own type and as IManagerPlugableModule. It also receives RFID scans
	/// through IRFIDReceiver, and every Sale operation is asserted at class level.
	/// </summary>
	[PluginMetadata("MODULE_SALES", "1",
		Description = "MODULE_SALES_DESCRIPTION",
		IconResource = "appbar_shopping")]
	[ExportMetadata("DisplayOrder", 1)]
	[Export(typeof(IManagerPlugableModule))]
	[Export]
	[ClaimsPrincipalPermission(SecurityAction.Assert, Operation = "*", Resource = "Sale")]
	public class SalesModule : PlugableInitEnumerator, IRFIDReceiver
	{
		[ImportingConstructor]
		public SalesModule()
		{
		}

		[Import]
		private POSDeviceManagerService DeviceService { get; set; }

		[Import]
		private PrintService PrintService { get; set; }

		[Import]
		private SalesViewModel ViewModel { get; set; }

		[Import]
		private ProductOrderViewModel Orders { get; set; }

		[Import]
		private IUserMemberViewModelLocator UserLocator { get; set; }

		[Import]
		private IViewModelLocator<IUserOperatorViewModel> UserOperatorLocator { get; set; }

		[Import]
		private IViewModelLocator<RegisterViewModel> RegisterLocator { get; set; }

		[Import]
		private IViewModelLocator<ProductDisplayViewModel> ProductLocator { get; set; }

		[Import]
		private ServicesManagerService ServiceManager { get; set; }

		[Import]
		private SharedFunctionsModule Helper { get; set; }
		
        /// <summary>
        /// The composition container injects the SalesMainView instance through the protected
        /// setter. Initialize later binds this view to ViewModel.
        /// </summary>
        [Import(typeof(SalesMainView))]
		public override FrameworkElement MainView
		{
			get
			{
				return base.MainView;
			}

			protected set
			{
				base.MainView = value;
			}
		}

		/// <summary>
		/// Runs after imports are satisfied, so ViewModel and the services are available here.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// The order view's Binders collection gets a single item, a delete entry that invokes
			// the order DeleteCommand with false as its parameter.
			var rfidMenus = new List<ManagerMenuItemViewModel>();

			string deleteText = LocalizationService.Loc("DELETE");
			var deleteMenuItem = MenuService.CreateMenuItem(deleteText);
			deleteMenuItem.IsVectorIcon = true;
			deleteMenuItem.IconResource = "appbar_minus";
			deleteMenuItem.Command = ViewModel.ProductOrderViewModel.DeleteCommand;
			deleteMenuItem.CommandParameter = false;
			rfidMenus.Add(deleteMenuItem);

			ViewModel.ProductOrderViewModel.Binders = new ObservableCollection<IManagerMenuItemViewModel>(rfidMenus);

			this.MainView.DataContext = this.ViewModel;

			// Points cannot be selected as a payment method on this sales screen.
			this.ViewModel.ProductOrderViewModel.PaymentMethodsViewModel.DisallowMethod((int)PaymentMethodType.Points);

			// Edits to each list filter go through the same debounced refresh. Only the filter of
			// the visible view type decides what RefreshCurrentView loads.
			this.ViewModel.StockManagementViewModel.Filter.FilterPropertyChange += OnFilterPropertyChange;
			this.ViewModel.DepositTransactionsViewModel.Filter.FilterPropertyChange += OnFilterPropertyChange;
			this.ViewModel.InvoicesViewModel.Filter.FilterPropertyChange += OnFilterPropertyChange;
			// The invoice filter also raises plain PropertyChanged. Only a MaximumResults change
			// on it triggers a reload, as OnInvoicesFilterPropertyChanged shows.
			this.ViewModel.InvoicesViewModel.Filter.PropertyChanged += OnInvoicesFilterPropertyChanged;
			this.ViewModel.StockTransactionsViewModel.Filter.FilterPropertyChange += OnFilterPropertyChange;
			this.ViewModel.RegisterTransactionsViewModel.Filter.FilterPropertyChange += OnFilterPropertyChange;
			this.ViewModel.ViewTypeChanged += OnViewTypeChanged;

			// Applies the current printer configuration once at startup. OnConfigurationChanged
			// repeats this on every later configuration change.
			OnHardwareConfigChanged();
		}

		/// <summary>
		/// Claims are read again on each switch-in because the operator may have changed since the
		/// module was last shown.
		/// </summary>
		public override void OnSwitchingIn(IManagerPlugableModule previous)
		{
			base.OnSwitchingIn(previous);
						
			// These flags must be set before SelectFirstAvailableTab, which reads them to decide
			// whether the current tab may stay.
			this.ViewModel.CanViewInvoices = this.HasClaim(WelvinexClaimTypes.ManageInvoices);
			this.ViewModel.CanViewDeposits = this.HasClaim(WelvinexClaimTypes.ManageDeposits);
			this.ViewModel.CanViewRegisterTransactions = this.HasClaim(WelvinexClaimTypes.ManageRegisters);
			this.ViewModel.CanViewStock = this.HasClaim(WelvinexClaimTypes.ManageStocks);
			this.ViewModel.CanViewStockTransactions = this.HasClaim(WelvinexClaimTypes.ManageStockTransactions);

			// If the operator lacks the ProcessInvoices claim, receipt printing is switched on and
			// defaults to on. This overrides any printer setting applied earlier.
			if (!this.HasClaim(WelvinexClaimTypes.ProcessInvoices))
			{
				this.ViewModel.ProductOrderViewModel.PrintReceipts = true;
				this.ViewModel.ProductOrderViewModel.PrintReciptsEnableByDefault = true;
			}

			this.SelectFirstAvailableTab();

			this.ViewModel.ProductOrderViewModel.SetDefaultPaymentMethod();
			this.ViewModel.ProductOrderViewModel.ResetCommands();

			OnFocusCurrentView();
		}

		/// <summary>
		/// An async void handler, so every exception is caught here. Cancellation from a superseded
		/// refresh is expected and ignored, and any other error is only traced.
		/// </summary>
		protected async override void OnEntityEvent(object sender, IEntityEventArgs e)
		{
			base.OnEntityEvent(sender, e);

			try
			{
				// A stock movement changes on-hand figures, so the product stock alerts in the
				// order view are updated before the list reloads.
				if (e is EntityEventArgs<StockTransaction>)
				{
					this.ViewModel.ProductOrderViewModel.Products.UpdateStockAlerts();

					await RefreshCurrentView();
				}
				else if (e is EntityEventArgs<DepositTransaction>)
				{
					await RefreshCurrentView();
				}
				else if (e is EntityEventArgs<Invoice>)
				{
					await RefreshCurrentView();
				}
				else if (e is EntityEventArgs<ProductOrder>)
				{
					await RefreshCurrentView();
				}
				else if (e is EntityEventArgs<UserPermission>)
				{
					this.ViewModel.CanViewInvoices = this.HasClaim(WelvinexClaimTypes.ManageInvoices);
					this.ViewModel.CanViewDeposits = this.HasClaim(WelvinexClaimTypes.ManageDeposits);
					this.ViewModel.CanViewRegisterTransactions = this.HasClaim(WelvinexClaimTypes.ManageRegisters);
					this.ViewModel.CanViewStock = this.HasClaim(WelvinexClaimTypes.ManageStocks);
					this.ViewModel.CanViewStockTransactions = this.HasClaim(WelvinexClaimTypes.ManageStockTransactions);

					this.SelectFirstAvailableTab();

					this.Orders.ResetCommands();
				}
				else if (e.EntityType.IsSubclassOf(typeof(ProductBase)))
				{
					this.ViewModel.ProductOrderViewModel.Products.UpdateStockAlerts();
				}
				else if (e is EntityEventArgs<UserGroup>)
				{
					this.Orders.ResetCommands();
				}
				else if (e is EntityEventArgs<UserMember>)
				{
					this.Orders.ResetCommands();
				}
			}
			catch (OperationCanceledException)
			{

			}
			catch (Exception ex)
			{
				this.TraceException(ex);
			}
		}

		/// <summary>
		/// Shared by every refresh. Each RefreshCurrentView cancels the previous source and
		/// replaces it. Each Get* method reads the token at its start, so a newer refresh makes
		/// older loads throw instead of overwriting the list.
		/// </summary>
		private CancellationTokenSource REFRESH_CTS = new CancellationTokenSource();

		/// <summary>
		/// Returns true only when the scan was used to select a user. It returns false while a user
		/// detail is showing, outside the Sales view, or when no user has the card UID.
		/// </summary>
		public bool HandleRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
		{
			if (UserDetailModule.IsShowingUserDetail)
			{
				return false;
			}

			if (this.ViewModel.CurrentViewType == SalesViewType.Sales)
			{
				var foundUser = this.UserLocator.UserBySmartCard(e.UIDString);
				if (foundUser != null)
				{
					this.SetCurrentUser(foundUser);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Payment methods are recomputed only when the balance change belongs to the user selected
		/// on the order. This can change which methods are available.
		/// </summary>
		protected override void OnUserBalanceChangeCompleted(object sender, UserBalanceEventArgs e)
		{
			base.OnUserBalanceChangeCompleted(sender, e);

			if (this.ViewModel.ProductOrderViewModel.UserFilterViewModel.CurrentUserId == e.UserId)
			{
				ViewModel.ProductOrderViewModel.ProcessMethods();
			}
		}

		/// <summary>
		/// On disconnect the pending order is reset, the selected user and product filter are
		/// cleared, and the view returns to Sales, so nothing is left pointing at data from the
		/// lost connection.
		/// </summary>
		protected async override void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
		{
			base.OnServiceConnectionStateChanged(sender, e);
			if (!e.IsConnected)
			{
				await ((SelectViewModelBaseOfType<ProductOrderLineViewModel, ProductOrderView>)this.Orders).ResetAsync();
				this.Orders.UserFilterViewModel.SelectedItem = null;
				this.Orders.Products.Filter = null;
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}
		}

		protected override void OnConfigurationChanged(object sender, EventArgs e)
		{
			base.OnConfigurationChanged(sender, e);
			this.OnHardwareConfigChanged();
		}
		
		/// <summary>
		/// Commands are attached here because the imported view models exist only after composition
		/// fills the properties. Each ClaimAwareCommand pairs a can-execute check with its handler.
		/// </summary>
		public override void OnImportsSatisfied()
		{
			base.OnImportsSatisfied();

			this.ViewModel.InvoicesViewModel.PayCommand = new ClaimAwareCommand<object, object>(
				OnCanPayOnInvoiceCommand,
				OnPayOnInvoiceCommand);

			this.ViewModel.InvoicesViewModel.VoidCommand = new ClaimAwareCommand<object, object>(
				OnCanVoidInvoiceCommand,
				OnVoidInvoiceCommand);

			this.ViewModel.InvoicesViewModel.PrintCommand = new ClaimAwareCommand<object, object>(
				OnCanPrintInvoiceCommand,
				OnPrintInvoiceCommand);

			this.ViewModel.DepositTransactionsViewModel.VoidCommand = new ClaimAwareCommand<object, object>(
				OnCanVoidDepositCommand,
				OnVoidDepositCommand);

			// The barcode scanner exists only after devices initialize, so the scan handler is
			// attached from OnDevicesInitialized rather than here.
			DeviceService.DevicesInitialized += OnDevicesInitialized;
		}

		/// <summary>
		/// Focus is handled first. After that the side panel shows the filter view of the selected
		/// list, and then that list is loaded with no delay.
		/// </summary>
		private async void OnViewTypeChanged(object sender, EventArgs e)
		{
			this.OnFocusCurrentView();

			switch (this.ViewModel.CurrentViewType)
			{
				case SalesViewType.DepositTransactions:
					this.SideView = this.ViewModel.DepositTransactionsViewModel.Filter.ViewCore;
					break;
				case SalesViewType.Invoices:
					this.SideView = this.ViewModel.InvoicesViewModel.Filter.ViewCore;
					break;
				case SalesViewType.StockTransactions:
					this.SideView = this.ViewModel.StockTransactionsViewModel.Filter.ViewCore;
					break;
				case SalesViewType.StockManagement:
					this.SideView = this.ViewModel.StockManagementViewModel.Filter.ViewCore;
					break;
				case SalesViewType.RegisterTransactions:
					this.SideView = this.ViewModel.RegisterTransactionsViewModel.Filter.ViewCore;
					break;
				// OpenOrders leaves the current side view in place. Only the default case clears
				// it.
				case SalesViewType.OpenOrders:
					break;
				default:
					this.SideView = null;
					break;
			}

			try
			{
				await RefreshCurrentView();
			}
			catch (OperationCanceledException)
			{

			}
			catch (Exception ex)
			{
				this.TraceException(ex);
			}
		}

		/// <summary>
		/// Waits 1000 ms before loading. A further filter edit within that time cancels the pending
		/// delay, and the resulting OperationCanceledException is swallowed, so rapid edits end up
		/// as a single load.
		/// </summary>
		private async void OnFilterPropertyChange(object sender, FilterPropertyChangeEventArgs e)
		{
			try
			{
				await RefreshCurrentView(1000);
			}
			catch (OperationCanceledException)
			{

			}
			catch (Exception ex)
			{
				this.TraceException(ex);
			}
		}

		/// <summary>
		/// Filter properties other than MaximumResults are ignored here, as are changes made while
		/// the Invoices view is not current.
		/// </summary>
		private async void OnInvoicesFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (this.ViewModel.CurrentViewType != SalesViewType.Invoices)
				{
					return;
				}

				if (e.PropertyName != "MaximumResults")
				{
					return;
				}

				await RefreshCurrentView(1000);
			}
			catch(OperationCanceledException)
			{

			}
			catch(Exception ex)
			{
				this.TraceException(ex);
			}
		}

		/// <summary>
		/// If no barcode scanner is configured, nothing is attached and scans are never handled.
		/// </summary>
		private void OnDevicesInitialized(object sender, EventArgs e)
		{
			var scanner = DeviceService.BarcodeScanner;

			if (scanner != null)
			{
				scanner.ScanDataEvent += OnBarcodeScanned;
			}
		}

		/// <summary>
		/// Scans are ignored unless this module is the current one and the Sales view is shown.
		/// </summary>
		private async void OnBarcodeScanned(object sender, ScannerDataEventArgs e)
		{
			if (!this.IsCurrentModule)
			{
				return;
			}

			try
			{
				if (this.ViewModel.CurrentViewType == SalesViewType.Sales)
				{
					// Try to scan user card
					var userId = this.UserLocator.EnumerableSource.Where(user => e.Match(user.UserName)).Select(user => user.Id as int?).FirstOrDefault();
					if (userId.HasValue)
					{
						this.ViewModel.ProductOrderViewModel.UserFilterViewModel.SelectUser(userId);
					}
					else
					{
						// Try to scan product
						var foundProduct = this.ProductLocator.EnumerableSource.Where(product => e.Match(product.Barcode, true)).SingleOrDefault();
						if (foundProduct != null)
						{
							// The raw scan data is passed along with the product id when the order
							// line is created or updated.
							await this.ViewModel.ProductOrderViewModel.CreateOrUpdateOrderLine(foundProduct.Id, e.RawData);
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.TraceException(ex);
			}
		}
		

		/// <summary>
		/// Only invoice view models that are not already voided can be voided.
		/// </summary>
		private bool OnCanVoidInvoiceCommand(object param)
		{
			if (param is InvoiceViewModel invoice)
			{
				if (invoice.IsVoided)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "VoidInvoices", Resource = "Sale")]
		private async void OnVoidInvoiceCommand(object param)
		{
			try
			{
				if (param is InvoiceViewModel invoice)
				{
					var TARGET_MODEL = ViewModel.InvoicesViewModel;

					// After the void succeeds, the invoice list commands are re-evaluated and
					// refunds are reloaded, so the voided state and any refund appear.
					await this.Helper.InvoiceVoidAsync(invoice);

					TARGET_MODEL.ResetCommands();

					await ViewModel.InvoicesViewModel.LoadRefunds();
				}
			}
			catch (AccessDeniedException ex)
			{
				var message = ex.Message;
				switch(ex.Message)
				{
					case "VoidClosedShiftInvoices":
						message = LocalizationService.Loc("ERROR_CANNOT_VOID_CLOSED_SHIFT_INVOICES");
						break;

					case "VoidOtherOperatorInvoices":
						message = LocalizationService.Loc("ERROR_CANNOT_VOID_OTHER_OPERATOR_INVOICES");
						break;

					case "VoidPastDaysInvoices":
						message = this.LocalizationService.Loc("ERROR_CANNOT_VOID_PREVIOUS_BUSINESS_DAY_INVOICES");
						break;

					case "VoidUsedTimeInvoices":
						message = LocalizationService.Loc("ERROR_CANNOT_VOID_USED_TIME_INVOICES");
						break;
				}

				await this.MessageService.ShowErrorMessageAsync(message);
			}
			catch(Welvinex.Server.Exceptions.FiscalPrinterException ex)
			{
				await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
			}
			catch (Exception ex)
			{
				await this.ShowErrorMessageAsync(ex);
			}
		}

		/// <summary>
		/// Only deposit transactions of type Payment that are not voided can be voided. All other
		/// types and parameters are rejected.
		/// </summary>
		private bool OnCanVoidDepositCommand(object param)
		{
			if (param is DepositTransactionViewModel transaction)
			{
				if (transaction.Type == DepositTransactionType.Payment)
				{
					if (transaction.IsVoided)
					{
						return false;
					}

					return true;
				}
			}

			return false;
		}

		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "VoidDeposits", Resource = "Sale")]
		private async void OnVoidDepositCommand(object param)
		{
			try
			{
				if (param is DepositTransactionViewModel transaction)
				{
					var TARGET_MODEL = this.ViewModel;

					await this.Helper.DepositVoidAsync(transaction);

					TARGET_MODEL.ResetCommands();
				}
			}
			catch (AccessDeniedException ex)
			{
				// Unlike invoice voids, the refusal message is shown as received, with no
				// localization mapping.
				var message = ex.Message;
				await this.MessageService.ShowErrorMessageAsync(message);
			}
			catch (Welvinex.Server.Exceptions.FiscalPrinterException ex)
			{
				await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
			}
			catch (Exception ex)
			{
				await this.ShowErrorMessageAsync(ex);
			}
		}

		

		/// <summary>
		/// Paying is blocked for voided invoices and for invoices in Refunded status. Any other
		/// invoice view model may be paid.
		/// </summary>
		private bool OnCanPayOnInvoiceCommand(object param)
		{
			if (param is InvoiceViewModel invoice)
			{
				if (invoice.IsVoided)
				{
					return false;
				}
				if (invoice.InvoiceStatus == InvoiceStatus.Refunded)
				{
					return false;
				}

				return true;
			}
			return false;
		}

		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		private async void OnPayOnInvoiceCommand(object param)
		{
			try
			{
				if (param is InvoiceViewModel invoice)
				{
					// Helper receives the message service, so it can show its own prompts or
					// results during payment.
					await this.Helper.PayOnInvoiceAsync(invoice.InvoiceId, this.MessageService);
				}
			}
			catch (Welvinex.Server.Exceptions.DepositException ex)
			{
				await UserFriendlyErrors.ShowDepositError(this.MessageService, this.LocalizationService, ex);
			}
			catch(Welvinex.Server.Exceptions.FiscalPrinterException ex)
			{
				await UserFriendlyErrors.ShowFiscalPrinterError(this.MessageService, this.LocalizationService, ex);
			}
			catch (Exception ex)
			{
				await this.ShowErrorMessageAsync(ex);
			}
		}

		/// <summary>
		/// Printing needs both a printer configuration and an invoice view model as the parameter.
		/// </summary>
		private bool OnCanPrintInvoiceCommand(object param)
		{
			if (!this.DeviceService.HasPrinterConfiguration)
			{
				return false;
			}

			return param is InvoiceViewModel;
		}

		[ClaimsPrincipalPermission(SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		private async void OnPrintInvoiceCommand(object param)
		{
			if (param is InvoiceViewModel invoice)
			{
				try
				{
					// The printer configuration is checked again at execution because it can
					// change after the command's availability was last evaluated.
					if (this.DeviceService.HasPrinterConfiguration)
					{
						await this.PrintService.PrintInvoiceReceiptAsync(invoice.InvoiceId);
					}
				}
				catch (Exception ex)
				{
					await this.ShowErrorMessageAsync(ex);
				}
			}
		}

		/// <summary>
		/// Any current tab the operator may no longer view falls back to Sales. A permitted tab
		/// stays selected.
		/// </summary>
		private void SelectFirstAvailableTab()
		{
			if (this.ViewModel.CurrentViewType == SalesViewType.Invoices && !this.ViewModel.CanViewInvoices)
			{
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}

			if (this.ViewModel.CurrentViewType == SalesViewType.DepositTransactions && !this.ViewModel.CanViewDeposits)
			{
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}

			if (this.ViewModel.CurrentViewType == SalesViewType.RegisterTransactions && !this.ViewModel.CanViewRegisterTransactions)
			{
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}

			if (this.ViewModel.CurrentViewType == SalesViewType.StockManagement && !this.ViewModel.CanViewStock)
			{
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}

			if (this.ViewModel.CurrentViewType == SalesViewType.StockTransactions && !this.ViewModel.CanViewStockTransactions)
			{
				this.ViewModel.CurrentViewType = SalesViewType.Sales;
			}
		}

		/// <summary>
		/// A printer counts as configured only when it has a name. In that case both receipt flags
		/// follow its ReceiptPrintEnabled setting. Without one, receipts default to on and
		/// HasReceiptPrinter is false.
		/// </summary>
		private void OnHardwareConfigChanged()
		{
			var printerConfig = this.ConfigurationService.GetConfiguration().Devices?.Printer;
			var viewModel = this.ViewModel.ProductOrderViewModel;

			if (printerConfig?.Name != null)
			{
				viewModel.PrintReceipts = printerConfig.ReceiptPrintEnabled;
				viewModel.PrintReciptsEnableByDefault = printerConfig.ReceiptPrintEnabled;
				viewModel.HasReceiptPrinter = true;
			}
			else
			{
				viewModel.PrintReceipts = true;
				viewModel.PrintReciptsEnableByDefault = true;
				viewModel.HasReceiptPrinter = false;
			}

			// The cash drawer command re-evaluates its availability, since the printer state it
			// may depend on has just changed.
			viewModel.OpenCashDrawerCommand?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Only the Sales view receives keyboard focus, and its stock alerts are updated as well.
		/// Other view types do nothing here.
		/// </summary>
		private void OnFocusCurrentView()
		{
			System.Windows.FrameworkElement CURRENT_VIEW = null;

			try
			{
				switch (this.ViewModel.CurrentViewType)
				{
					case SalesViewType.Sales:
						this.ViewModel.ProductOrderViewModel.Products.UpdateStockAlerts();
						CURRENT_VIEW = this.ViewModel.ProductOrderViewModel.ViewCore;
						break;
					default:
						break;
				}
			}
			catch (Exception ex)
			{
				this.TraceException(ex);
			}

			if (CURRENT_VIEW != null)
			{
				// Focusing is queued on the view's dispatcher. If the view is not loaded yet, a
				// Loaded handler that removes itself after one call sets focus later. Otherwise
				// focus is set at once. A faulted dispatcher task is only traced.
				CURRENT_VIEW.Dispatcher.InvokeAsync(() =>
				{
					RoutedEventHandler onLoaded = null;
					onLoaded = (s, e) =>
					{
						Keyboard.Focus(CURRENT_VIEW);
						CURRENT_VIEW.Loaded -= onLoaded;
					};

					if (!CURRENT_VIEW.IsLoaded)
					{
						CURRENT_VIEW.Loaded += onLoaded;
					}
					else
					{
						onLoaded(CURRENT_VIEW, new RoutedEventArgs());
					}
				}).Task.ContinueWith((t) =>
					this.TraceException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
			}
		}

		public void SetCurrentUser(UserMemberViewModel user)
		{
			this.ViewModel.ProductOrderViewModel.UserFilterViewModel.SelectedItem = user;
		}

		/// <summary>
		/// Does nothing when there is no connected service. For example, with delay 1000 two calls
		/// 300 ms apart cancel the first delay, and only the second goes on to load.
		/// </summary>
		private async Task RefreshCurrentView(int delay = 0)
		{
			// terminate early if not connected
			if (this.CurrentService?.IsConnected != true)
			{
				return;
			}

			this.REFRESH_CTS.Cancel();
			this.REFRESH_CTS = new CancellationTokenSource();
			// With the default delay of 0 this completes at once, because the new token has not
			// been cancelled.
			await Task.Delay(delay, this.REFRESH_CTS.Token);

			// Sales and OpenOrders have no case here, so a refresh on those views loads nothing.
			switch (this.ViewModel.CurrentViewType)
			{
				case SalesViewType.DepositTransactions:
					await this.GetDepositTransactions();
					break;
				case SalesViewType.Invoices:
					await this.GetInvoices();
					break;
				case SalesViewType.StockManagement:
					await this.GetStockLevels();
					break;
				case SalesViewType.StockTransactions:
					await this.GetStockTransactions();
					break;
				case SalesViewType.RegisterTransactions:
					await this.GetRegisterTransactions();
					break;
			}
		}
		
		/// <summary>
		/// Loads stock for every non-deleted, stock-controlled product that passes the product
		/// filter. On-hand values are worked out in one of three ways before the stock filter is
		/// applied.
		/// </summary>
		private async Task GetStockLevels()
		{
			var cancellationToken = this.REFRESH_CTS.Token;

			var filterModel = this.ViewModel.StockManagementViewModel.Filter;

			var stockFilters = filterModel.GetFilters();
			var productFilters = filterModel.GetProductFilters();

			// Paging is cleared so the server returns all stock rows. Each product looks up its
			// row in this full set.
			stockFilters.Skip = null;
			stockFilters.Take = null;

			var stockLevels = await this.CurrentService.StockGetAsync(stockFilters);

			// Checks whether a newer refresh began while the server call was running, and stops
			// before building stale rows.
			cancellationToken.ThrowIfCancellationRequested();

			var productFilterExp = productFilters.GetExpression<ProductDisplayViewModel>().Compile();
			var products = this.ProductLocator.EnumerableSource
				.Where(productFilterExp)
				.Where(x => !x.IsDeleted && x.StockOptions.HasFlag(StockOptionType.IsStockControlled));

			var stockLevelViewModels = new List<StockManagementItemViewModel>();

			foreach(var product in products)
			{
				var model = this.CompositionService.GetExportedValue<StockManagementItemViewModel>();

				model.Product = product;

				// A product that draws from another stock product shows whole units of its own.
				// For example, 10 on hand with a StockProductAmount of 2.5 gives 4. A zero or
				// negative stock or amount gives 0.
				if (product.StockOptions.HasFlag(StockOptionType.UsesStockProduct) && product.StockProductId.HasValue)
				{
					model.StockProduct = this.ProductLocator.TryGetViewModel(product.StockProductId.Value);

					var levelItem = stockLevels.SingleOrDefault(x => x.ProductId == product.StockProductId.GetValueOrDefault());
					if (levelItem != null)
					{
						model.OnHand =
								(levelItem.OnHand <= decimal.Zero || product.StockProductAmount <= decimal.Zero)
								? decimal.Zero
								: (levelItem.OnHand / product.StockProductAmount);
					}
				}
				else if (product.Type == ProductType.Bundled && !product.BundleStockOptions.HasFlag(BundleStockOptionType.IsBundleStockControlled))
				{
					var bundle = (ProductBundle)(await this.ServiceManager.Current.ProductGetAsync(product.Id));
					int available = int.MaxValue;

					foreach (var bundledProduct in bundle.BundledProducts)
					{
						var bp = this.ProductLocator.TryGetViewModel(bundledProduct.ProductId);

						if (bp.StockOptions.HasFlag(StockOptionType.IsStockControlled))
						{
							// A stock-controlled component with no stock row counts as 0, so the
							// whole bundle shows 0.
							var bundleStock = 0;

							if (bp.StockOptions.HasFlag(StockOptionType.UsesStockProduct))
							{
								var stockLevel = stockLevels.SingleOrDefault(a => a.ProductId == bp.StockProductId);
								if (stockLevel != null)
								{
									bundleStock =
										(stockLevel.OnHand <= decimal.Zero || bp.StockProductAmount <= decimal.Zero || bundledProduct.Quantity <= decimal.Zero)
										? 0
										: (int)(stockLevel.OnHand / bp.StockProductAmount / bundledProduct.Quantity);
								}
							}
							else
							{
								var stockLevel = stockLevels.SingleOrDefault(a => a.ProductId == bundledProduct.ProductId);
								if (stockLevel != null)
								{
									bundleStock =
										(stockLevel.OnHand <= decimal.Zero || bundledProduct.Quantity <= decimal.Zero)
										? 0
										: (int)(stockLevel.OnHand / bundledProduct.Quantity);
								}
							}

							available = Math.Min(available, bundleStock);
						}
					}

					// No component was stock-controlled, so the minimum was never lowered. Such a
					// bundle is reported as 0 rather than unlimited.
					if (available == int.MaxValue)
					{
						available = 0;
					}

					model.OnHand = available;
				}
				else
				{
					var levelItem = stockLevels.SingleOrDefault(x => x.ProductId == product.Id);
					if (levelItem != null)
					{
						model.OnHand = levelItem.OnHand;
					}
				}

				// OutOfStock keeps only rows with OnHand at or below zero. StockBelowThreshold
				// keeps rows with OnHand at or below the product's StockAlert. Rows that are
				// dropped become null and are skipped.
				if (filterModel.ProductFilter.HasValue)
				{
					if (filterModel.ProductFilter.Value == ProductStockFilterTypes.OutOfStock)
					{
						if (model.OnHand > decimal.Zero)
						{
							model = null;
						}
					}
					else if (filterModel.ProductFilter.Value == ProductStockFilterTypes.StockBelowThreshold)
					{

						if (model.OnHand > product.StockAlert)
						{
							model = null;
						}
					}
				}

				if (model != null)
				{
					stockLevelViewModels.Add(model);
				}
			}

			this.ViewModel.StockManagementViewModel.InitFrom(stockLevelViewModels);
		}

		/// <summary>
		/// Merges the server result into the existing invoice list instead of replacing it. Rows
		/// that are still present keep their view model instances, and these are updated in place.
		/// </summary>
		private async Task GetInvoices()
		{
			var cToken = this.REFRESH_CTS.Token;

			var filters = this.ViewModel.InvoicesViewModel.Filter.GetFilters();

			// Lines, payments, voids, order and shift are requested with each invoice, so
			// FromSource receives them in a single call.
			filters.Includes.Add(nameof(Invoice.InvoiceLines));
			filters.Includes.Add(nameof(Invoice.InvoicePayments));
			filters.Includes.Add(nameof(Invoice.Voids));
			filters.Includes.Add(nameof(Invoice.ProductOrder));
			filters.Includes.Add(nameof(Invoice.Shift));

			var filteredInvoices = await this.CurrentService.InvoiceGetAsync(filters, false);

			cToken.ThrowIfCancellationRequested();

			var view = this.ViewModel.InvoicesViewModel;

			// Both dictionaries are keyed by invoice id. A duplicate id in either the server
			// result or the current list would make ToDictionary throw.
			var FILTERED_INVOICES = filteredInvoices.ToDictionary(INVOICE => INVOICE.Id, INVOICE => INVOICE);

			var CURRENT_INVOICES = view.Items.ToDictionary(INVOICE => INVOICE.InvoiceId, INVOICE => INVOICE);

			// REMOVE FILTERED GONE FROM CURRENT

			var removeOrderInvoices = (

				from INVOICE in CURRENT_INVOICES
				where !FILTERED_INVOICES.ContainsKey(INVOICE.Key)
				select INVOICE.Value

				);

			// UPDATE CURRENT LIST

			var updateOrderInvoices = (

				from INVOICE in CURRENT_INVOICES
				where FILTERED_INVOICES.ContainsKey(INVOICE.Key)
				select INVOICE.Value

				);

			// ADD FILTERED NEW TO CURRENT

			var addOrderInvoices = FILTERED_INVOICES
				.Where(INVOICE => !CURRENT_INVOICES.ContainsKey(INVOICE.Key))
				.Select(INVOICE =>
				{
					// New invoice view models are created only when AddRange enumerates this
					// query. Existing rows have already been updated by then.
					var invoiceViewModel = this.CompositionService.GetExportedValue<InvoiceViewModel>();
					invoiceViewModel.FromSource(INVOICE.Value);
					return invoiceViewModel;
				});

			foreach(var INVOICE in updateOrderInvoices)
			{
				var source = FILTERED_INVOICES[INVOICE.InvoiceId];

				INVOICE.FromSource(source);
			}

			view.RemoveRange(removeOrderInvoices);

			view.AddRange(addOrderInvoices);

			// Pay and void availability depends on invoice status, so both commands re-evaluate
			// after the merge.
			view?.PayCommand.RaiseCanExecuteChanged();
			view?.VoidCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Unlike invoices, this list is cleared first and rebuilt in full from the server result.
		/// </summary>
		private async Task GetDepositTransactions()
		{
			var cToken = this.REFRESH_CTS.Token;

			(this.ViewModel.DepositTransactionsViewModel as SelectViewModelBaseOfType<DepositTransactionViewModel, DepositTransactionsView>).Items = null;

			var filters = this.ViewModel.DepositTransactionsViewModel.Filter.GetExtenedFilter();

			var transactions = await this.CurrentService.DepositTransactionInfoGetAsync(filters);

			cToken.ThrowIfCancellationRequested();

			// The token is checked for each row, so a newer refresh stops the rebuild partway
			// through. ToList runs the mapping at this point, before the final check and
			// assignment.
			var viewModel = transactions.Select(x =>
			{
				cToken.ThrowIfCancellationRequested();
				var itemViewModel = this.CompositionService.GetExportedValue<DepositTransactionViewModel>();
				itemViewModel.FromSource(x);

				// The customer is resolved from the locator cache. The operator is filled only
				// when the transaction records a creator.
				itemViewModel.User = this.UserLocator.TryGetViewModel(x.UserId);

				if (x.CreatedById.HasValue)
				{
					itemViewModel.UserOperator = this.UserOperatorLocator.TryGetViewModel(x.CreatedById.Value);
				}

				return itemViewModel;
			}).ToList();

			cToken.ThrowIfCancellationRequested();
			(this.ViewModel.DepositTransactionsViewModel as SelectViewModelBaseOfType<DepositTransactionViewModel, DepositTransactionsView>).Items = viewModel;
			this.ViewModel.DepositTransactionsViewModel.VoidCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Rebuilds the stock transaction list in full each time. The list is emptied first, so it
		/// stays blank while loading.
		/// </summary>
		private async Task GetStockTransactions()
		{
			(this.ViewModel.StockTransactionsViewModel as SelectViewModelBaseOfType<StockTransactionViewModel, StockTransactionsView>).Items = null;

			var cToken = this.REFRESH_CTS.Token;

			var filtersViewModel = this.ViewModel.StockTransactionsViewModel.Filter;

			var filters = filtersViewModel.GetFilters();

			var stock = await this.CurrentService.StockTransactionGetAsync(filters);

			cToken.ThrowIfCancellationRequested();

			var viewModel = stock.Select(x =>
			{
				cToken.ThrowIfCancellationRequested();
				var itemViewModel = this.CompositionService.GetExportedValue<StockTransactionViewModel>();

				itemViewModel.FromSource(x);

				// When a transaction has a source product, Product is set from SourceProductId and
				// SourceProduct from ProductId. The amount and on-hand values then come from the
				// source fields, with a missing value read as 0.
				if (x.SourceProductId.HasValue)
				{
					itemViewModel.Product = this.ProductLocator.TryGetViewModel(x.SourceProductId.GetValueOrDefault());
					itemViewModel.SourceProduct = this.ProductLocator.TryGetViewModel(x.ProductId);
					itemViewModel.Amount = x.SourceProductAmount.GetValueOrDefault();
					itemViewModel.OnHand = x.SourceProductOnHand.GetValueOrDefault();
				}
				else
				{
					itemViewModel.Product = this.ProductLocator.TryGetViewModel(x.ProductId);
					itemViewModel.Amount = x.Amount;
					itemViewModel.OnHand = x.OnHand;
				}

				if (x.CreatedById.HasValue)
				{
					itemViewModel.UserOperator = this.UserOperatorLocator.TryGetViewModel(x.CreatedById.Value);
				}

				return itemViewModel;
			}).ToList();

			cToken.ThrowIfCancellationRequested();

			(this.ViewModel.StockTransactionsViewModel as SelectViewModelBaseOfType<StockTransactionViewModel, StockTransactionsView>).Items = viewModel;
		}

		/// <summary>
		/// Rebuilds the register transaction list in the same way as the deposit list, resolving
		/// each row's register and, when present, its creating operator from the locators.
		/// </summary>
		private async Task GetRegisterTransactions()
		{
			var cToken = this.REFRESH_CTS.Token;

			(this.ViewModel.RegisterTransactionsViewModel as SelectViewModelBaseOfType<RegisterTransactionViewModel, RegisterTransactionsView>).Items = null;

			var filters = this.ViewModel.RegisterTransactionsViewModel.Filter.GetExtenedFilter();

			var transactions = await this.CurrentService.RegisterTransactionGetAsync(filters);

			cToken.ThrowIfCancellationRequested();

			var viewModel = transactions.Select(x =>
			{
				cToken.ThrowIfCancellationRequested();
				var itemViewModel = this.CompositionService.GetExportedValue<RegisterTransactionViewModel>();
				itemViewModel.FromSource(x);
				itemViewModel.Register = this.RegisterLocator.TryGetViewModel(x.RegisterId);

				if (x.CreatedById.HasValue)
				{
					itemViewModel.UserOperator = this.UserOperatorLocator.TryGetViewModel(x.CreatedById.Value);
				}

				return itemViewModel;
			}).ToList();

			// A last cancellation check keeps an older load from replacing the list after a newer
			// refresh has started.
			cToken.ThrowIfCancellationRequested();
			(this.ViewModel.RegisterTransactionsViewModel as SelectViewModelBaseOfType<RegisterTransactionViewModel, RegisterTransactionsView>).Items = viewModel;
		}
	}
}
