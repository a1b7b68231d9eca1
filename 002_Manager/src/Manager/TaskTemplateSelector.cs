/*
 * Picks the edit template WPF shows for a task item by looking up an application resource keyed on
 * the task's type. A dialog view model is checked first, then a proxy, and both map the same four
 * task types to the same resource keys.
 */
using System.Windows;
using System.Windows.Controls;
using Manager.ViewModels;
using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager
{
    public class TaskTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The `as` cast gives null for any other item type, so such items skip to the proxy
            // check.
            var taskEditVm = item as TaskBaseEditDialogViewModel;
            if (taskEditVm != null)
            {
                switch (taskEditVm.Type)
                {
                    case TaskType.Process:
                        // FindResource throws if the key is absent, and `as` gives null if the
                        // resource is not a DataTemplate.
                        return Application.Current.FindResource("TaskProcessEditTemplate") as DataTemplate;
                    case TaskType.NotificationAction:
                        return Application.Current.FindResource("TaskNotificationEditTemplate") as DataTemplate;
                    case TaskType.ReportSend:
                        // ReportSend tasks are shown with the script template.
                        return Application.Current.FindResource("TaskScriptEditTemplate") as DataTemplate;
                    case TaskType.Junction:
                        return Application.Current.FindResource("TaskJunctionEditTemplate") as DataTemplate;
                }
            }

            var taskVm = item as TaskBaseEditViewModelProxy;
            if (taskVm != null)
            {
                switch (taskVm.Type)
                {
                case TaskType.Process:
                    return Application.Current.FindResource("TaskProcessEditTemplate") as DataTemplate;
                case TaskType.NotificationAction:
                    return Application.Current.FindResource("TaskNotificationEditTemplate") as DataTemplate;
                case TaskType.ReportSend:
                    return Application.Current.FindResource("TaskScriptEditTemplate") as DataTemplate;
                case TaskType.Junction:
                    return Application.Current.FindResource("TaskJunctionEditTemplate") as DataTemplate;
                }
            }

            // Reached for unmatched items or unlisted task types, so no template is selected.
            return null;
        }
    }
}
