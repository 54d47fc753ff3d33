using System;
using System.Drawing;
using System.Linq;
using WelmeLio.Core.Rendering.ColorWheel;

namespace WelmeLio.Core.Rendering.ColorControl.Extensions
{
    /// <summary>
    ///     Extension methods encapsulating color manipluation in various ways.
    /// </summary>
    public static class ColorExtensions
    {
        /// <summary>
        ///     Returns the color (HSL) with full saturation and middle lightness.
        /// </summary>
        /// <param name="inColor"></param>
        /// <returns></returns>
        public static Color MidColor(this Color inColor)
        {
            var hsl = Transform.RGBtoHSL(inColor);

            // Luminance 0.5 with full saturation gives the purest shade of the hue.
            hsl.Luminance = .5;
            hsl.Saturation = 1;

            return Transform.HSLtoColor(hsl);
        }

        /// <summary>
        ///     Inverts a color (HSL) by 180 degrees, and shifts lightness the opposite way.
        /// </summary>
        /// <param name="inColor"></param>
        /// <returns></returns>
        public static Color Invert(this Color inColor)
        {
            var hsl = Transform.RGBtoHSL(inColor);

            // The modulo keeps the rotated hue below 360: 270 becomes 90.
            hsl.Hue = (hsl.Hue + 180)%360;
            // Mirrors lightness around 0.5: 0.2 becomes 0.8.
            hsl.Luminance = 1.0 - hsl.Luminance;

            return Transform.HSLtoColor(hsl);
        }

        /// <summary>
        ///     Uses light and high saturation.
        /// </summary>
        /// <param name="inColor"></param>
        /// <returns></returns>
        public static Color Pastel(this Color inColor)
        {
            var hsl = Transform.RGBtoHSL(inColor);

            hsl.Luminance = .98;
            // Saturation only ever rises here; a color already above 0.98 keeps its own.
            hsl.Saturation = Math.Max(hsl.Saturation, .98);

            return Transform.HSLtoColor(hsl);
        }

        /// <summary>
        ///     Aligns lightness with another HSL color.
        /// </summary>
        /// <param name="inColor"></param>
        /// <returns></returns>
        public static Color AlignBrightness(this Color inColor, Color colWith)
        {
            var hsl = Transform.RGBtoHSL(inColor);
            var hsl2 = Transform.RGBtoHSL(colWith);

            hsl.Luminance = hsl2.Luminance;

            // The copied luminance is held within 0.05..0.95, so the result never takes luminance
            // 0 or 1.
            hsl.Luminance = Math.Max(hsl.Luminance, .05);
            hsl.Luminance = Math.Min(hsl.Luminance, .95);

            return Transform.HSLtoColor(hsl);
        }

        /// <summary>
        ///     If a color with a lightness of 0.5 is used with this color, this
        ///     method returns the most highly contrasted value compared to that saturation.
        /// </summary>
        /// <param name="inColor"></param>
        /// <returns></returns>
        public static Color HighContrast(this Color inColor, Color colWith)
        {
            var hsl = Transform.RGBtoHSL(inColor);
            // A light partner (0.5 or more) pushes this color's luminance down to at most 0.1. A
            // dark partner pushes it up to at least 0.9. A color already past that bound keeps its
            // luminance.
            if (Transform.RGBtoHSL(colWith).Luminance >= .5)
            {
                hsl.Luminance = Math.Min(hsl.Luminance, .1);
            }
            else
            {
                hsl.Luminance = Math.Max(hsl.Luminance, .9);
            }

            return Transform.HSLtoColor(hsl);
        }

        /// <summary>
        ///     Will attempt to match an amount that a color is being rejected.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="inAmount"></param>
        /// <returns></returns>
        public static Color Reject(this Color inColor, double inAmount)
        {
            var colorHsl = Transform.RGBtoHSL(inColor);

            // Moves luminance toward the middle by inAmount: 0.8 with 0.3 gives 0.5, and 0.2 with
            // 0.3 gives 0.5. The HSL setter clamps any overshoot to 0..1.
            if (colorHsl.Luminance >= 0.5)
            {
                colorHsl.Luminance -= inAmount;
            }
            else
            {
                colorHsl.Luminance += inAmount;
            }

            return Transform.HSLtoColor(colorHsl);
        }

        /// <summary>
        ///     Combines two colors together by alpha.
        /// </summary>
        /// <param name="colSource"></param>
        /// <param name="colWith"></param>
        /// <param name="alpha"></param>
        /// <returns></returns>
        public static Color Combine(this Color colSource, Color colWith, double alpha)
        {
            double sourceR = colSource.R;
            double sourceG = colSource.G;
            double sourceB = colSource.B;
            double targetR = colWith.R;
            double targetG = colWith.G;
            double targetB = colWith.B;

            // alpha 0 gives colSource and 1 gives colWith. For example, 0 blended with 255 at 0.5
            // gives 127.5.
            var resultR = sourceR + (targetR - sourceR)*alpha;
            var resultG = sourceG + (targetG - sourceG)*alpha;
            var resultB = sourceB + (targetB - sourceB)*alpha;

            // The cast truncates, so 127.5 becomes 127. This overload of FromArgb sets alpha to
            // 255, so the inputs' alpha channels are dropped.
            return Color.FromArgb((int) (resultR), (int) (resultG), (int) (resultB));
        }

        /// <summary>
        ///     Lightens color by percentage HSL.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="inAmount"></param>
        /// <returns></returns>
        public static Color LightenHSL(this Color inColor, double inAmount)
        {
            var hslColor = Transform.RGBtoHSL(inColor);

            // Scales relative to the current luminance: 0.4 with 0.5 gives 0.6. A luminance of 0
            // stays 0, and the result is clamped at 1.
            hslColor.Luminance += hslColor.Luminance*inAmount;

            return Transform.HSLtoColor(hslColor);
        }

        /// <summary>
        ///     Darkens a color by percentage HSL.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="inAmount"></param>
        /// <returns></returns>
        public static Color DarkenHSL(this Color inColor, double inAmount)
        {
            HSL hslColor = Transform.RGBtoHSL(inColor);

            // Relative as well: 0.4 with 0.5 gives 0.2, and 1.0 removes all luminance.
            hslColor.Luminance -= hslColor.Luminance*inAmount;

            return Transform.HSLtoColor(hslColor);
        }

        /// <summary>
        ///     Lightens color by percentage RGB.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="inAmount"></param>
        /// <returns></returns>
        public static Color LightenRGB(this Color inColor, double inAmount)
        {
            // Adds an absolute share of 255 to each channel and keeps A. For example, 100 with 0.1
            // gives 125 after truncating 125.5, and the result is capped at 255.
            return Color.FromArgb(inColor.A, 
                (int) Math.Min(255, inColor.R + 255*inAmount),
                (int) Math.Min(255, inColor.G + 255*inAmount), 
                (int) Math.Min(255, inColor.B + 255*inAmount));
        }

        /// <summary>
        ///     Darkens a color by percentage RGB.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="inAmount"></param>
        /// <returns></returns>
        public static Color DarkenRGB(this Color inColor, double inAmount)
        {
            // Subtracts 255 * inAmount per channel and keeps A. Each channel is held at 0 or
            // above.
            return Color.FromArgb(inColor.A, 
                (int) Math.Max(0, inColor.R - 255*inAmount),
                (int) Math.Max(0, inColor.G - 255*inAmount),
                (int) Math.Max(0, inColor.B - 255*inAmount));
        }
    }
}
