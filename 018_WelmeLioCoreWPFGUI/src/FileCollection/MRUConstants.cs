/*
 * Size limits for recent-file lists; CleanMaxRecentEntries clamps any requested count into 5 to
 * 30, so 2 becomes 5 and 100 becomes 30.
 */
using System;

namespace WelmeLio.Core.WPFGUI.FileCollection;

public static class MRUConstants
{
    public const int MIN_RECENT_FILES = 5;
    public const int MAX_RECENT_FILES = 30;
    public const int DEFAULT_RECENT_FILES = 10;

    public static int CleanMaxRecentEntries(int recentFiles)
    {
        recentFiles = Math.Max(MIN_RECENT_FILES, recentFiles);
        recentFiles = Math.Min(MAX_RECENT_FILES, recentFiles);
        return recentFiles;
    }
}
