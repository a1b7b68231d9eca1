/*
 * Picks a report template by item type: Lazy report-module entries get
 * REPORT_MODULE_ITEM_TEMPLATE, and anything else, including null, gets REPORT_MODULE_TEMPLATE.
 */
using System.Windows;
using System.Windows.Controls;
using Lazy = System.Lazy<Manager.Modules.IReportModule, Manager.IPluginMetaDataView>;
using Application = System.Windows.Application;

namespace Manager
{
    public class ReportModuleTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is Lazy)
            {
                // FindResource throws if no resource with the key exists.
                return Application.Current.FindResource("REPORT_MODULE_ITEM_TEMPLATE") as DataTemplate;
            }

            return Application.Current.FindResource("REPORT_MODULE_TEMPLATE") as DataTemplate;
        }
    }
}
