/*
 * Operating system checks for the window style: whether to use the bordered template, and whether
 * DWM composition is on.
 */
using System;
using System.Windows;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle.Extensions
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Set once DWM is found unavailable; static and never reset, so later calls return false
        /// without probing again.
        /// </summary>
        private static bool _idDwmDllNotFound;

        public static bool UseBorderedTemplate()
        {
            var osVersion = Environment.OSVersion.Version;

            // Sanity check
            if (osVersion.Major < 10)
            {
                return true;
            }

            // only Windows 10 so far
            if (osVersion.Build < 22000)
            {
                return true;
            }

            return false;
        }

        public static bool IsDwmEnabled()
        {
            if (_idDwmDllNotFound)
            {
                return false;
            }

            if (Environment.OSVersion.Version.Major < 6)
            {
                _idDwmDllNotFound = true;

                return false;
            }

            try
            {
                return DWMAPI.DwmIsCompositionEnabled();
            }
            catch (DllNotFoundException)
            {
                _idDwmDllNotFound = true;
            }

            return false;
        }
    }
}
