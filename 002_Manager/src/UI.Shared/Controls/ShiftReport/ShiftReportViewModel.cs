/*
 * One entry in the shift list: its identity, timing, operator, register, totals and
 * per-payment-method counts. ShiftReportModule creates one for each shift the service returns. It
 * copies the scalar fields in an initializer and sets Expected, Difference and Counts after the
 * amounts are worked out. DetailCommand flips IsDetailed so a view can expand or collapse the
 * per-method counts.
 */
using System;
using System.Collections.Generic;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.Modules
{
	public class ShiftReportViewModel : ValidateViewModelBase<NullView>
    {
		private int id;
		private int registerNumber;
        private bool isActive;
        private bool isEnding;
        private decimal expected;
        /// <summary>
        /// The type is nullable, but the module always assigns a value: the summed stored
        /// differences for ended shifts, or 0 for active ones.
        /// </summary>
        private decimal? difference;
        private DateTime? endTime;
        private DateTime startTime;
        private string operatorName, endedBy;
        private string registerName;
        /// <summary>
        /// The module assigns a materialized list, so enumerating Counts again does not rerun the
        /// projection that built the rows.
        /// </summary>
        private IEnumerable<ShiftReportCountViewModel> counts;

        private bool showDetail;

		public int ShiftId {
			get { return id; }
			set { SetProperty(ref id, value); }
		}
		public bool IsActive
        {
            get { return isActive; }
            set { SetProperty(ref isActive, value); }
        }

        public bool IsEnding
        {
            get { return isEnding; }
            set { SetProperty(ref isEnding, value); }
        }

        public DateTime ShiftStart {
			get { return startTime; }
			set { SetProperty(ref startTime, value); }
		}

		public DateTime ? ShiftEnd {
			get { return endTime; }
			set { SetProperty(ref endTime, value); }
		}

		public string Operator {
			get { return operatorName; }
			set { SetProperty(ref operatorName, value); }
		}
		public string EndedBy
		{
			get { return endedBy; }
			set { SetProperty(ref endedBy, value); }
		}

		public int RegisterNumber {
			get { return registerNumber; }
			set { SetProperty(ref registerNumber, value); }
		}

		public string RegisterName {
			get { return registerName; }
			set { SetProperty(ref registerName, value); }
		}

		public decimal Expected {
			get { return expected; }
			set { SetProperty(ref expected, value); }
		}

		public decimal? Difference {
			get { return difference; }
			set { SetProperty(ref difference, value); }
		}

		public IEnumerable<ShiftReportCountViewModel> Counts {
			get { return counts; }
			set { SetProperty(ref counts, value); }
		}

		public bool IsDetailed {
			get { return showDetail; }
			set { SetProperty(ref showDetail, value); }
		}

		/// <summary>
		/// Every read of this property creates a new SimpleCommand whose can-execute always returns
		/// true, so two bindings get separate instances.
		/// </summary>
		public IExecutionChangedAwareCommand DetailCommand {
			get { return new SimpleCommand<object, object> (x => true, OnDetailCommand); }
		}

		/// <summary>
		/// Toggles the flag, so a second invocation restores the previous state.
		/// </summary>
		private void OnDetailCommand (object param) {
			IsDetailed = !IsDetailed;
		}
	}
}
