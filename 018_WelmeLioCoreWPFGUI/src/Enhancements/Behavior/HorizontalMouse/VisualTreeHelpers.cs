/*
 * Walks up from an element and returns the nearest ancestor of the requested type, or null when
 * the root is reached without a match.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Enhancements.Behavior.HorizontalMouse;

public static class VisualTreeHelpers
{
    public static T? FindAncestor<T>(DependencyObject? current) where T : DependencyObject
    {
        // Starts from the parent, so the passed element itself is never returned even if it
        // matches.
        current = GetVisualOrLogicalParent(current);
        while (current is not null)
        {
            if (current is T ancestor)
            {
                return ancestor;
            }

            current = GetVisualOrLogicalParent(current);
        }

        return default;
    }

    private static DependencyObject? GetVisualOrLogicalParent(DependencyObject? obj)
    {
        // Elements that are neither Visual nor Visual3D have no visual parent, so the logical tree
        // is used to keep climbing.
        if (obj is Visual || obj is Visual3D)
        {
            return VisualTreeHelper.GetParent(obj);
        }

        return LogicalTreeHelper.GetParent(obj);
    }
}
