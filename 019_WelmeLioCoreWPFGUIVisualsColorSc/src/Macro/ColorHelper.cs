using System;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Macro
{
    /// <summary>
    /// Helps color mixing and adjusting with extra feature.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Standard deviation.
        /// </summary>
        private const double GAUSSIAN_SPREAD = 0.15;

        /// <summary>
        /// Invert intensity.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color InvertLAdjust(this Color inColor)
        {
            Model.HSL inHSL = inColor.ColorToHSL();

            // Colors brighter than this go darker and all others go lighter; the bend lies above
            // 0.5, so mid-tones are pushed up.
            double maxBright = 0.65d;

            double mid = 0.5d;

            // Extra push that peaks at 0.5 when luminance is 0.5 and fades off with deviation
            // 0.15, so mid greys that inversion alone would leave near grey are moved further.
            double gaus = ColorHelper.Gaussian(inHSL.Luminance, mid, 0.5d, GAUSSIAN_SPREAD);

            // Example: luminance 0.5 gives 1 - 0.5 + 0.5 = 1.0; luminance 0.8 gives about 0.2 -
            // 0.03 = 0.17. The HSL setter clamps anything outside 0..1.
            if (inHSL.Luminance > maxBright)
                inHSL.Luminance = (1.0d - inHSL.Luminance) - gaus;
            else if (inHSL.Luminance <= maxBright)
                inHSL.Luminance = (1.0d - inHSL.Luminance) + gaus;

            return inHSL.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Invert saturation.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color InvertSAdjust(this Color inColor)
        {
            Model.HSL inHSL = inColor.ColorToHSL();

            double maxSat = 0.5d;

            double mid = 0.5d;

            // Same bell curve as InvertLAdjust, applied to saturation around 0.5.
            double gaus = ColorHelper.Gaussian(inHSL.Saturation, mid, 0.5d, GAUSSIAN_SPREAD);

            if (inHSL.Saturation > maxSat)
                inHSL.Saturation = (1.0d - inHSL.Saturation) - gaus;
            else if (inHSL.Saturation <= maxSat)
                inHSL.Saturation = (1.0d - inHSL.Saturation) + gaus;

            return inHSL.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Invert intensity from background.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="colorReject">WPF Color used as background reference.</param>
        /// <returns>WPF Color.</returns>
        public static Color RejectLAdjust(this Color inColor, Color colorReject)
        {
            Model.HSL inHSL = inColor.ColorToHSL();
            // The result takes its hue and saturation from inColor and only its luminance from the
            // background.
            Model.HSL outHSL = colorReject.ColorToHSL();

            double maxBright = 0.65d;

            double mid = 0.5d;

            // The Gaussian is on the background luminance, so a mid-grey background pushes the
            // result furthest toward light.
            double gaus = ColorHelper.Gaussian(outHSL.Luminance, mid, 0.5d, GAUSSIAN_SPREAD);

            // The result depends on the background luminance only; the input's own luminance is
            // discarded.
            if (outHSL.Luminance > maxBright)
                inHSL.Luminance = (1.0d - outHSL.Luminance) - gaus;
            else if (outHSL.Luminance <= maxBright)
                inHSL.Luminance = (1.0d - outHSL.Luminance) + gaus;

            return inHSL.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Invert saturation from background.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="colorReject">WPF Color used as background reference.</param>
        /// <returns>WPF Color.</returns>
        public static Color RejectSAdjust(this Color inColor, Color colorReject)
        {
            Model.HSL inHSL = inColor.ColorToHSL();
            Model.HSL outHSL = colorReject.ColorToHSL();

            double maxSat = 0.5d;

            double mid = 0.5d;

            // The result saturation depends only on the background saturation.
            double gaus = ColorHelper.Gaussian(outHSL.Saturation, mid, 0.5d, GAUSSIAN_SPREAD);

            if (outHSL.Saturation > maxSat)
                inHSL.Saturation = (1.0d - outHSL.Saturation) - gaus;
            else if (outHSL.Saturation <= maxSat)
                inHSL.Saturation = (1.0d - outHSL.Saturation) + gaus;

            return inHSL.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Increase contrast against background.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="colorBackGround">WPF Color used as background reference.</param>
        /// <returns>WPF Color.</returns>
        public static Color IncreaseContrast(this Color inColor, Color colorBackGround)
        {
            Model.HSL cBackGround = colorBackGround.ColorToHSL();
            Model.HSL cInput = inColor.ColorToHSL();

            //15% contrast
            double contrastStep = cBackGround.Luminance < 0.5 ? GAUSSIAN_SPREAD : -0.15;

            double rationBefore, rationNow;
            int nGuard = 0;
            // Contrast is checked on the opaque form of the color; 4.5 is the minimum
            // text-to-background ratio WCAG uses for normal text.
            rationNow = ColorHelper.DiffContrast(colorBackGround, cInput.HSLtoColor(255));

            if (rationNow < 4.5)
            {
                // The guard caps the loop at ten passes, so the result may still fall short of
                // 4.5.
                while (rationNow < 4.5 && nGuard < 10)
                {
                    rationBefore = rationNow;
                    cInput.Luminance += contrastStep;
                    rationNow = ColorHelper.DiffContrast(colorBackGround, cInput.HSLtoColor(255));

                    // When a step lowers the contrast the direction flips and the step is kept; it
                    // also counts toward the guard.
                    if (rationNow < rationBefore)
                    {
                        contrastStep *= -1.0d;
                        nGuard++;
                        continue;
                    }

                    // Luminance is clamped to 0..1 by the setter, so reaching an end means no
                    // further gain that way.
                    if (cInput.Luminance <= 0)
                        break;
                    else if (cInput.Luminance >= 1.0d)
                        break;

                    nGuard++;
                }
            }

            // The original alpha is put back only at the end, after contrast has been measured
            // opaque.
            return cInput.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Shift hue by amount.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="amount">Hue amount.</param>
        /// <returns>WPF Color.</returns>
        public static Color ShiftHue(this Color inColor, double amount)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            // The hue is wrapped before it is stored; without this the setter would clamp it, so
            // 350 + 20 would give 360, not 10.
            hslColor.Hue = ColorHelper.AngleFix(hslColor.Hue + amount);
            return hslColor.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Maxisize saturation and luminance.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color PastelizeSL(this Color inColor)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            hslColor.Saturation = 0.9;
            hslColor.Luminance = 0.9;
            // Alpha is dropped: the result is always opaque, unlike the overload below, which
            // keeps the given alpha.
            return hslColor.HSLtoColor(255);
        }

        /// <summary>
        /// Maxisize saturation and luminance.
        /// </summary>
        /// <param name="alpha">The alpha channel of the WPF Color.</param>
        /// <param name="red">The red channel of the WPF Color.</param>
        /// <param name="green">The green channel of the WPF Color.</param>
        /// <param name="blue">The blue channel of the WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color PastelizeSL(byte alpha, byte red, byte green, byte blue)
        {
            Model.HSL hslColor = TransformModel.RGBtoHSL(red, green, blue);
            hslColor.Saturation = 0.9;
            hslColor.Luminance = 0.9;
            return hslColor.HSLtoColor(alpha);
        }

        /// <summary>
        /// Invert saturation and luminance.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color InvertSL(this Color inColor)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            // Hue is kept; for a grey (saturation 0) the result is fully saturated, so a hue
            // appears that was not visible before.
            return new Model.HSL
            {
                Hue = hslColor.Hue,
                Saturation = 1.0d - hslColor.Saturation,
                Luminance = 1.0d - hslColor.Luminance
            }.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Change saturation and luminance.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="saturation">New color saturation.</param>
        /// <param name="luminance">New color luminance.</param>
        /// <returns>WPF Color.</returns>
        public static Color SetSL(this Color inColor, double saturation, double luminance)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            hslColor.Saturation = saturation;
            hslColor.Luminance = luminance;
            return hslColor.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Invert saturation and no alterations to luminance.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color InvertS(this Color inColor)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            return new Model.HSL
            {
                Hue = hslColor.Hue,
                Saturation = 1.0d - hslColor.Saturation,
                Luminance = hslColor.Luminance
            }.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Invert luminance and no alterations to saturation.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <returns>WPF Color.</returns>
        public static Color InvertL(this Color inColor)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            return new Model.HSL
            {
                Hue = hslColor.Hue,
                Saturation = hslColor.Saturation,
                Luminance = 1.0d - hslColor.Luminance
            }.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Maximum/Minimum saturation and luminance.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="marginBottom">Lower margin for saturation and luminance.</param>
        /// <param name="marginTop">Upper margin for saturation and luminance.</param>
        /// <returns>WPF Color.</returns>
        public static Color ClampSL(this Color inColor, double marginBottom, double marginTop)
        {
            Model.HSL hslColor = inColor.ColorToHSL();
            // marginTop counts down from 1, so margins 0.1 and 0.2 keep both values in 0.1..0.8.
            // If the margins overlap, the upper bound wins.
            hslColor.Saturation = Math.Max(hslColor.Saturation, marginBottom);
            hslColor.Saturation = Math.Min(hslColor.Saturation, 1.0d - marginTop);
            hslColor.Luminance = Math.Max(hslColor.Luminance, marginBottom);
            hslColor.Luminance = Math.Min(hslColor.Luminance, 1.0d - marginTop);
            return hslColor.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Adjust by HalfSpectrum of color.
        /// change more light about obscure color.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="inAmount">Luminance amount.</param>
        /// <returns>WPF Color.</returns>
        public static Color AdjustL(this Color inColor, double inAmount)
        {
            Model.HSL color = inColor.ColorToHSL();

            // Colors above half luminance go darker and the rest go lighter, so the change is
            // always toward the middle or past it.
            if (color.Luminance > 0.5)
                color.Luminance -= inAmount;
            else
                color.Luminance += inAmount;

            // Alpha is set to 255, so transparency in the input is lost; LightenL and DarkenL do
            // the same.
            return color.HSLtoColor(255);
        }

        /// <summary>
        /// Lighten WPF color luminance by a given ratio.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="inAmount">Ratio of the current luminance to add.</param>
        /// <returns>WPF Color.</returns>
        public static Color LightenL(this Color inColor, double inAmount)
        {
            Model.HSL color = inColor.ColorToHSL();
            // Proportional: luminance 0.4 with amount 0.5 becomes 0.6; black (0) never changes.
            // The setter caps the result at 1.
            color.Luminance += (color.Luminance * inAmount);

            return color.HSLtoColor(255);
        }

        /// <summary>
        /// Darken WPF color luminance by a given ratio.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="inAmount">Ratio of the current luminance to remove.</param>
        /// <returns>WPF Color.</returns>
        public static Color DarkenL(this Color inColor, double inAmount)
        {
            Model.HSL color = inColor.ColorToHSL();
            // Amount 1 or more takes the luminance to 0; negative amounts lighten.
            color.Luminance -= (color.Luminance * inAmount);

            return color.HSLtoColor(255);
        }

        /// <summary>
        /// Makes WPF color lighter by a given amount. If you try to make a fully white color lighter, the color stays the same.
        /// </summary>
        /// <param name="inColor">The WPF Color to lighten.</param>
        /// <param name="factor">Percentage of lightning (Value: 0.0 - 1.0).</param>
        /// <returns>WPF Color.</returns>
		public static Color LightenColor(this Color inColor, double factor)
        {
            // Zero returns the input unchanged; negative values are trimmed to 0 below and then
            // also leave the color unchanged.
            if (factor == 0) return inColor;

            factor = factor.Trim(0.0, 1.0);

            // Moves each channel the given fraction of the way to 255; R=100 at factor 0.5 gives
            // 177, since the byte cast truncates 177.5. Alpha is kept.
            return Color.FromArgb(
            inColor.A,
            (byte)(inColor.R + (255 - inColor.R) * factor),
            (byte)(inColor.G + (255 - inColor.G) * factor),
            (byte)(inColor.B + (255 - inColor.B) * factor));
        }

        /// <summary>
        /// Makes WPF color darker by a given amount. Also works if you try to darken a black color.
        /// </summary>
        /// <param name="inColor">The WPF Color to darken.</param>
        /// <param name="factor">Percentage of darkening (Value: 0.0 - 1.0).</param>
        /// <returns>WPF Color.</returns>
		public static Color DarkenColor(this Color inColor, double factor)
        {
            if (factor == 0) return inColor;

            factor = factor.Trim(0.0, 1.0);

            // Scales each channel toward 0; R=201 at factor 0.5 gives 100 (100.5 truncated). Alpha
            // is kept.
            return Color.FromArgb(
                inColor.A,
                (byte)(inColor.R * (1 - factor)),
                (byte)(inColor.G * (1 - factor)),
                (byte)(inColor.B * (1 - factor)));
        }

        /// <summary>
        /// MixColor in HSL speace.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="amount">Percentage of mixing (0.1 - 0.9).</param>
        /// <param name="blendColor">WPF Color to be mixed.</param>
        /// <returns>WPF Color.</returns>
        public static Color MixColorH(this Color inColor, double amount, Color blendColor)
        {
            Model.HSL color1 = inColor.ColorToHSL();
            // The mix is done in RGB; then, if it came out lighter than the input, the input's
            // saturation and luminance are put back, so only the hue changes. A darker mix is kept
            // as is.
            Model.HSL color2 = (MixColor(inColor, amount, blendColor)).ColorToHSL();

            if (color1.Luminance < color2.Luminance)
            {
                color2.Saturation = color1.Saturation;
                color2.Luminance = color1.Luminance;
            }

            return color2.HSLtoColor(inColor.A);
        }

        /// <summary>
        /// Mix color from input WPF Color.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="blendColor">WPF Color to be mixed.</param>
        /// <returns>WPF Color.</returns>
        public static Color MixColor(this Color inColor, Color blendColor)
        {
            return MixColor(inColor, 0.5, blendColor);
        }

        /// <summary>
        /// Mixes a color with another WPF color by a given amount.
        /// </summary>
        /// <param name="inColor">WPF Color.</param>
        /// <param name="amount">Percentage of mixing (Value: 0.0 - 1.0).</param>
        /// <param name="blendColor">WPF Color to be mixed.</param>
        /// <returns>WPF Color.</returns>
		public static Color MixColor(this Color inColor, double amount, Color blendColor)
        {
            // amount is the weight of inColor: 0 or less returns blendColor entirely, 1 or more
            // returns inColor.
            if (amount <= 0)
                return blendColor;

            if (amount >= 1)
                return inColor;

            var cold = (1 - amount);

            // Alpha is blended like the color channels; results are truncated by the byte cast, so
            // 0.5 of 255 and 0 gives 127.
            return Color.FromArgb(
                (byte)((inColor.A * amount) + (blendColor.A * cold)),
                (byte)((inColor.R * amount) + (blendColor.R * cold)),
                (byte)((inColor.G * amount) + (blendColor.G * cold)),
                (byte)((inColor.B * amount) + (blendColor.B * cold)));
        }

        /// <summary>
        /// Converts a WPF color to full saturation and half luminance.
        /// </summary>
        /// <param name="color">WPF Color.</param>
        /// <returns>WPF Color.</returns>
		public static Color ToFullColor(this Color color)
        {
            HSL hsl = color.ColorToHSL();
            hsl.Saturation = 1.0;
            hsl.Luminance = 0.5;
            return hsl.HSLtoColor(color.A);
        }

        /// <summary>
        /// Margin in angles on HSL to check if HUE are close to bright regions like yellow, cyan and magenta.
        /// </summary>
        /// <param name="hue">Hue value to be checked.</param>
        /// <param name="margin">Margin in angles from the bright regions.</param>
        /// <returns><b>true</b> if the hue is near a bright region, <b>false</b> otherwise.</returns>
        public static bool IsVisuallyBright(double hue, double margin)
        {
            // Open intervals: the hue exactly at 60 ± margin is not counted. There is no wrap at
            // 0/360, so a margin over 60 near 300 does not reach past 360.
            if (hue > 60d - margin && hue < 60d + margin)
                return true;

            if (hue > 180d - margin && hue < 180d + margin)
                return true;

            if (hue > 300d - margin && hue < 300d + margin)
                return true;

            return false;
        }

        /// <summary>
        /// Calculates the color brightness.
        /// </summary>
        /// <param name="color">Input WPF color.</param>
        /// <returns>Brightness of the WPF color.</returns>
        public static double BrightnessColor(this Color color)
        {
            // Weights 0.299, 0.587 and 0.114 on 0..255 channels; the result is 0..255, e.g. white
            // gives 255.
            return ((299.0 * color.R) + (587.0 * color.G) + (114.0 * color.B)) / 1000.0;
        }

        /// <summary>
        /// Calculates the color brightness diference.
        /// </summary>
        /// <param name="color1">The first WPF color to be compared.</param>
        /// <param name="color2">The second WPF color to be compared.</param>
        /// <returns>Difference between the two WPF colors.</returns>
        public static double DiffBrightness(Color color1, Color color2)
        {
            var b1 = color1.BrightnessColor();
            var b2 = color2.BrightnessColor();

            return Math.Abs(b1 - b2);
        }

        /// <summary>
        /// Diff Luminance.
        /// </summary>
        private static double DiffLuminance(Color color)
        {
            // Gamma 2.2 approximates the sRGB curve; the weights add to 1, so the result is 0..1.
            return (0.2126 * Math.Pow(color.R / 255.0, 2.2)) +
                   (0.7152 * Math.Pow(color.G / 255.0, 2.2)) +
                   (0.0722 * Math.Pow(color.B / 255.0, 2.2));
        }

        /// <summary>
        /// Diff Contrast.
        /// </summary>
        public static double DiffContrast(this Color color1, Color color2)
        {
            var l1 = DiffLuminance(color1);
            var l2 = DiffLuminance(color2);

            var max = Math.Max(l1, l2);
            var min = Math.Min(l1, l2);

            // Ratio 1 for equal colors up to 21 for black on white; the order of the arguments
            // does not matter.
            return (max + 0.05) / (min + 0.05);
        }

        /// <summary>
        /// Gaussian or Smooth Center Distribution.
        /// </summary>
        public static double Gaussian(double x, double amplitude, double midpoint, double stdDev)
        {
            double d = x - midpoint;
            // Here amplitude is the height of the curve and midpoint its center; callers pass 0.5
            // for both.
            double u = 2.0f * (stdDev * stdDev);

            double gaus = (d * d) / u;

            // At x = midpoint this returns the amplitude; with deviation 0.15 it is about 0.031 at
            // 0.3 away from the midpoint (0.5 × e^-2).
            return amplitude * Math.Exp(-gaus);
        }

        /// <summary>
        /// Angle Difference.
        /// </summary>
        public static double AngleDifference(double angle1, double angle2)
        {
            // The signed shortest turn from angle1 to angle2, in -180..180; 350 to 10 gives +20.
            // C# % keeps the sign of the dividend, so values below -180 are corrected next.
            double difference = (angle2 - angle1 + 180d) % 360d - 180d;

            return difference < -180d ? difference + 360d : difference;
        }

        /// <summary>
        /// Angle Fix.
        /// </summary>
        public static double AngleFix(double angle)
        {
            if (angle < 0d)
            {
                // Negative angles are wrapped up: -30 gives 330. An exact multiple such as -360
                // gives 360, not 0.
                return 360d - (Math.Abs(angle) % 360d);
            }
            else
            if (angle > 360d)
            {
                // 360 itself is left as is, since only values above 360 are reduced; 370 gives 10.
                return angle % 360d;
            }
            else
                return angle;
        }
    }
}
