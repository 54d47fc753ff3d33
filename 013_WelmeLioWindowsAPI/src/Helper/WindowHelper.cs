/*
 * Wraps Win32 and DWM calls for WPF windows: pointer-size dispatch for class data, checked message
 * posting, a cached DWM availability check, a DWM attribute setter, and title-bar button toggles.
 * Each Window extension gets the native handle from WindowInteropHelper, so it only acts on a
 * window whose native handle already exists. Button toggles read the current style with
 * GetWindowLong(-16) and write it back with one bit set or cleared, so every other style bit is
 * kept.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Windows.API.Helper;

public static class WindowHelper
{
    /// <summary>
    /// Null until DwmIsEnabled first runs; after that it holds the cached answer for the process.
    /// </summary>
    private static bool? _isDWMEnabled;

    public const uint DWMWA_COLOR_NONE = uint.MaxValue - 1;
    public const uint DWMWA_COLOR_DEFAULT = uint.MaxValue;

    public static IntPtr GetClassLong(IntPtr hWnd, int nIndex)
    {
        // A 4-byte IntPtr means a 32-bit process, where the 32-bit entry point is called and its
        // result widened into an IntPtr.
        if (IntPtr.Size == 4)
            return new IntPtr(User32.GetClassLong32(hWnd, nIndex));
        return User32.GetClassLong64(hWnd, nIndex);
    }

    public static void PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
    {
        // A false return from the native post is turned into a Win32Exception instead of being
        // returned to the caller.
        if (!User32._PostMessage(hWnd, Msg, wParam, lParam))
            throw new Win32Exception();
    }

    public static bool DwmIsEnabled()
    {
        if (_isDWMEnabled == null)
        {
            // A missing DWM library counts as disabled and is cached; any other exception
            // propagates and leaves the cache null, so the next call tries again.
            try
            {
                _isDWMEnabled = DWMAPI.DwmIsCompositionEnabled();
            }
            catch (DllNotFoundException)
            {
                _isDWMEnabled = false;
            }
        }
        return (bool)_isDWMEnabled;
    }

    public static bool DwmTurnBorderOff(this Window window)
    {
        // True only says DWM was enabled; the results of both attribute calls are ignored.
        if (DwmIsEnabled())
        {
            uint pvAttribute = 1;
            // Attribute 33 is set to 1, then attribute 34 to DWMWA_COLOR_NONE, each passed as a
            // 4-byte uint by reference.
            DWMAPI.DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, 33, ref pvAttribute,
                Marshal.SizeOf(pvAttribute));

            pvAttribute = DWMWA_COLOR_NONE;
            DWMAPI.DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, 34, ref pvAttribute,
                Marshal.SizeOf(pvAttribute));

            return true;
        }
        return false;
    }

    // WS_SYSMENU 	The title bar contains a window menu control(close button).
    // WS_SYSMENU = 524288

    // GWLP_STYLE The retrieved value.
    // GWLP_STYLE = -16

    public static bool IsCloseButtonVisible(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        // Tests only the WS_SYSMENU bit, so other style bits do not change the result.
        return (style & 524288) == 524288;
    }

    public static void HideCloseButton(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        // ANDing with the complement clears just that bit: a style of 524288 | 131072 becomes
        // 131072.
        User32.SetWindowLong(handle, -16, style & ~524288);
    }

    public static void ShowCloseButton(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        // ORing is idempotent, so calling this on a window that already shows the button writes
        // back the same style.
        User32.SetWindowLong(handle, -16, style | 524288);
    }

    // WS_MINIMIZEBOX 	The window has a minimize button.
    // WS_MINIMIZEBOX = 131072

    // GWLP_STYLE The retrieved value.
    // GWLP_STYLE = -16

    public static bool IsMinimizeBoxVisible(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        return (style & 131072) == 131072;
    }

    public static void ShowMinimizeBox(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        User32.SetWindowLong(handle, -16, style | 131072);
    }

    public static void HideMinimizeBox(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        User32.SetWindowLong(handle, -16, style & ~131072);
    }

    // WS_MAXIMIZEBOX 	 The window has a maximize button.
    // WS_MAXIMIZEBOX = 65536

    // GWLP_STYLE The retrieved value.
    // GWLP_STYLE = -16

    public static bool IsMaximizeBoxVisible(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        return (style & 65536) == 65536;
    }

    public static void ShowMaximizeBox(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        User32.SetWindowLong(handle, -16, style | 65536);
    }

    public static void HideMaximizeBox(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        User32.SetWindowLong(handle, -16, style & ~65536);
    }

    public static void HideMinimizeAndMaximizeBoxes(this Window window)
    {
        var handle = new WindowInteropHelper(window).Handle;
        var style = User32.GetWindowLong(handle, -16);
        // The two bits combine to 196608, so both boxes are cleared with a single read and write
        // of the style.
        User32.SetWindowLong(handle, -16,
            style & ~(131072 | 65536));
    }
}
