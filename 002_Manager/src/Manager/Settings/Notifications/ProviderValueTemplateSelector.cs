/*
 * Shows a dropdown editor for an SMS provider option that has allowed values, and a plain value
 * editor otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using Manager.ViewModels;

namespace Manager
{
    public class ProviderValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A null AllowedValues yields a null count, so the comparison is false and the plain
            // template is used.
            if (item != null && ((SmsProviderOptionViewModel)item).AllowedValues?.Count > 0)
            {
                return Application.Current.FindResource("PROVIDER_DROPDOWN_VALUE_TEMPLATE") as DataTemplate;
            }
            return Application.Current.FindResource("PROVIDER_VALUE_TEMPLATE") as DataTemplate;
        }
    }
}
