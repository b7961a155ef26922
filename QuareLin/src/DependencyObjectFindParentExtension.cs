using System.Windows;
using System.Windows.Media;

namespace QuareLin
{
    public static class DependencyObjectFindParentExtension
    {
        /// <summary>
        /// Walks up the visual tree and returns the nearest ancestor of type T, not the child
        /// itself. Returns null when the root is reached.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we’ve reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we’re looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindVisualParent<T>(parentObject);
        }
    }
}
