/*
 * Imports kernel32's FindClose, which releases a file-search handle.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.API
{
    public class Kernel32
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);
    }
}
