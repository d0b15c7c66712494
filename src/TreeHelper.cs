using System.Windows;
using System.Windows.Media;

namespace ElneTo
{
    /// <summary>
    /// Visual tree walks.
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// The nearest visual ancestor of type T, or null when there is none.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child is Visual ? VisualTreeHelper.GetParent(child) : null;
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }
    }
}
