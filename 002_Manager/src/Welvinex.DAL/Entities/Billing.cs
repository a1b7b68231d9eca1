using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// A named set of bill rates.
    /// </summary>
    [Serializable]
    public class BillProfile : EntityBase
    {
        public string Name { get; set; }
        public ISet<BillRate> BillRates { get; set; } = new HashSet<BillRate>();
    }

    /// <summary>
    /// A rate of a bill profile and the week hours it applies to.
    /// </summary>
    [Serializable]
    public class BillRate : EntityBase
    {
        public int BillProfileId { get; set; }
        public bool IsDefault { get; set; }
        public decimal Rate { get; set; }
        public decimal StartFee { get; set; }
        public decimal MinimumFee { get; set; }
        public int ChargeEvery { get; set; }
        public int ChargeAfter { get; set; }
        public BillRateOptionType Options { get; set; }
        public ISet<BillRatePeriodDay> Days { get; set; } = new HashSet<BillRatePeriodDay>();
        public ISet<BillRateStep> BillRateSteps { get; set; } = new HashSet<BillRateStep>();
    }

    /// <summary>
    /// A step of a step based bill rate.
    /// </summary>
    [Serializable]
    public class BillRateStep : EntityBase
    {
        public int BillRateId { get; set; }
        public int Minute { get; set; }
        public BillRateStepAction Action { get; set; }
        public decimal Charge { get; set; }
        public decimal Rate { get; set; }
        public int TargetMinute { get; set; }
    }

    /// <summary>
    /// The hours of one week day a bill rate applies.
    /// </summary>
    [Serializable]
    public class BillRatePeriodDay : EntityBase
    {
        public int BillRateId { get; set; }
        public DayOfWeek Day { get; set; }
        public ISet<BillRatePeriodDayTime> Times { get; set; } = new HashSet<BillRatePeriodDayTime>();
    }

    /// <summary>
    /// A span of a day, in seconds from midnight.
    /// </summary>
    [Serializable]
    public class BillRatePeriodDayTime : EntityBase
    {
        public int StartSecond { get; set; }
        public int EndSecond { get; set; }
    }

    /// <summary>
    /// Options of a bill rate.
    /// </summary>
    [Flags]
    public enum BillRateOptionType
    {
        None = 0,
        StepBased = 1,
    }

    /// <summary>
    /// What a bill rate step does.
    /// </summary>
    public enum BillRateStepAction
    {
        Charge,
        LoopTo,
    }
}
