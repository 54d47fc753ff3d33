/*
 * Shifts the pixels inside a rectangle of a WriteableBitmap vertically or horizontally in place,
 * then paints the strip left uncovered with a background colour, white when none is given. Both
 * methods clamp the rectangle to the bitmap and lock its pixel buffer through a bitmap context
 * held for the whole operation. They copy row spans at four bytes per pixel, then fill the vacated
 * strip with FillRectangle.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WelmeLio.Core.WPFGUI.Rendering;
using WelmeLio.Core.WPFGUI.Rendering.Bitmap;


namespace WelmeLio.Core.WPFGUI.Rendering.Helper
{
    public static class ScrollingTool
    {
        /// <summary>
        /// Positive dy moves content down and negative dy moves it up; rows outside the rectangle
        /// are left untouched.
        /// </summary>
        public static unsafe void ScrollY(this WriteableBitmap bmp, int dy, IntRect rect,
            Color? background = null)
        {
            int bgColor = (background ?? Colors.White).ConvertColor();
            using (var context = bmp.GetBitmapContext())
            {
                int width = context.Width;
                int height = context.Height;
                int* pixels = context.Pixels;
                int left = rect.Left;
                int top = rect.Top;
                int right = rect.Right;
                int bottom = rect.Bottom;

                // Clamping to the bitmap keeps every row address computed below inside the pixel
                // buffer.
                if (left < 0) left = 0;
                if (top < 0) top = 0;
                if (right >= width) right = width - 1;
                if (bottom >= height) bottom = height - 1;

                int w = right - left + 1;
                int h = bottom - top + 1;

                // Only an empty width returns early; a dy larger than the height just skips the
                // copy loops, and the fill below is clamped to the rectangle.
                if (w <= 0) return;

                if (dy > 0)
                {
                    // Copying bottom-up reads each source row before it is overwritten; with top
                    // 0, bottom 9 and dy 3, rows 6 down to 0 land in rows 9 down to 3.
                    for (int y = bottom; y >= top + dy; y--)
                    {
                        int dstY = y;
                        int srcY = y - dy;
                        if (srcY < top || srcY > bottom) continue;

                        NativeMethods.memcpy(
                            pixels + dstY * width + left,
                            pixels + srcY * width + left,
                            w * 4);
                    }
                }
                if (dy < 0)
                {
                    // Top-down order reads each row before it is overwritten; the bound runs past
                    // bottom, so the srcY check skips rows that have no source below them.
                    for (int y = top; y <= bottom - dy; y++)
                    {
                        int srcY = y - dy;
                        int dstY = y;
                        if (srcY < top || srcY > bottom) continue;

                        NativeMethods.memcpy(
                            pixels + dstY * width + left,
                            pixels + srcY * width + left,
                            w * 4);
                    }
                }
                if (dy < 0)
                {
                    // With bottom 9 and dy -3 this clears rows 7 to 9.
                    bmp.FillRectangle(left, System.Math.Max(top, bottom + dy + 1), right, bottom, bgColor, false);
                }
                if (dy > 0)
                {
                    // With top 0 and dy 3 this clears rows 0 to 2; Min keeps the strip inside the
                    // rectangle.
                    bmp.FillRectangle(left, top, right, System.Math.Min(bottom, top + dy - 1), bgColor, false);
                }
            }
        }

        /// <summary>
        /// 横向滚动
        /// [1 2 3 4 5 6] ->[_ _ 1 2 3 4]
        /// </summary>
        public static unsafe void ScrollX(this WriteableBitmap bmp, int dx, IntRect rect,
            Color? background = null)
        {
            int bgColor = (background ?? Colors.White).ConvertColor();
            using (var context = bmp.GetBitmapContext())
            {
                int width = context.Width;
                int height = context.Height;
                int* pixels = context.Pixels;
                int left = rect.Left;
                int top = rect.Top;
                int right = rect.Right;
                int bottom = rect.Bottom;
                if (left < 0) left = 0;
                if (top < 0) top = 0;
                if (right >= width) right = width - 1;
                if (bottom >= height) bottom = height - 1;
                int w = right - left + 1;
                int h = bottom - top + 1;
                int srcX = left;
                int dstX = left;
                // The copied span shrinks by the shift; with left 0, right 5 and dx 2, w becomes
                // 4, srcX 0 and dstX 2.
                if (dx < 0)
                {
                    w += dx;
                    dstX = left;
                    srcX = left - dx;
                }
                if (dx > 0)
                {
                    w -= dx;
                    srcX = left;
                    dstX = left + dx;
                }
                // When the shift is at least the rectangle width, this returns before any copy or
                // fill.
                if (w <= 0) return;
                // pointer starts at row top and advances one full bitmap width per row.
                int* pointer = pixels + width * top;
                for (int i = top; i <= bottom; i++, pointer += width)
                {
                    // Source and destination overlap within a row, which Buffer.MemoryCopy
                    // handles.
                    System.Buffer.MemoryCopy(
                        pointer + srcX,
                        pointer + dstX,
                        (long)w * 4,
                        (long)w * 4);
                }
                if (dx < 0)
                {
                    // With right 5 and dx -2 this clears columns 4 and 5.
                    bmp.FillRectangle(right + dx + 1, top, right, bottom, bgColor, false);
                }
                if (dx > 0)
                {
                    bmp.FillRectangle(left, top, left + dx - 1, bottom, bgColor, false);

                }
            }
        }
    }
}
