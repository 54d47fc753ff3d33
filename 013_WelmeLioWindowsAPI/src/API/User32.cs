/*
 * Declares the user32 imports for window, message and icon calls, with the show-window codes and
 * the two message numbers the helpers send.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.API
{
    public class User32
    {
        /// <summary>
        /// SW_SHOWNORMAL and ShowNormal are two names for the same value 1; SW_RESTORE (9) brings a
        /// minimized window back.
        /// </summary>
        public enum CmdShow
        {
            SW_SHOWNORMAL = 1,
            ShowNormal = 1,
            ShowMaximized = 3,
            SW_RESTORE = 9,
        }

        public const int WM_SETREDRAW = 0x000B;
        public const int WM_CHAR = 0x0102;

        /// <summary>
        /// GetClassLong returns 32 bits. GetClassLongPtr is exported only by 64-bit user32 and
        /// returns a pointer-sized value, so a call picks one by process bitness.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        public static extern uint GetClassLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetClassLongPtr")]
        public static extern IntPtr GetClassLong64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// PostMessage queues the message and returns at once, while SendMessage waits until the
        /// window has handled it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
        public static extern bool _PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr LoadImage(IntPtr hinst, IntPtr lpszName, uint uType, int cxDesired, int cyDesired, uint fuLoad);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, CmdShow nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
