using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Windows.API.Helper;

/// <summary>
/// Icons from the Windows shell. Where the shell is not available, no icon (null) is returned.
/// </summary>
public static class Shell
{
    public enum SystemIcons
    {
        IDI_FOLDER,
        IDI_FOLDEROPEN,
    }

    /// <summary>
    /// Returns a folder icon that the caller owns and disposes.
    /// </summary>
    public static Icon GetSystemIcon(SystemIcons siCode, bool bLarge)
    {
        uint uFlags = Shell32.SHGFI_USEFILEATTRIBUTES | (siCode == SystemIcons.IDI_FOLDEROPEN ? Shell32.SHGFI_OPENICON : 0);
        IntPtr hIcon = GetIconHandle("folder", Shell32.FILE_ATTRIBUTE_DIRECTORY, uFlags, bLarge);

        if (hIcon == IntPtr.Zero) return null;

        Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
        User32.DestroyIcon(hIcon);
        return icon;
    }

    /// <summary>
    /// Returns the shell icon of a file, or of its type when the file does not exist. The icon
    /// wraps a shell handle that the caller releases with User32.DestroyIcon.
    /// </summary>
    public static Icon GetFileIcon(string strFileName, bool bLarge)
    {
        uint uFlags = File.Exists(strFileName) ? 0 : Shell32.SHGFI_USEFILEATTRIBUTES;
        IntPtr hIcon = GetIconHandle(strFileName, Shell32.FILE_ATTRIBUTE_NORMAL, uFlags, bLarge);

        return hIcon == IntPtr.Zero ? null : Icon.FromHandle(hIcon);
    }

    private static IntPtr GetIconHandle(string strPath, uint uAttributes, uint uFlags, bool bLarge)
    {
        Shell32.SHFILEINFO info = new Shell32.SHFILEINFO();
        uFlags |= Shell32.SHGFI_ICON | (bLarge ? Shell32.SHGFI_LARGEICON : Shell32.SHGFI_SMALLICON);

        try
        {
            Shell32.SHGetFileInfo(strPath, uAttributes, ref info, (uint)Marshal.SizeOf(info), uFlags);
        }
        catch (DllNotFoundException)
        {
            return IntPtr.Zero;
        }

        return info.hIcon;
    }
}
