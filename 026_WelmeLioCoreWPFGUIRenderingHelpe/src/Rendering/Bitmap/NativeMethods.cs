using System;

namespace WelmeLio.Core.WPFGUI.Rendering.Bitmap
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Copies count bytes from src to dest; overlapping areas are copied safely.
        /// </summary>
        internal static unsafe void memcpy(void* dest, void* src, int count)
        {
            Buffer.MemoryCopy(src, dest, count, count);
        }
    }
}
