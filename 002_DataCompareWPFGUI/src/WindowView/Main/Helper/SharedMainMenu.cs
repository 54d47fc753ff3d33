using System.Windows.Controls;

namespace DataCompare.WPFGUI.WindowView.Main.Helper
{
    internal static class SharedMainMenu
    {
        /// <summary>
        /// Attempts to trim everything off after the last menu item separator
        /// </summary>
        /// <param name="menuItem">Menu item to look in</param>
        /// <param name="sourceCount">History count that will act as a visibility condition for the separator</param>
        /// <returns>If we were able to remove anything</returns>
        public static bool TrimToLastSeparator(this MenuItem menuItem, int? sourceCount)
        {
            if (menuItem == null) return false;

            var index = FindLastSeparator(menuItem);
            if (index != -1)
            {
                var sep = ((Separator)menuItem.Items[index]);
                if ((sourceCount ?? 0) == 0)
                {
                    sep.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    sep.Visibility = System.Windows.Visibility.Visible;
                    TrimItems(menuItem, index + 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tries to find the last separator in the provided menu
        /// </summary>
        /// <param name="menuItem">Menu item to look within</param>
        public static int FindLastSeparator(this MenuItem menuItem)
        {
            if (menuItem == null) return -1;

            for (int i = menuItem.Items.Count - 1; i >= 0; i--)
            {
                var item = menuItem.Items[i];
                if (item is Separator)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Trim off items after a start index
        /// </summary>
        /// <param name="menuItem">Menu item to clear the contents of</param>
        /// <param name="startIndex">Start index of items to clear from</param>
        public static int TrimItems(this MenuItem menuItem, int startIndex)
        {
            if (menuItem == null) return 0;

            int count = 0;
            // Items are removed from the end, so the indices below startIndex never shift. A
            // startIndex at or past Count removes nothing.
            while (startIndex < menuItem.Items.Count)
            {
                menuItem.Items.RemoveAt(menuItem.Items.Count - 1);
                count++;
            }

            return count;
        }

    }
}
