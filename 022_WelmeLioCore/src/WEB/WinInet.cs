/*
 * Exposes two wininet.dll calls for checking internet connectivity on Windows, with flag enums for
 * their arguments. InternetGetConnectedState is imported directly, while InternetCheckConnection
 * is a public wrapper over a private import.
 */
using System.Runtime.InteropServices;

namespace WelmeLio.Core.WEB
{
    public class WinInet
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error after a
        /// false return.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetGetConnectedState(ref InetConnStateFlags connected, uint reserved);

        /// <summary>
        /// Each value is a single bit, so a result holding LAN and proxy reads as 0x06, which has
        /// no named member.
        /// </summary>
        public enum InetConnStateFlags
        {
            INTERNET_CONNECTION_MODEM           = 0x01,
            INTERNET_CONNECTION_LAN             = 0x02,
            INTERNET_CONNECTION_PROXY           = 0x04,
            INTERNET_CONNECTION_MODEM_BUSY      = 0x08,
            INTERNET_CONNECTION_OFFLINE         = 0x20,
            INTERNET_CONNECTION_CONFIGURED      = 0x40,
        }

        public enum InetCheckConnFlags
        {
            FLAG_ICC_FORCE_CONNECTION = 0x01
        }

        public static bool InternetCheckConnection(
            string strURL,
            ref InetCheckConnFlags connected,
            uint reserved)
        {
            return InternetCheckConnectionNative(strURL, connected, reserved);
        }

        /// <summary>
        /// CharSet.Auto binds the Unicode entry point on current Windows and marshals strURL to
        /// match.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "InternetCheckConnection")]
        private static extern bool InternetCheckConnectionNative(
            string strURL,
            InetCheckConnFlags flags,
            uint reserved);
    }
}
