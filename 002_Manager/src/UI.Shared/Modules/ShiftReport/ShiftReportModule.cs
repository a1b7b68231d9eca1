/*
 * A report module, exported for composition, that loads shifts matching the user's filters and
 * turns them into ShiftReportViewModel rows. OnGenerateAsync builds a FilterSet from OnlyActive,
 * the date range, the operator and the register, and awaits the service. It then orders the
 * results by descending id and start time and maps each shift. For an active shift, counts are
 * worked out from the live totals for each enabled payment method the locator gives. For an ended
 * shift, the stored counts are copied. Cancellation is checked after the call and again for each
 * shift, before Shifts is replaced.
 */
using ServerService;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using IntegrationLib;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.Modules
{
	[Export(typeof(IReportModule))]
    [PluginMetadata("SHIFT_PLURAL", "1", "MODULE_REPORTS_APP_DESCRIPTION", IconResource = "appbar_shopping")]
	public class ShiftReportModule: ReportModuleBase {

		/// <summary>
		/// This payment method id is left out of active-shift counts, together with id 0, Points
		/// and Deposit.
		/// </summary>
		private const int NO_REFUND_ID = -999;

        private IEnumerable<ShiftReportViewModel> shifts;
		private int? registerId;
		private int? operatorId;
		/// <summary>
		/// Starts as true, so the first generation lists only active shifts.
		/// </summary>
		private bool onlyActive = true;
		private Dictionary<bool, string> states;

		[Import(typeof(ShiftReportMainView))]
		public override SharedLib.Views.IView View {
			get { return base.View; } protected set { base.View = value; }
		}

		[Import(typeof(IViewModelLocator<RegisterViewModel>)), IgnorePropertyModification]
		private IViewModelLocator<RegisterViewModel> RegisterLocator { get; set; }

		[Import(typeof(IViewModelLocator<IUserOperatorViewModel>)), IgnorePropertyModification]
		private IViewModelLocator<IUserOperatorViewModel> OperatorLocator { get; set; }

		[Import(typeof(IViewModelLocator<PaymentMethodViewModel>)), IgnorePropertyModification]
		private IViewModelLocator<PaymentMethodViewModel> PaymentMethodLocator { get; set; }

		public IEnumerable<IUserOperatorViewModel> Operators => OperatorLocator.EnumerableSource;
		public IEnumerable<RegisterViewModel> Registers => RegisterLocator.EnumerableSource;

	    [IgnorePropertyModification]
        public Dictionary<bool, string> States => states ?? (states = new Dictionary<bool, string> { { true, Loc("ACTIVE") }, { false, Loc("ENDED") } });

        [IgnorePropertyModification]
        public IEnumerable<ShiftReportViewModel> Shifts {
			get { return shifts; }
			set { SetProperty(ref shifts, value); }
		}

		[PropertyChangeFilter]
		public int? RegisterId {
			get { return registerId; }
			set { SetProperty(ref registerId, value); }
		}

		[PropertyChangeFilter]
		public int? OperatorId {
			get { return operatorId; }
			set { SetProperty(ref operatorId, value); }
		}

		[PropertyChangeFilter]
		public bool OnlyActive {
			get { return onlyActive; }
			set { SetProperty(ref onlyActive, value); }
		}

		protected override async Task OnGenerateAsync (WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
		{
            // Here we pass a set of filters to the ShiftReport endpoint, regardless of if it is
		    // a list with a single element or n elements.
		    FilterSet filter = new FilterSet();

			// OnlyActive is read once here, so the IsActive filter and the end-date check below
			// use the same value.
			var onlyActive = this.OnlyActive;

		    filter.Add(new Filter("IsActive", onlyActive, Op.Equal));

		    var _operatorId = OperatorId;
	        var _registerId = RegisterId;
            // The start bound is inclusive and is applied to the creation time.
            if (start != null)
                filter.Add(new Filter("CreatedTime", start.Value, Op.GreaterOrEqual));
            
		    // The end bound is added only when ended shifts are included. With OnlyActive set, the
		    // range has just a lower bound.
		    if(onlyActive == false && end != null)
		        filter.Add(new Filter("EndTime", end.Value, Op.LessOrEqual));
		
	        if (_operatorId != null)
		        filter.Add(new Filter("OperatorId", _operatorId.Value, Op.Equal));

	        if (_registerId != null)
		        filter.Add(new Filter("RegisterId", _registerId.Value, Op.Equal));

            var shiftReports = await service.ShiftReportGetAsync(filter);
            // If cancellation was requested during the call, this throws before Shifts is touched.
            ct.ThrowIfCancellationRequested();

            // ThenByDescending on ShiftStart only orders shifts that have equal ids.
            this.Shifts = shiftReports
                .OrderByDescending(shift => shift.ShiftId)
				.ThenByDescending(shift => shift.ShiftStart)
				.Select(source => {
					// The ToList at the end forces this projection to run now, so cancellation
					// here also leaves the previous Shifts in place.
					ct.ThrowIfCancellationRequested();

					var shift = new ShiftReportViewModel {
                        ShiftId = source.ShiftId,
                        IsActive = source.IsActive,
                        IsEnding = source.IsEnding,
						ShiftStart = source.ShiftStart,
                        ShiftEnd = source.ShiftEnd,
						Operator = source.Operator,
						EndedBy = source.EndedBy,
						RegisterNumber = source.RegisterNumber,
                        RegisterName = source.RegisterName,
                    };

                    // Both totals start at zero, and active shifts keep a Difference of 0 because
                    // no count has been made yet.
                    decimal expected = 0, difference = 0;
					IEnumerable<ShiftReportCountViewModel> shiftCounts = null;

					if (source.IsActive) {
						// Enabled methods with the highest id first. Because of these exclusions,
						// a method is never listed just because it has totals.
						var shiftPayments = this.PaymentMethodLocator.EnumerableSource
							.OrderByDescending(x => x.Id)
							.Where(x => x.IsEnabled)
							//Exclude No Refund method
							.Where(x => x.Id != NO_REFUND_ID)
							.Where(x => x.Id != 0)
							.Where(x => x.Id != (int)PaymentMethodType.Points)
							.Where(x => x.Id != (int)PaymentMethodType.Deposit);

						difference = 0;
						// The projection is lazy, so the Sum below and the ToList at the end each
						// build their own rows from the same source amounts.
						shiftCounts = shiftPayments.Select(method => {
							var count =new ShiftReportCountViewModel {
								PaymentMethodType = (PaymentMethodType) method.Id,
								PaymentMethodName = method.Id < 0 ? LocalizationService.Loc((PaymentMethodType) method.Id) : method.DisplayName
							};

							// Example for a cash row: payments 100, refunds 10, withdrawals 5,
							// start cash 50, pay-ins 20 and pay-outs 15 give Expected
							// 100-10-5+50+20-15 = 140.
							if (source.Payments.TryGetValue(method.Id, out var amount)) {
								count.Sales = amount.Amount;
								count.Expected = amount.Amount;
							}

							if (source.Refunds.TryGetValue(method.Id, out var refund)) {
								count.Refunds = refund.Amount;
								count.Expected -= refund.Amount;
							}

							if (source.DepositPayments.TryGetValue(method.Id, out var deposit)) {
								// Deposits are taken off Sales but not off Expected. With payments
								// of 100 and deposits of 30, Sales is 70 and Expected stays 100.
								count.Sales -= deposit.Amount;
								count.Deposits = deposit.Amount;
							}

							if (source.Withdrawals.TryGetValue(method.Id, out var withdrawal)) {
								count.Withdrawals = withdrawal.Amount;
								count.Expected -= withdrawal.Amount;
							}

							// Start cash, pay-ins and pay-outs are shift-wide amounts, so they are
							// applied only to the cash row.
							if (count.PaymentMethodType == PaymentMethodType.Cash) {
								count.StartCash = source.StartCash;
								count.Expected += source.StartCash;
								count.PayIns = source.PayIns;
								count.PayOuts = source.PayOuts;
								count.Expected += source.PayIns;
								count.Expected -= source.PayOuts;
							}

							return count;
						});

						// DefaultIfEmpty(0) makes the total 0 when no payment method is left after
						// filtering.
						expected = shiftCounts.Select(x => x.Expected).DefaultIfEmpty(0).Sum();
                    } else {
						// Ended shifts use the stored per-method figures, including Actual and
						// Difference, rather than recomputing them.
						expected = source.Counts.Values.Select(x => x.Expected).DefaultIfEmpty(0).Sum();
						difference = source.Counts.Values.Select(x => x.Difference).DefaultIfEmpty(0).Sum();
						shiftCounts = source.Counts.Values.OrderByDescending(x => x.PaymentMethodId)
							.Select(count => {
								var countViewModel = new ShiftReportCountViewModel {
									PaymentMethodType = (PaymentMethodType)count.PaymentMethodId,
									PaymentMethodName = count.PaymentMethodId < 0 ? LocalizationService.Loc((PaymentMethodType)count.PaymentMethodId) : count.PaymentMethodName,
									Expected = count.Expected,
									Difference = count.Difference,
									Sales = count.Sales,
									Actual = count.Actual,
									Deposits = count.Deposits,
									Refunds = count.Refunds,
									PayIns = count.PayIns,
									PayOuts = count.PayOuts,
									IsShiftEnded = true
								};

								//For Cash Payment
								if (count.PaymentMethodId == (int)PaymentMethodType.Cash) {
									// Only the cash row gets Withdrawals and StartCash; the other
									// rows keep 0 for both.
									countViewModel.Withdrawals = count.Withdrawals;
									countViewModel.StartCash = count.StartCash;
								}

								return countViewModel;
							});
					}

					shift.Expected = expected;
					shift.Difference = difference;
					// ToList materializes the counts at this point, so later reads of Counts reuse
					// these rows.
					shift.Counts = shiftCounts.ToList();
					return shift;
				}).ToList();
		}
	}
}
