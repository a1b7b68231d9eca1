using System;
using System.Collections.Generic;
using ServerService;
using Welvinex;

namespace ServerService.Reporting
{
    /// <summary>
    /// Kind of report.
    /// </summary>
    public enum ReportTypes
    {
        [Localized("REPORTS_FINANCIAL_REPORT_TITLE")]
        Financial,
        [Localized("REPORTS_HOST_USAGE_REPORT_TITLE")]
        UsageHours,
        [Localized("REPORTS_SHIFTS_LOG_REPORT_TITLE")]
        ShiftsLog,
        [HiddenReport]
        FinancialReport,
    }

    /// <summary>
    /// Periods a scheduled report is mailed for.
    /// </summary>
    [Flags]
    public enum ReportPeriodTypes
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 4,
    }

    /// <summary>
    /// A report mailed on a schedule to recipients.
    /// </summary>
    [Serializable]
    public class ReportScheduledTask
    {
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public ReportPeriodTypes ReportPeriodType { get; set; }
        public TimeSpan? Time { get; set; }
        public List<ReportMailRecipient> Recipients { get; set; } = new List<ReportMailRecipient>();
        public List<ReportMailTask> ReportMailTasks { get; set; } = new List<ReportMailTask>();
    }

    /// <summary>
    /// A recipient of a scheduled report.
    /// </summary>
    [Serializable]
    public class ReportMailRecipient
    {
        public string Email { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A report of a scheduled mailing; <see cref="Parameters"/> holds "name: value" pairs separated by commas.
    /// </summary>
    [Serializable]
    public class ReportMailTask
    {
        public ReportTypes ReportType { get; set; }
        public string Parameters { get; set; }
    }

    /// <summary>
    /// A refund made for an invoice.
    /// </summary>
    [Serializable]
    public class RefundDTO
    {
        public int? PaymentMethodId { get; set; }
        public decimal Amount { get; set; }
        public int Points { get; set; }
        public DateTime CreatedTime { get; set; }
    }
}
