/*
 * Orders tree nodes so directories come before files, and within each group by name, ignoring case
 * under the current culture. StoreTreeFileCollection uses it as its sort comparer.
 */
using System;
using System.Collections.Generic;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper
{
    public class TreeFileComparer : IComparer<StoreTreeFile>
    {
        public int Compare(StoreTreeFile x, StoreTreeFile y)
        {
            var dirTestX = x as StoreTreeDirectory;
            var dirTestY = y as StoreTreeDirectory;

            if (dirTestX == null)
            {
                if (dirTestY == null)
                {
                    return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                }
                else
                {
                    // File against directory: the file sorts after, so a file "a.txt" follows a
                    // folder "z".
                    return 1;
                }
            }
            else
            {
                if (dirTestY == null)
                {
                    return -1;
                }
                else
                {
                    return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                }
            }
        }
    }
}
