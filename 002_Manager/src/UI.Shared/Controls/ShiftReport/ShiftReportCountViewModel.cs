/*
 * A bindable row of a shift report that holds one payment method's amounts. Each setter goes
 * through SetProperty so that bound views are told of changes. The shift report module fills a row
 * in one of two ways: it works out the amounts from live totals for an active shift, or it copies
 * stored counts for an ended one.
 */
using System;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.Modules
{
	public class ShiftReportCountViewModel : ViewAwareViewModel<NullView>
    {
		private PaymentMethodType paymentMethodType;
		private String paymentMethodName;
		/// <summary>
		/// For active shifts the module builds Expected as sales minus refunds minus withdrawals,
		/// and adds start cash plus pay-ins minus pay-outs for cash. Actual and Difference are
		/// filled only for ended shifts.
		/// </summary>
		private decimal startCash, actual, sales, withdrawals, deposits, expected;
		private decimal difference, refunds, payIns, payOuts;

        public PaymentMethodType PaymentMethodType {
			get { return paymentMethodType; }
			set { SetProperty (ref paymentMethodType, value); }
		}

		public String PaymentMethodName {
			get { return paymentMethodName; }
			set { SetProperty (ref paymentMethodName, value); }
		}

		public decimal StartCash {
			get { return startCash; }
			set { SetProperty (ref startCash, value); }
		}

		public decimal Sales {
			get { return sales; }
			set { SetProperty (ref sales, value); }
		}

		public decimal Deposits {
			get { return deposits; }
			set { SetProperty (ref deposits, value); }
		}

		public decimal Withdrawals {
			get { return withdrawals; }
			set { SetProperty (ref withdrawals, value); }
		}

		public decimal Refunds {
			get { return refunds; }
			set { SetProperty (ref refunds, value); }
		}

        public decimal PayIns
        {
            get { return payIns; }
            set { SetProperty(ref payIns, value); }
        }

        public decimal PayOuts
        {
            get { return payOuts; }
            set { SetProperty(ref payOuts, value); }
        }

        public decimal Expected {
			get { return expected; }
			set { SetProperty (ref expected, value); }
		}

		public decimal Difference {
			get { return difference; }
			set { SetProperty (ref difference, value); }
		}

		public decimal Actual {
			get { return actual; }
			set { SetProperty (ref actual, value); }
		}

        /// <summary>
        /// This is a plain auto-property, so it raises no change notification. The module sets it
        /// only in the initializer of ended-shift rows.
        /// </summary>
        public bool IsShiftEnded { get; set; }
	}
}
