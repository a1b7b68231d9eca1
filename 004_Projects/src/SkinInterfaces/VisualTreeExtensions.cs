using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SkinInterfaces
{
    /// <summary>
    /// Searches of the visual tree from an element.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Gets the element or its nearest ancestor of the type, null when there is none.
        /// </summary>
        public static T VisualUpwardSearch<T>(this DependencyObject source) where T : DependencyObject
        {
            while (source != null && !(source is T))
            {
                source = source is Visual || source is Visual3D ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }

            return source as T;
        }

        /// <summary>
        /// Gets the descendants of the type, parents before their children.
        /// </summary>
        public static IEnumerable<T> FindDescendants<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }

                foreach (var descendant in child.FindDescendants<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
