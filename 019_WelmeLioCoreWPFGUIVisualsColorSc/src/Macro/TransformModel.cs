/*
 * Converts between RGB channels and the HSL and HSB models. Both RGB directions wrap the inputs in
 * RGBP, take the largest and smallest channel, and derive hue the same way. HSLtoRGB rebuilds each
 * channel from a shifted hue through HueToChannel.
 */
using System;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro
{
    /// <summary>
    /// Conversions between the color models.
    /// </summary>
    public static class TransformModel
    {
        /// <summary>
        /// Converts 0..255 RGB channels to HSL (hue 0..360, saturation and luminance 0..1).
        /// </summary>
        public static HSL RGBtoHSL(int red, int green, int blue)
        {
            RGBP rgb = new RGBP(red, green, blue);
            double max = Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));
            double min = Math.Min(rgb.Red, Math.Min(rgb.Green, rgb.Blue));
            double delta = max - min;
            // Luminance is the midpoint of the two extremes. When delta is 0 (a gray), hue and
            // saturation stay 0.
            double h = 0, s = 0, l = (max + min) / 2.0;

            if (delta > 0)
            {
                s = l <= 0.5 ? delta / (max + min) : delta / (2.0 - max - min);

                // Ties go to red first, then green. When red is the maximum and green is below
                // blue, the term is negative; adding 6 moves it into 5..6, that is 300..360
                // degrees. Example with RGBP channels 1, 0.5 and 0: delta 1, l 0.5, s 1, h 0.5,
                // times 60 gives 30.
                if (max == rgb.Red)
                    h = (rgb.Green - rgb.Blue) / delta + (rgb.Green < rgb.Blue ? 6 : 0);
                else if (max == rgb.Green)
                    h = (rgb.Blue - rgb.Red) / delta + 2;
                else
                    h = (rgb.Red - rgb.Green) / delta + 4;

                h *= 60.0;
            }

            return new HSL(h, s, l);
        }

        /// <summary>
        /// Converts 0..255 RGB channels to HSB (hue 0..360, saturation and brightness 0..1).
        /// </summary>
        public static HSB RGBtoHSB(int red, int green, int blue)
        {
            RGBP rgb = new RGBP(red, green, blue);
            double max = Math.Max(rgb.Red, Math.Max(rgb.Green, rgb.Blue));
            double min = Math.Min(rgb.Red, Math.Min(rgb.Green, rgb.Blue));
            double delta = max - min;
            // Brightness is the largest channel. Saturation is set to 0 when max is 0 (black) so
            // that nothing is divided by zero.
            double h = 0, s = max > 0 ? delta / max : 0;

            if (delta > 0)
            {
                if (max == rgb.Red)
                    h = (rgb.Green - rgb.Blue) / delta + (rgb.Green < rgb.Blue ? 6 : 0);
                else if (max == rgb.Green)
                    h = (rgb.Blue - rgb.Red) / delta + 2;
                else
                    h = (rgb.Red - rgb.Green) / delta + 4;

                h *= 60.0;
            }

            return new HSB(h, s, max);
        }

        /// <summary>
        /// Converts HSL to RGB.
        /// </summary>
        public static RGB HSLtoRGB(HSL hsl)
        {
            // With no saturation the color is a gray: all three channels equal luminance scaled by
            // 255.
            if (hsl.Saturation == 0)
                return new RGB(hsl.Luminance * 255.0, hsl.Luminance * 255.0, hsl.Luminance * 255.0);

            double q = hsl.Luminance < 0.5
                ? hsl.Luminance * (1.0 + hsl.Saturation)
                : hsl.Luminance + hsl.Saturation - hsl.Luminance * hsl.Saturation;
            double p = 2.0 * hsl.Luminance - q;
            double h = hsl.Hue / 360.0;

            // Red, green and blue read the hue a third of a turn apart. Example HSL(0, 1, 0.5): q
            // is 1 and p is 0. Red has t 1/3, which gives q, so 255. Green has t 0, which gives 0.
            // Blue has t -1/3, which wraps to 2/3 and gives p, so 0.
            return new RGB(
                HueToChannel(p, q, h + 1.0 / 3.0) * 255.0,
                HueToChannel(p, q, h) * 255.0,
                HueToChannel(p, q, h - 1.0 / 3.0) * 255.0);
        }

        /// <summary>
        /// Channel curve over one turn of hue: it rises from p to q up to 1/6, holds q up to 1/2,
        /// falls back to p by 2/3, then holds p. One wrap step is enough because t lies between
        /// -1/3 and 4/3 for hues in 0..360.
        /// </summary>
        private static double HueToChannel(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1.0 / 6.0) return p + (q - p) * 6.0 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3.0) return p + (q - p) * (2.0 / 3.0 - t) * 6.0;
            return p;
        }
    }
}
