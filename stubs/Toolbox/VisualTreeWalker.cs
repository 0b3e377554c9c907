// Stand-in for the maker's Toolbox library: searches of the visual tree.
using System.Windows;
using System.Windows.Media;

namespace Toolbox
{
    public static class VisualTreeWalker
    {
        // The first descendant of the given type, depth first.
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int nCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < nCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T;
                if (found == null)
                {
                    found = FindVisualChild<T>(child);
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // The nearest ancestor of the given type.
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }
    }
}
