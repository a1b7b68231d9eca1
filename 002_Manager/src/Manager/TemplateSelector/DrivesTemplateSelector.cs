/*
 * Picks a drive template by where it is shown: a presenter whose templated parent is a ComboBox
 * gets not_selected_template, and any other presenter gets selected_template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Manager
{
    public class DrivesTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container must be a ContentPresenter, or this cast throws.
            ContentPresenter presenter = (ContentPresenter)container;

            if (presenter.TemplatedParent is ComboBox)
            {
                return (DataTemplate)presenter.FindResource("not_selected_template");
            }
            else
            {
                return (DataTemplate)presenter.FindResource("selected_template");
            }
        }
    }
}
