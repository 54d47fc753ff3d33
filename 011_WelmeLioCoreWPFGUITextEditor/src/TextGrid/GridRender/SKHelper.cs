/*
 * Converts between WPF and SkiaSharp types: it grows a rectangle equally on every side and copies
 * a WPF color's channels into an SKColor.
 */
using System.Windows;
using System.Windows.Media;
using SkiaSharp;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.GridRender
{
    public static class SKHelper
    {
        public static Rect GrowSymmetrical(this Rect rect, double dWidth2, double dHeight2)
        {
            // Each side moves out by the given amount, so a 10-wide rectangle grown by 2 becomes
            // 14 wide.
            return new Rect(new Point(rect.Left - dWidth2, rect.Top - dHeight2),
                            new Point(rect.Right + dWidth2, rect.Bottom + dHeight2));
        }
        public static SKColor ToSKColor(this System.Windows.Media.Color color)
        {
            byte A = color.A;
            byte R = color.R;
            byte G = color.G;
            byte B = color.B;
            return new SKColor(R, G, B, A);
        }
    }
}
