using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// When a product may be bought; its id is the product's id.
    /// </summary>
    [Serializable]
    public class ProductPeriod : EntityBase
    {
        public PeriodOptionType Options { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public ISet<ProductPeriodDay> Days { get; set; } = new HashSet<ProductPeriodDay>();
    }

    /// <summary>
    /// The hours of one week day a product may be bought.
    /// </summary>
    [Serializable]
    public class ProductPeriodDay : EntityBase
    {
        public int ProductPeriodId { get; set; }
        public DayOfWeek Day { get; set; }
        public ISet<ProductPeriodDayTime> Times { get; set; } = new HashSet<ProductPeriodDayTime>();
    }

    /// <summary>
    /// A span of a day, in seconds from midnight.
    /// </summary>
    [Serializable]
    public class ProductPeriodDayTime : EntityBase
    {
        public int StartSecond { get; set; }
        public int EndSecond { get; set; }
    }

    /// <summary>
    /// When a time offer may be used; its id is the offer's id.
    /// </summary>
    [Serializable]
    public class ProductTimePeriod : EntityBase
    {
        public PeriodOptionType Options { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public ISet<ProductTimePeriodDay> Days { get; set; } = new HashSet<ProductTimePeriodDay>();
    }

    /// <summary>
    /// The hours of one week day a time offer may be used.
    /// </summary>
    [Serializable]
    public class ProductTimePeriodDay : EntityBase
    {
        public int ProductTimePeriodId { get; set; }
        public DayOfWeek Day { get; set; }
        public ISet<ProductTimePeriodDayTime> Times { get; set; } = new HashSet<ProductTimePeriodDayTime>();
    }

    /// <summary>
    /// A span of a day, in seconds from midnight.
    /// </summary>
    [Serializable]
    public class ProductTimePeriodDayTime : EntityBase
    {
        public int StartSecond { get; set; }
        public int EndSecond { get; set; }
    }

    /// <summary>
    /// Options of a product or time offer period.
    /// </summary>
    [Flags]
    public enum PeriodOptionType
    {
        None = 0,
    }
}
