/*
 * Orders output tree items with directories, format nodes included, ahead of files, and compares
 * names within each group by current culture, ignoring case; a directory "zeta" sorts before a
 * file "Alpha", while files "beta" and "Alpha" put Alpha first.
 */
using System;
using System.Collections.Generic;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Mapper
{
    public class TreeOutputComparer : IComparer<OutputTreeItem>
    {
        public int Compare(OutputTreeItem x, OutputTreeItem y)
        {
            var isDirectoryX = x is OutputTreeDirectory;
            var isDirectoryY = y is OutputTreeDirectory;

            int nRet;
            if(isDirectoryX == false)
            {
                if(isDirectoryY == false)
                    nRet = String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
                else
                    nRet = 1;
            }
            else
            {
                if(isDirectoryY == false)
                    nRet = -1;
                else
                    nRet = String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }
            return nRet;
        }
    }
}
