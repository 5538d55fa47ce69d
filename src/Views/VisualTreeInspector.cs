/*
 * Recursive helpers that walk the WPF visual tree: down, depth-first, to find a named element of a
 * given type, or up to the nearest ancestor of a type.
 */
using System.Windows;
using System.Windows.Media;

namespace MessageCenterUI.Views
{
    internal class VisualTreeInspector
    {
        public static T? FindDescendant<T>(DependencyObject obj, string name) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // A match needs both the type and the Name; a typed child with another name is
                // still searched below.
                if (child is T match)
                {
                    if ((child as FrameworkElement)?.Name == name)
                    {
                        return match;
                    }
                }

                // Depth-first: a child's whole subtree is searched before its next sibling, so the
                // first hit in that order wins.
                T? descendant = FindDescendant<T>(child, name);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;
        }

        public static T? FindAncestor<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            // Starts from the parent, so the object itself is never returned even if it is a T.
            // Only visual parents are followed, and null is returned once the root is passed.
            var parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null)
            {
                return null;
            }

            if (parent is T t)
            {
                return t;
            }

            return FindAncestor<T>(parent);
        }
    }
}
