/*
 * Orders handles by SourceLocation and then by SourceName. Both are compared case-insensitively
 * under current culture rules, so locations "Data" and "data" tie and the names decide.
 */
using System;
using System.Collections.Generic;

namespace DataStream.WPFGUI.Model
{
    public class FileCleanHandleComparer : IComparer<FileCleanHandle>
    {
        public int Compare(FileCleanHandle x, FileCleanHandle y)
        {
            int result = string.Compare(x.SourceLocation, y.SourceLocation, StringComparison.CurrentCultureIgnoreCase);

            if (result == 0)
                result = string.Compare(x.SourceName, y.SourceName, StringComparison.CurrentCultureIgnoreCase);

            return result;
        }
    }
}
