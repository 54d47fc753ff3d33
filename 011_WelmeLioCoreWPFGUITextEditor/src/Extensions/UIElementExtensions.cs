/*
 * Walks up from an element toward the root to find the nearest element of a given type, checking
 * the starting element itself first. Visual and 3D elements step through the visual tree, and
 * anything else steps through the logical tree.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WelmeLio.Core.WPFGUI.TextEditor.Extensions
{
    public static class UIElementExtensions
    {
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            // A null start, or reaching the root without a match, returns null.
            if (child == null) return null!;
            do
            {
                if (child is T result) return result;
            }
            while ((child = GetVisualOrLogicalParent(child)) != null);
            return null!;
        }
        private static DependencyObject GetVisualOrLogicalParent(DependencyObject obj)
        {
            if (obj is Visual || obj is Visual3D) return VisualTreeHelper.GetParent(obj);
            return LogicalTreeHelper.GetParent(obj);
        }

    }
}
