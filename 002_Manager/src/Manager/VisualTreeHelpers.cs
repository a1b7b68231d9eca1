namespace Manager
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Searches of the visual tree.
    /// </summary>
    public static class VisualTreeHelpers
    {
        /// <summary>
        /// Finds the first descendant of the type with the name, null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            for (var i = 0; parent != null && i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
                    return found;

                found = FindChild<T>(child, childName);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
