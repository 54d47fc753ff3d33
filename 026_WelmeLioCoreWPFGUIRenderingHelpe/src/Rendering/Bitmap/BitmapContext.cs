using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WelmeLio.Core.WPFGUI.Rendering.Bitmap
{
    /// <summary>
    /// Locks a 32-bit WriteableBitmap for direct pixel access; disposing unlocks it and marks it dirty.
    /// </summary>
    public sealed class BitmapContext : IDisposable
    {
        private readonly WriteableBitmap _bitmap;

        public BitmapContext(WriteableBitmap bitmap)
        {
            _bitmap = bitmap;
            _bitmap.Lock();
        }

        public int Width { get { return _bitmap.PixelWidth; } }

        public int Height { get { return _bitmap.PixelHeight; } }

        public unsafe int* Pixels { get { return (int*)_bitmap.BackBuffer; } }

        public void Dispose()
        {
            _bitmap.AddDirtyRect(new Int32Rect(0, 0, Width, Height));
            _bitmap.Unlock();
        }
    }
}
