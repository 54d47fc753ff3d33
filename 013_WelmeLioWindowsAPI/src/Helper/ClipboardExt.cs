/*
 * Asks user32 which window holds the clipboard open and reads that window's title.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WelmeLio.Windows.API.Helper;

public static class ClipboardExt
{
    [DllImport("user32.dll")]
    private static extern IntPtr GetOpenClipboardWindow();

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int GetWindowTextLength(IntPtr hWnd);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    /// <summary>
    /// Title of the window holding the clipboard open; empty when none (or without user32).
    /// </summary>
    public static string GetLockingWindowText()
    {
        try
        {
            IntPtr hWnd = GetOpenClipboardWindow();
            // Zero means no window holds the clipboard open, so there is no title to read.
            if (hWnd == IntPtr.Zero)
                return string.Empty;
            // The +1 leaves room for the terminating null, which nMaxCount counts; for a
            // 5-character title the capacity is 6 and all 5 characters fit.
            var sbText = new StringBuilder(GetWindowTextLength(hWnd) + 1);
            GetWindowText(hWnd, sbText, sbText.Capacity);
            return sbText.ToString();
        }
        catch (DllNotFoundException) { return string.Empty; }
        catch (EntryPointNotFoundException) { return string.Empty; }
    }
}
