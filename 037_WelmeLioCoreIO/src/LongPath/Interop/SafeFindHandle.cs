/*
 * Owns a native search handle, treats zero or -1 as invalid, and releases it through FindClose.
 */
using Microsoft.Win32.SafeHandles;

namespace WelmeLio.Core.IO.LongPath.Interop
{
	internal sealed class SafeFindHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing true marks the handle as owned, so ReleaseHandle runs on dispose or
		/// finalization.
		/// </summary>
		internal SafeFindHandle()
            : base(true)
		{
		}

		protected override bool ReleaseHandle()
		{
			return NativeMethods.FindClose(base.handle);
		}
	}
}
