using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.API
{
    public class DWMAPI
    {
        /// <summary>
        /// PreserveSig off: a failing HRESULT throws, and the out BOOL becomes the return value.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern bool DwmIsCompositionEnabled();

        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int dwAttribute, ref uint pvAttribute, int cbAttribute);
    }
}
