/*
 * View models and MEF-composed section modules for a user detail screen. UserDetailViewModel hosts
 * the exported IUserDetailSectionModule parts and hides some of them based on the user type and
 * two permission flags. Each section module loads its rows in StartAsync from CurrentService,
 * keyed by User.Id, hands them to its own items-list view model through InitFrom, and wires
 * commands and sorting in OnImportsSatisfied. The invoices section also reloads when invoices of
 * the shown user are added or removed. It allows one reload at a time through a semaphore, cancels
 * superseded reloads through a shared CancellationTokenSource, and merges the results into
 * existing rows by invoice id.
 */
using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data.SqlTypes;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Resources;

namespace Manager.ViewModels
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class UserDetailViewModel : SelectViewModelBaseOfType<IUserDetailSectionModule, UserDetailView>
	{
		[ImportingConstructor]
		public UserDetailViewModel(UserDetailView view)
			: base(view)
		{
		}

		public ObservableCollection<IManagerMenuItemViewModel> Binders
		{
			get
			{
				return binders;
			}
			set
			{
				SetProperty(ref binders, value, nameof(Binders));
			}
		}
		private ObservableCollection<IManagerMenuItemViewModel> binders;

		public IUserMemberViewModel User
		{
			get
			{
				return user;
			}
			set
			{
				SetProperty(ref user, value, nameof(User));
			}
		}
		private IUserMemberViewModel user;

		public byte[] UserPicture
		{
			get
			{
				return userPicture;
			}
			// Only code in this assembly can replace the picture, but any binding can read it.
			internal set
			{
				SetProperty(ref userPicture, value, nameof(UserPicture));
			}
		}
		private byte[] userPicture;

		public string RedNote
		{
			get
			{
				return redNote;
			}
			set
			{
				SetProperty(ref redNote, value, nameof(RedNote));
			}
		}
		private string redNote;

		public bool NotePopupOpen
		{
			get
			{
				return notePopupOpen;
			}
			set
			{
				SetProperty(ref notePopupOpen, value, nameof(NotePopupOpen));
			}
		}
		private bool notePopupOpen;

		/// <summary>
		/// Plain auto-properties that raise no PropertyChanged; only OnFilter reads them.
		/// </summary>
		public bool CanViewInvoices { get; set; }

		public bool CanViewDeposits { get; set; }

		/// <summary>
		/// Decides which sections are shown. The profile section is hidden for guest users,
		/// invoices are hidden without CanViewInvoices, and transactions are hidden without
		/// CanViewDeposits. Every other section is left to the base filter.
		/// </summary>
		protected override bool OnFilter(object obj)
		{
			if ((User is UserGuestViewModel) && (obj is UserDetailProfileSectionModule))
				return false;

			if ((obj is UserDetailInvoicesSectionModule) && CanViewInvoices == false)
				return false;

			if ((obj is UserDetailTransactionsSectionModule) && CanViewDeposits == false)
				return false;

			return base.OnFilter(obj);
		}

		protected override void OnResetCommands()
		{
			base.OnResetCommands();

			// Extends the base command reset to the menu items in Binders; the null-conditional
			// skips this while no collection has been assigned.
			Binders?.BinderRaiseExecChanged();
		}

		public SkinInterfaces.IExecutionChangedAwareCommand SetPictureCommand
		{
			get
			{
				return _setPictureCommand;
			}

			// Unlike the other properties, this setter raises PropertyChanged even when the same
			// command is assigned again.
			set
			{
				_setPictureCommand = value;
				RaisePropertyChanged(nameof(SetPictureCommand));
			}
		}
		private SkinInterfaces.IExecutionChangedAwareCommand _setPictureCommand;
	}

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class UserDetailDialogViewModel : SharedLib.ViewModels.DialogViewModelBase<Views.BaseDialog>
	{
		[ImportingConstructor]
		public UserDetailDialogViewModel(Views.BaseDialog dialog)
			: base(dialog)
		{
			// Width is pinned to 1024 by equal min, actual and max values. Height is clamped to
			// exactly 780, so sizing to content cannot change it.
			ViewCore.MinWidth = 1024;
			ViewCore.Width = 1024;
			ViewCore.MaxWidth = 1024;
			ViewCore.MinHeight = 780;
			ViewCore.MaxHeight = 780;
			ViewCore.SizeToContent = SizeToContent.Height;
		}

	}

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export(typeof(IUserDetailSectionModule))]
	public class UserDetailTimeProductsSectionModule : UserDetailSectionModuleBase, IPartImportsSatisfiedNotification
	{
		[Import]
		UserDetailTimeProductsViewModel ViewModel { get; set; }

		/// <summary>
		/// Disables delete for a missing entry, for a deleted user, or for an entry already deleted
		/// or voided. Expired or depleted entries still pass here, but OnDeleteCommand returns
		/// early for them.
		/// </summary>
		protected bool OnCanDeleteCommand(global::ServerService.UserProductTime param)
		{
			if (param == null) return false;
			if (User?.IsDeleted == true) return false;
			return param.IsDeleted != true && param.IsVoided != true;
		}

		[System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Operation = "DeleteTimePurchases", Resource = "Sale")]
		protected async void OnDeleteCommand(global::ServerService.UserProductTime param)
		{
			var productTime = param;

			if (productTime == null || productTime.IsDeleted || productTime.IsExpired || productTime.IsDepleted || productTime.IsVoided)
				return;

			IDeletable il;
			// Any type other than Time is deleted as a fixed-time invoice line. Both variants
			// carry only the invoice line id that MarkDeletedAsync receives.
			if (productTime.Type != ServerService.UserProductTimeType.Time)
				il = new InvoiceLineTimeFixed() { Id = productTime.InvoiceLineId };
			else
				il = new InvoiceLineTime() { Id = productTime.InvoiceLineId };

			try
			{
				if (await DetailMessageService.ShowDeleteSingleMessageAsync(productTime.ProductName)
					== ManagerMessageDialogResult.Yes)
				{
					// The server delete comes first, so a failure leaves the local IsDeleted flag
					// untouched. The deferred refresh then re-runs OnFilter, which hides the entry
					// unless ShowDeleted is on.
					await CurrentService.MarkDeletedAsync(il);
					productTime.IsDeleted = true;
					ViewModel.DeferrRefresh();
				}
			}
			catch (Exception ex)
			{
				await DetailMessageService.ShowExceptionMessageAsync(ex);
			}
		}

		public override object View => ViewModel.View;

		public override async Task StartAsync()
		{
			// Requires User to be set before the section starts, since User.Id is dereferenced.
			IEnumerable<UserProductTime> ITEMS = await CurrentService.UserProductTimeGetAsync(User.Id);
			ViewModel.InitFrom(ITEMS);
		}

		public override void OnImportsSatisfied()
		{
			IconResource = "appbar_clock";
			this.Header = LocalizationService.LocUpper("TIME_PRODUCTS");

			ViewModel.DeleteCommand = new SkinInterfaces.ClaimAwareCommand<UserProductTime, UserProductTime>(
					OnCanDeleteCommand, OnDeleteCommand
				) as SkinInterfaces.IExecutionChangedAwareCommand;

			// Live sorting keeps rows ordered newest purchase first, even when item values change
			// after loading.
			ViewModel.LiveShapingView.IsLiveSorting = true;
			ViewModel.ItemsView.SortDescriptions.Add(new SortDescription("PurchaseDate", ListSortDirection.Descending));

		}
	}

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class UserDetailTimeProductsViewModel : ItemsListViewModelBaseOfType<UserProductTime, UserDetailTimeProductsView>
	{
		[ImportingConstructor]
		public UserDetailTimeProductsViewModel(UserDetailTimeProductsView view)
			: base(view)
		{
		}

		[IgnorePropertyModification]
		public bool ShowActive
		{
			get
			{
				return showActive;
			}
			set
			{
				SetProperty(ref this.showActive, value, nameof(ShowActive));
			}
		}
		/// <summary>
		/// Only ShowActive starts on, so a fresh list shows just active entries. Assigning these
		/// public fields directly bypasses notification and therefore the refresh in
		/// OnPropertyChanged.
		/// </summary>
		public bool showActive = true;

		[IgnorePropertyModification]
		public bool ShowDeleted
		{
			get
			{
				return showDeleted;
			}
			set
			{
				SetProperty(ref this.showDeleted, value, nameof(ShowDeleted));
			}
		}
		public bool showDeleted;

		[IgnorePropertyModification]
		public bool ShowExpired
		{
			get
			{
				return showExpired;
			}
			set
			{
				SetProperty(ref this.showExpired, value, nameof(ShowExpired));
			}
		}
		public bool showExpired;

		[IgnorePropertyModification]
		public bool ShowDepleted
		{
			get
			{
				return showDepleted;
			}
			set
			{
				SetProperty(ref this.showDepleted, value, nameof(ShowDepleted));
			}
		}
		public bool showDepleted;

		[IgnorePropertyModification]
		public bool ShowVoided
		{
			get
			{
				return showVoided;
			}
			set
			{
				SetProperty(ref this.showVoided, value, nameof(ShowVoided));
			}
		}
		public bool showVoided;

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
		{
			base.OnPropertyChanged(sender, args);

			// A change to any of the five visibility flags defers a refresh so OnFilter is
			// re-applied.
			if (args.PropertyName == nameof(ShowActive) ||
				args.PropertyName == nameof(ShowDeleted) ||
				args.PropertyName == nameof(ShowDepleted) ||
				args.PropertyName == nameof(ShowExpired) ||
				args.PropertyName == nameof(ShowVoided))
			{
				this.DeferrRefresh();
			}
		}

		/// <summary>
		/// An entry is shown when any enabled flag matches it. The expired and active categories
		/// exclude deleted, depleted and voided entries, so those appear only through their own
		/// flags. For example, an expired and voided entry with ShowExpired on and ShowVoided off
		/// gives filter_OnlyExpired false and is hidden.
		/// </summary>
		protected override bool OnFilter(object obj)
		{
			var USER_PRODUCT_TIME = obj as UserProductTime;

			var filter_OnlyExpired = (USER_PRODUCT_TIME.IsExpired && !USER_PRODUCT_TIME.IsDeleted && !USER_PRODUCT_TIME.IsDepleted && !USER_PRODUCT_TIME.IsVoided);
			var filter_OnlyActive = (!USER_PRODUCT_TIME.IsExpired && !USER_PRODUCT_TIME.IsDeleted && !USER_PRODUCT_TIME.IsDepleted && !USER_PRODUCT_TIME.IsVoided);

			if (ShowVoided && USER_PRODUCT_TIME.IsVoided) return true;
			if (ShowDepleted && USER_PRODUCT_TIME.IsDepleted) return true;
			if (ShowDeleted && USER_PRODUCT_TIME.IsDeleted) return true;
			if (ShowExpired && filter_OnlyExpired) return true;
			if (ShowActive && filter_OnlyActive) return true;

			return false;
		}

	}

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export(typeof(IUserDetailSectionModule))]
	public class UserDetailSessionSectionModule : UserDetailSectionModuleBase
	{
		[Import]
		UserDetailSessionsSectionViewModel ViewModel { get; set; }

		public override object View => ViewModel.View;

		protected override void OnEntityEvent(object sender, IEntityEventArgs e)
		{
			base.OnEntityEvent(sender, e);
		}

		public override void OnImportsSatisfied()
		{
			base.OnImportsSatisfied();

			IconResource = "appbar_billing";
			this.Header = LocalizationService.LocUpper("SESSIONS");
			// Sessions are listed newest first by StartTime.
			ViewModel.ItemsView.SortDescriptions.Add(new SortDescription("StartTime", ListSortDirection.Descending));

		}

		public override async Task StartAsync()
		{
			IEnumerable<UserSessionInfo> ITEMS = await CurrentService.UserSessionInfoGetAsync(User.Id);
			ViewModel.InitFrom(ITEMS);
		}
	}

	[Export]
	public class UserDetailSessionsSectionViewModel : ItemsListViewModelBaseOfType<UserSessionInfo, UserDetailSessionsView>
	{
		[ImportingConstructor]
		public UserDetailSessionsSectionViewModel(UserDetailSessionsView view)
			: base(view)
		{
		}
	}

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export(typeof(IUserDetailSectionModule))]
	public class UserDetailInvoicesSectionModule : UserDetailSectionModuleBase
	{
		/// <summary>
		/// RequiredCreationPolicy.NonShared gives this module its own InvoicesViewModel instance.
		/// The column, checkbox and command settings below therefore stay local to this section.
		/// </summary>
		[Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
		InvoicesViewModel ViewModel { get; set; }

		[Import]
		SharedFunctionsModule Helper { get; set; }

		[Import]
		private POSDeviceManagerService DeviceService { get; set; }

		[Import]
		private PrintService PrintService { get; set; }

		public override object View => ViewModel.View;

		public override void OnImportsSatisfied()
		{
			base.OnImportsSatisfied();

			this.IconResource = "appbar_shopping";
			this.Header = LocUpper("PURCHASES");
			ViewModel.ShowFilters = true;
			// The user column is hidden because every loaded invoice is filtered to the one
			// displayed user.
			ViewModel.ShowUserColumn = false;
			ViewModel.ShowCheckBoxes = false;

			ViewModel.VoidCommand = new ClaimAwareCommand<object, object>(
					OnCanVoidInvoiceCommand,
					OnVoidInvoiceCommand
				);

			ViewModel.PayCommand = new ClaimAwareCommand<object, object>(
					OnCanPayCommand,
					OnPayCommand
				);

			ViewModel.PrintCommand = new ClaimAwareCommand<object, object>(
					OnCanPrintInvoiceCommand,
					OnPrintInvoiceCommand
				);

			// добавляем сортировку
			using (ViewModel.ItemsView.DeferRefresh())
			{
				ViewModel.ItemsView.SortDescriptions.Add(new SortDescription("CreatedTime", ListSortDirection.Descending));
				ViewModel.LiveShapingView.LiveFilteringProperties.Add(nameof(InvoiceViewModel.InvoiceStatus));
				ViewModel.LiveShapingView.IsLiveFiltering = true;
			}
		}

		public override async Task StartAsync()
		{
			try
			{
				// Cancellation means a newer load or StopAsync superseded this one, so it is
				// ignored.
				await GetInvoices();
			}
			catch (OperationCanceledException) { }
		}

		public override Task StopAsync()
		{
			CTS?.Cancel();
			return base.StopAsync();
		}

		/// <summary>
		/// CTS is replaced by every GetInvoices call. WAIT_LOCK, with a count of one, lets only one
		/// load merge rows at a time.
		/// </summary>
		CancellationTokenSource CTS;
		SemaphoreSlim WAIT_LOCK = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Reacts only while this section is selected, and only when added or removed invoices
		/// belong to the shown user. Other entity events and invoice changes of other users cause
		/// no reload.
		/// </summary>
		protected override async void OnEntityEvent(object sender, IEntityEventArgs e)
		{
			base.OnEntityEvent(sender, e);

			if (!IsSelected)
				return;

			try
			{
				var ENTITY_EVENT = e as EntityEventArgs<Welvinex.DAL.Entities.Invoice>;
				if (ENTITY_EVENT != null)
				{
					if (ENTITY_EVENT.AddedItems.Where(x => x.UserId == User.Id).Any() ||
						ENTITY_EVENT.RemovedItems.Where(x => x.UserId == User.Id).Any())
					{
						await GetInvoices();
					}
				}
			}
			catch (OperationCanceledException) { }
			catch (Exception error)
			{
				await ShowErrorMessageAsync(error);
			}
		}

		private async Task GetInvoices()
		{
			// Cancelling the previous token makes an earlier call still waiting on WAIT_LOCK give
			// up with OperationCanceledException. The new call then waits for any running load to
			// release the lock.
			CTS?.Cancel();
			CTS = new CancellationTokenSource();

			await WAIT_LOCK.WaitAsync(CTS.Token);
			try
			{
				var TARGET_USER = this.User;

				// Starts from the filters chosen in the invoice view's filter UI and narrows them
				// to the shown user. The includes load lines, payments, voids, order and shift
				// with each invoice, and Take caps the result at 100 invoices.
				var FILTER = ViewModel.Filter.GetFilters() as FilterSet;
				FILTER.Add(new Filter()
				{
					Operation = Op.Equals,
					PropertyName = nameof(Welvinex.DAL.Entities.Invoice.UserId),
					Value = TARGET_USER.Id
				});

				FILTER.Includes.Add(nameof(Welvinex.DAL.Entities.Invoice.InvoiceLines));
				FILTER.Includes.Add(nameof(Welvinex.DAL.Entities.Invoice.InvoicePayments));
				FILTER.Includes.Add(nameof(Welvinex.DAL.Entities.Invoice.Voids));
				FILTER.Includes.Add(nameof(Welvinex.DAL.Entities.Invoice.ProductOrder));
				FILTER.Includes.Add(nameof(Welvinex.DAL.Entities.Invoice.Shift));


				FILTER.Take = 100;
				IEnumerable<Welvinex.DAL.Entities.Invoice> INVOICES = await CurrentService.InvoiceGetAsync(FILTER);
				// Stops here if CTS was cancelled meanwhile, for example by StopAsync, before any
				// row is touched.
				CTS.Token.ThrowIfCancellationRequested();

				var TARGET_MODEL = ViewModel;

				Dictionary<int, Welvinex.DAL.Entities.Invoice> FILTERED_INVOICES = INVOICES.ToDictionary(
						INVOICE => INVOICE.Id,
						INVOICE => INVOICE
					);

				Dictionary<int, InvoiceViewModel> CURRENT_INVOICES = TARGET_MODEL.Items.ToDictionary(
						INVOICE => INVOICE.InvoiceId,
						INVOICE => INVOICE
					);

				// These queries are lazy and run over dictionary snapshots, so later RemoveRange
				// and AddRange calls do not disturb them. Example: rows {1,2} and server result
				// {2,3} remove row 1, refresh row 2 in place, and create a new InvoiceViewModel
				// for 3 when AddRange enumerates create.
				IEnumerable<InvoiceViewModel> remove = CURRENT_INVOICES.Where(INVOICE => FILTERED_INVOICES.ContainsKey(INVOICE.Key) == false).Select(INVOICE => INVOICE.Value);
				IEnumerable<InvoiceViewModel> refresh = CURRENT_INVOICES.Where(INVOICE => FILTERED_INVOICES.ContainsKey(INVOICE.Key) == true).Select(INVOICE => INVOICE.Value);
				IEnumerable<InvoiceViewModel> create = FILTERED_INVOICES.Where(INVOICE => CURRENT_INVOICES.ContainsKey(INVOICE.Key) == false).Select(INVOICE =>
				{
					var source_invoice = INVOICE.Value;

					var result = CompositionService.GetExportedValue<InvoiceViewModel>();
					result.FromSource(source_invoice);
					return result;
				});

				foreach (var item in refresh)
				{
					var TARGET_INVOICE = FILTERED_INVOICES[item.InvoiceId];
					item.FromSource(TARGET_INVOICE);
				}

				TARGET_MODEL.RemoveRange(remove);
				TARGET_MODEL.AddRange(create);

				// разэтим комманды
				TARGET_MODEL?.PayCommand.RaiseCanExecuteChanged();
				TARGET_MODEL?.VoidCommand.RaiseCanExecuteChanged();
			}
			finally
			{
				// Released in finally so a failed load does not block later ones. It is not
				// reached when WaitAsync itself is cancelled, because the lock was never taken.
				WAIT_LOCK.Release();
			}

		}

		/// <summary>
		/// Void is allowed only for an InvoiceViewModel that is not yet voided and belongs to a
		/// user who is not deleted.
		/// </summary>
		private bool OnCanVoidInvoiceCommand(object param)
		{
			var invoice = param as InvoiceViewModel;
			if (invoice != null)
			{
				if (invoice.IsVoided == true)
					return false;

				if (User?.IsDeleted == true)
					return false;

				return true;

			}

			return false;
		}

		[System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		[System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Operation = "VoidInvoices", Resource = "Sale")]
		private async void OnVoidInvoiceCommand(object param)
		{
			try
			{
				var MODEL = (param as InvoiceViewModel);
				if (MODEL != null)
				{
					var TARGET_MODEL = this.ViewModel;

					// The indeterminate progress indicator is closed in finally even when voiding
					// fails. The rethrow lets the outer handlers map the error, and commands are
					// reset only after a successful void.
					var task = await MessageService.ShowWorkingAsync();
					task.SetIndeterminate();
					try
					{
						await Helper.InvoiceVoidAsync(MODEL, DetailMessageService);
					}
					catch
					{
						throw;
					}
					finally
					{
						await task.CloseAsync();
					}
					TARGET_MODEL.ResetCommands();
				}
			}
			catch (SharedLib.Dispatcher.Exceptions.AccessDeniedException ex)
			{
				// Known access-denied reasons are mapped to localized texts; any other message is
				// shown as it is.
				await DetailMessageService.ShowErrorMessageAsync(
					ex.Message == "VoidClosedShiftInvoices" ? LocalizationService.Loc("ERROR_CANNOT_VOID_CLOSED_SHIFT_INVOICES") :
					ex.Message == "VoidOtherOperatorInvoices" ? LocalizationService.Loc("ERROR_CANNOT_VOID_OTHER_OPERATOR_INVOICES") :
					ex.Message == "VoidPastDaysInvoices" ? LocalizationService.Loc("ERROR_CANNOT_VOID_PREVIOUS_BUSINESS_DAY_INVOICES") :
					ex.Message == "VoidUsedTimeInvoices" ? LocalizationService.Loc("ERROR_CANNOT_VOID_USED_TIME_INVOICES") :
					ex.Message);
			}
			catch (Welvinex.Server.Exceptions.FiscalPrinterException error)
			{
				await UserFriendlyErrors.ShowFiscalPrinterError(MessageService, LocalizationService, error);
			}
			catch (Exception error)
			{
				await ShowErrorMessageAsync(error);
			}
		}

		/// <summary>
		/// Payment is allowed only for an invoice that is neither voided nor closed, and whose user
		/// is not deleted.
		/// </summary>
		private bool OnCanPayCommand(object param)
		{
			var invoice = param as InvoiceViewModel;
			if (invoice != null)
			{
				if (invoice.IsVoided == true)
					return false;

				if (invoice.InvoiceStatus == SharedLib.InvoiceStatus.Closed)
					return false;

				if (User?.IsDeleted == true)
					return false;

				return true;
			}

			return false;
		}

		[System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		private async void OnPayCommand(object param)
		{
			try
			{
				var MODEL = (param as InvoiceViewModel);
				if (MODEL != null)
				{
					await Helper.PayOnInvoiceAsync(MODEL.InvoiceId, this.MessageService);
				}
			}
			catch (Welvinex.Server.Exceptions.DepositException error)
			{
				await UserFriendlyErrors.ShowDepositError(DetailMessageService, LocalizationService, error);
			}
			catch (Exception error)
			{
				await ShowErrorMessageAsync(error);
			}
		}

		/// <summary>
		/// Printing is enabled only when a printer configuration exists and the parameter is an
		/// invoice row.
		/// </summary>
		private bool OnCanPrintInvoiceCommand(object param)
		{
			if (DeviceService.HasPrinterConfiguration == false)
				return false;

			return param is InvoiceViewModel;
		}

		[System.IdentityModel.Services.ClaimsPrincipalPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Operation = "*", Resource = "Sale")]
		private async void OnPrintInvoiceCommand(object param)
		{
			var invoice = param as InvoiceViewModel;
			if (invoice != null)
			{
				try
				{
					// The configuration is checked again here, so executing the command without a
					// printer configuration does nothing.
					if (DeviceService.HasPrinterConfiguration)
					{
						await this.PrintService.PrintInvoiceReceiptAsync(invoice.InvoiceId);
					}
				}
				catch (Exception error)
				{
					await ShowErrorMessageAsync(error);
				}
			}
		}

	}

}
