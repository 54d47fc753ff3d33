using System;

namespace WelmeLio.Core.Architecture.DeviceID.DeviceId.Internal
{
    /// <summary>
    /// Tells which operating system the process runs on.
    /// </summary>
    internal static class OS
    {
        public static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
