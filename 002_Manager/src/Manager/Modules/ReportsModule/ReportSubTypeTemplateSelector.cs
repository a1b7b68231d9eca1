/*
 * Chooses the subtype template for a report schedule task from its report type, falling back to
 * COMMON_REPORT_SUBTYPE_TEMPLATE for null items and other types.
 */
using System.Windows;
using System.Windows.Controls;
using ServerService.Reporting;
using Manager.ViewModels;

namespace Manager
{
    public class ReportSubTypeTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                // A non-null item that is not a ReportScheduleTaskViewModel makes this cast throw
                // InvalidCastException.
                var viewModel = (ReportScheduleTaskViewModel)item;
                if (viewModel.Type == ReportTypes.Financial)
                {
                    return Application.Current.FindResource("FINANCIAL_REPORT_SUBTYPE_TEMPLATE") as DataTemplate;
                }
                else if (viewModel.Type == ReportTypes.UsageHours)
                {
                    return Application.Current.FindResource("HOST_USAGE_REPORT_SUBTYPE_TEMPLATE") as DataTemplate;
                }
                else if (viewModel.Type == ReportTypes.ShiftsLog)
                {
                    return Application.Current.FindResource("SHIFTS_LOG_REPORT_SUBTYPE_TEMPLATE") as DataTemplate;
                }
            }
            // Reached for null items and for any type other than Financial, UsageHours and
            // ShiftsLog.
            return Application.Current.FindResource("COMMON_REPORT_SUBTYPE_TEMPLATE") as DataTemplate;
        }
    }
}
