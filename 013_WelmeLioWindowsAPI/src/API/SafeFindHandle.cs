/*
 * Wraps a safe-handle around a search handle so that releasing it closes the search through
 * Kernel32.FindClose.
 */
using Microsoft.Win32.SafeHandles;

namespace WelmeLio.Windows.API.API
{
    public sealed class SafeFindHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeFindHandle() : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return Kernel32.FindClose(handle);
        }
    }
}
