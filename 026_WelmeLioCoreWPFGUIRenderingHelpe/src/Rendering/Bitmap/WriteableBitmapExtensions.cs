/*
 * Gives WPF WriteableBitmaps pixel helpers that work in 32-bit premultiplied ARGB. ConvertColor
 * builds the pixel value. FillRectangle locks the bitmap through a BitmapContext, writes the
 * rectangle, and unlocks it on dispose. AlphaBlend mixes a translucent colour over existing
 * pixels.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WelmeLio.Core.WPFGUI.Rendering.Bitmap
{
    /// <summary>
    /// Pixel helpers for 32-bit premultiplied (Pbgra32) WriteableBitmaps.
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp)
        {
            return new BitmapContext(bmp);
        }

        /// <summary>
        /// Color as a premultiplied ARGB pixel value.
        /// </summary>
        public static int ConvertColor(this Color color)
        {
            // Each channel is scaled by alpha with truncating integer division; for A=128 and
            // R=255 the red byte becomes 255*128/255 = 128.
            int a = color.A;
            if (a == 255)
                return (a << 24) | (color.R << 16) | (color.G << 8) | color.B;
            return (a << 24) | ((color.R * a / 255) << 16) | ((color.G * a / 255) << 8) | (color.B * a / 255);
        }

        /// <summary>
        /// Fills the rectangle from (x1, y1) to (x2, y2), both corners inclusive, clipped to the bitmap.
        /// </summary>
        public static unsafe void FillRectangle(this WriteableBitmap bmp, int x1, int y1, int x2, int y2,
            int color, bool doAlphaBlend)
        {
            // The using block unlocks the bitmap and marks it dirty even when the method returns
            // early after clipping.
            using (var context = bmp.GetBitmapContext())
            {
                int w = context.Width;
                int h = context.Height;
                int* pixels = context.Pixels;

                // Corners may come in any order; swapping first lets the clipping treat x1/y1 as
                // the low edge.
                if (x1 > x2) { int t = x1; x1 = x2; x2 = t; }
                if (y1 > y2) { int t = y1; y1 = y2; y2 = t; }
                if (x1 < 0) x1 = 0;
                if (y1 < 0) y1 = 0;
                if (x2 >= w) x2 = w - 1;
                if (y2 >= h) y2 = h - 1;
                // This is reached when the rectangle lies wholly outside the bitmap, for example
                // x1=12, x2=15 on a 10-wide bitmap clips to 12..9.
                if (x1 > x2 || y1 > y2) return;

                // The mask is needed because >> on a negative int keeps the sign bits.
                int sa = (color >> 24) & 0xff;
                // Opaque colours are written directly even when blending is asked for.
                bool blend = doAlphaBlend && sa < 255;
                for (int y = y1; y <= y2; y++)
                {
                    // Rows are located as y*w ints from the start of the back buffer.
                    int* row = pixels + y * w;
                    for (int x = x1; x <= x2; x++)
                        row[x] = blend ? AlphaBlend(sa, color, row[x]) : color;
                }
            }
        }

        /// <summary>
        /// Because src is premultiplied, its channels are added unscaled while dest is scaled by
        /// 255-sa; with sa=128 a dest channel of 200 keeps 200*127/255 = 99.
        /// </summary>
        private static int AlphaBlend(int sa, int src, int dest)
        {
            int inv = 255 - sa;
            int da = ((dest >> 24) & 0xff) * inv / 255 + sa;
            int dr = ((dest >> 16) & 0xff) * inv / 255 + ((src >> 16) & 0xff);
            int dg = ((dest >> 8) & 0xff) * inv / 255 + ((src >> 8) & 0xff);
            int db = (dest & 0xff) * inv / 255 + (src & 0xff);
            return (da << 24) | (dr << 16) | (dg << 8) | db;
        }
    }
}
