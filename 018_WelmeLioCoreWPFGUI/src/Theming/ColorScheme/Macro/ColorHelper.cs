using System;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Macro
{
    /// <summary>
    /// Extension helpers over WPF Color; most convert to HSL through TransformColor and keep the
    /// input alpha unless noted otherwise.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Standard deviation of the Gaussian bump in the Invert and Reject adjusters;
        /// IncreaseContrast also uses it as its first luminance step.
        /// </summary>
        private const double GAUSSIAN_SPREAD = .15;

        /// <summary>
        /// Returns white or black, whichever will have the better visibility taking into account the specified background color.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color GetIdealTextColor(Color color)
        {
            int nThreshold = 105;
            // Weighted brightness in 0..255; white is chosen when it is at most 150, so grey 128
            // gets white text and grey 200 gets black.
            int bgDelta = Convert.ToInt32((color.R * 0.299) + (color.G * 0.587) + (color.B * 0.114));
            return ((255 - bgDelta) >= nThreshold) ? Colors.White : Colors.Black;
        }

        public static Color GetHighlightColor(Color color, Int32 highlightFactor = 7)
        {
            // Each channel is raised by the factor and capped at 255: (250, 100, 0) with 7 gives
            // (255, 107, 7). FromRgb makes the result opaque whatever the input alpha.
            return Color.FromRgb(((color.R + highlightFactor) > 255) ? (Byte)255 : (Byte)(color.R + highlightFactor),
                                 ((color.G + highlightFactor) > 255) ? (Byte)255 : (Byte)(color.G + highlightFactor),
                                 ((color.B + highlightFactor) > 255) ? (Byte)255 : (Byte)(color.B + highlightFactor));
        }

        /// <summary>
        /// Invert a color's L with a gaussian adjustment to make a usefull new Color
        /// </summary>
        /// <returns></returns>
        public static Color InvertLAdjust(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);

            double powerDivide = 0.65;
            double rightShift = 0.5;
            // A bump of height 0.5 centred on L 0.5 pushes mid luminances furthest. L 0.5 becomes
            // 1.0; L 0.8 gets about 0.068 and becomes about 0.13.
            double gaussian = Gaussian(hsl.Luminance, rightShift, 0.5, GAUSSIAN_SPREAD);


            // Above 0.65 the result is pushed darker, otherwise lighter; the split is at 0.65
            // while the bump is centred on 0.5.
            if (hsl.Luminance > powerDivide)
                hsl.Luminance = (1 - (hsl.Luminance) - gaussian);
            else if (hsl.Luminance <= powerDivide)
                hsl.Luminance = (1 - (hsl.Luminance) + gaussian);

            return TransformColor.HSLtoColor(hsl, inColor.A);
        }

        /// <summary>
        /// Invert a color's S with a gaussian adjustment to make a usefull new Color
        /// </summary>
        /// <returns></returns>
        public static Color InvertSAdjust(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);

            double powerDivide = 0.5;
            double rightShift = 0.5;
            // Here both the split and the centre are 0.5: S 0.5 becomes 1.0, and S 0.6 becomes 1 −
            // 0.6 − 0.40, about 0.
            double gaussian = Gaussian(hsl.Saturation, rightShift, powerDivide, GAUSSIAN_SPREAD);


            if (hsl.Saturation > powerDivide)
                hsl.Saturation = (1 - (hsl.Saturation) - gaussian);
            else if (hsl.Saturation <= powerDivide)
                hsl.Saturation = (1 - (hsl.Saturation) + gaussian);

            return TransformColor.HSLtoColor(hsl, inColor.A);
        }

        /// <summary>
        /// Set a color's L to the inverted L of the rejected color with a gaussian adjustment
        /// </summary>
        /// <returns></returns>
        public static Color RejectLAdjust(this Color inColor, Color colorReject)
        {
            // Hue and saturation stay from inColor; only luminance comes from colorReject, by the
            // same rule as InvertLAdjust.
            Model.HSL hslTarget = TransformColor.ColorToHSL(inColor);
            Model.HSL hslReject = TransformColor.ColorToHSL(colorReject);

            double powerDivide = 0.65;
            double rightShift = 0.5;
            double gaussian = Gaussian(hslReject.Luminance, rightShift, 0.5, GAUSSIAN_SPREAD);


            if (hslReject.Luminance > powerDivide)
                hslTarget.Luminance = (1 - (hslReject.Luminance) - gaussian);
            else if (hslReject.Luminance <= powerDivide)
                hslTarget.Luminance = (1 - (hslReject.Luminance) + gaussian);

            return TransformColor.HSLtoColor(hslTarget, inColor.A);
        }

        /// <summary>
        /// Set a color's S to the inverted S of the rejected color with a gaussian adjustment
        /// </summary>
        /// <returns></returns>
        public static Color RejectSAdjust(this Color inColor, Color colorReject)
        {
            // Hue and luminance stay from inColor; only saturation comes from colorReject, by the
            // same rule as InvertSAdjust.
            Model.HSL hslTarget = TransformColor.ColorToHSL(inColor);
            Model.HSL hslReject = TransformColor.ColorToHSL(colorReject);

            double powerDivide = 0.50;
            double rightShift = 0.5;
            double gaussian = Gaussian(hslReject.Saturation, rightShift, powerDivide, GAUSSIAN_SPREAD);


            if (hslReject.Saturation > powerDivide)
                hslTarget.Saturation = (1 - (hslReject.Saturation) - gaussian);
            else if (hslReject.Saturation <= powerDivide)
                hslTarget.Saturation = (1 - (hslReject.Saturation) + gaussian);

            return TransformColor.HSLtoColor(hslTarget, inColor.A);
        }

        /// <summary>
        /// Helper method to improve a foreground Color's contrast on a background Color.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="colorBackGround"></param>
        /// <returns></returns>
        public static Color IncreaseContrast(this Color inColor, Color colorBackGround)
        {

            Model.HSL hsl = TransformColor.ColorToHSL(colorBackGround);
            Model.HSL hslText = TransformColor.ColorToHSL(inColor);

            // Background luminance only picks the first direction; the loop reverses it whenever
            // contrast drops.
            double step = (hsl.Luminance < 0.5) ? (GAUSSIAN_SPREAD) : -0.15;
            // Contrast is measured with the text made opaque, while the returned colour keeps
            // inColor's alpha.
            double difference = DiffContrast(colorBackGround, TransformColor.HSLtoColor(hslText, 255));
            double oldDifference;
            int count = 0;
            // 4.5 is the target contrast ratio; the loop takes at most 10 steps of 0.15.
            while ((difference < 4.5) && (count < 10))
            {
                oldDifference = difference;
                hslText.Luminance += step;
                difference = DiffContrast(colorBackGround, TransformColor.HSLtoColor(hslText, 255));
                // The luminance bound check only runs on steps that did not reverse direction.
                if (difference < oldDifference)
                    step = -step;
                else if ((hslText.Luminance <= 0) || (hslText.Luminance >= 1))
                    break;
                count++;
            }
            return TransformColor.HSLtoColor(hslText, inColor.A);
        }

        /// <summary>
        /// shift the Hue of a Color
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        public static Color ShiftHue(this Color inColor, double amount)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            // AngleFix wraps the sum, so 350 + 20 becomes 10.
            hsl.Hue = AngleFix(hsl.Hue + amount);
            return TransformColor.HSLtoColor(hsl, inColor.A);
        }

        public static Color PastelizeSL(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            hsl.Saturation = 0.9;
            hsl.Luminance = 0.9;
            // This overload always returns an opaque colour; the byte overload keeps the alpha it
            // is given.
            return TransformColor.HSLtoColor(hsl, 255);
        }

        public static Color PastelizeSL(byte alpha, byte red, byte green, byte blue)
        {
            Model.HSL hsl = TransformModel.RGBtoHSL(red, green, blue);
            hsl.Saturation = 0.9;
            hsl.Luminance = 0.9;
            return TransformColor.HSLtoColor(hsl, alpha);
        }

        public static Color InvertSL(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            return TransformColor.HSLtoColor(new Model.HSL() { Hue = hsl.Hue, Saturation = (1.0 - hsl.Saturation), Luminance = (1.0 - hsl.Luminance) }, inColor.A);
        }

        public static Color SetSL(this Color inColor, double saturation, double luminance)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            hsl.Saturation = saturation;
            hsl.Luminance = luminance;
            return TransformColor.HSLtoColor(hsl, inColor.A);
        }

        public static Color InvertS(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            return TransformColor.HSLtoColor(new Model.HSL() { Hue = hsl.Hue, Saturation = (1.0 - hsl.Saturation), Luminance = (hsl.Luminance) }, inColor.A);
        }

        public static Color InvertL(this Color inColor)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            return TransformColor.HSLtoColor(new Model.HSL() { Hue = hsl.Hue, Saturation = (hsl.Saturation), Luminance = (1.0 - hsl.Luminance) }, inColor.A);
        }

        public static Color ClampSL(this Color inColor, double marginBottom, double marginTop)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            // S and L are both held in [marginBottom, 1 − marginTop], e.g. 0.1 and 0.2 give [0.1,
            // 0.8]. If the bounds cross, the upper one wins because Min runs last.
            hsl.Saturation = Math.Max(hsl.Saturation, marginBottom);
            hsl.Saturation = Math.Min(hsl.Saturation, (1.0 - marginTop));
            hsl.Luminance = Math.Max(hsl.Luminance, marginBottom);
            hsl.Luminance = Math.Min(hsl.Luminance, (1.0 - marginTop));
            return TransformColor.HSLtoColor(hsl, inColor.A);
        }

        public static Color AdjustL(this Color inColor, double inAmount)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            // Moves luminance toward the middle: 0.8 with 0.2 gives 0.6, and 0.3 gives 0.5. Large
            // amounts carry it past 0.5.
            if (hsl.Luminance > .5)
                hsl.Luminance -= inAmount;
            else
                hsl.Luminance += inAmount;
            return TransformColor.HSLtoColor(hsl);
        }

        public static Color LightenL(this Color inColor, double inAmount)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            // The change is proportional, so black (L 0) stays black: L 0.4 with 0.5 becomes 0.6.
            hsl.Luminance += (hsl.Luminance * inAmount);
            return TransformColor.HSLtoColor(hsl);
        }

        public static Color DarkenL(this Color inColor, double inAmount)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(inColor);
            // Proportional as well: 0.25 takes L 0.8 to 0.6, and an amount of 1 gives L 0.
            hsl.Luminance -= (hsl.Luminance * inAmount);
            return TransformColor.HSLtoColor(hsl);
        }

        public static Color LightenColor(this Color inColor, double factor)
        {
            // A zero factor returns the input before any trimming.
            if (factor == 0)
            {
                return inColor;
            }
            factor = Helper.RangeHelper.Trim(factor, 0, 1);
            // Each channel moves toward 255 by the factor and is truncated: R 100 with 0.5 gives
            // 177.
            return Color.FromArgb(inColor.A,
                (byte)(inColor.R + (((byte)255 - inColor.R) * factor)),
                (byte)(inColor.G + (((byte)255 - inColor.G) * factor)),
                (byte)(inColor.B + (((byte)255 - inColor.B) * factor)));
        }

        public static Color DarkenColor(this Color inColor, double factor)
        {
            if (factor == 0)
            {
                return inColor;
            }
            factor = Helper.RangeHelper.Trim(factor, 0, 1);
            // Channels are scaled by the factor, so 1 keeps the colour and 0.25 turns 200 into 50;
            // a factor of 0 takes the early return above.
            return Color.FromArgb(inColor.A, (byte)(inColor.R * (factor)), (byte)(inColor.G * (factor)), (byte)(inColor.B * (factor)));
        }

        public static Color MixColorH(this Color inColor, double amount, Color blendColor)
        {
            Model.HSL sourceHSL = TransformColor.ColorToHSL(inColor);
            Model.HSL result = TransformColor.ColorToHSL(inColor.MixColor(amount, blendColor));
            // If mixing brightened the colour, only the mixed hue is kept, so the luminance passed
            // on never exceeds the source's.
            if (sourceHSL.Luminance < result.Luminance)
            {
                result.Saturation = sourceHSL.Saturation;
                result.Luminance = sourceHSL.Luminance;
            }

            return TransformColor.HSLtoColor(result, inColor.A);
        }

        /// <summary>
        /// Mix the foregound color with a background color
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="blendColor"></param>
        /// <returns></returns>
        public static Color MixColor(this Color inColor, Color blendColor)
        {
            return MixColor(inColor, (double)0.5d, blendColor);
        }

        /// <summary>
        /// Mix the foregound color with a background color with a float amount to mix the two togather. Ex: 0.25 would be 25% foreground and 75% background.
        /// </summary>
        /// <param name="inColor"></param>
        /// <param name="amount"></param>
        /// <param name="blendColor"></param>
        /// <returns></returns>
        public static Color MixColor(this Color inColor, double amount, Color blendColor)
        {
            // Amounts outside (0, 1) return one input unchanged rather than extrapolating.
            if (amount <= 0)
                return blendColor;
            else if (amount >= 1)
                return inColor;

            double amnt2 = 1.0 - amount;
            // The amount weights inColor, alpha included, and results are truncated: 0.25 mixing R
            // 200 with R 0 gives 50.
            return Color.FromArgb((byte)(inColor.A * amount + blendColor.A * amnt2),
                (byte)(inColor.R * amount + blendColor.R * amnt2),
                (byte)(inColor.G * amount + blendColor.G * amnt2),
                (byte)(inColor.B * amount + blendColor.B * amnt2));
        }

        /// <summary>
        /// helper method to convert a given color to a full color
        /// ex. 80, 182, 0 becomes 0, 255, 0
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color ToFullColor(this Color color)
        {
            Model.HSL hsl = TransformColor.ColorToHSL(color);
            hsl.Saturation = 1;
            hsl.Luminance = 0.5;
            return TransformColor.HSLtoColor(hsl, color.A);
        }

        /// <summary>
        /// Helper method to determine what colors are visually bright
        /// </summary>
        /// <param name="hue"></param>
        /// <returns></returns>
        public static bool IsVisuallyBright(double hue, double margin)
        {
            // Open windows around 60, 180 and 300 degrees: a hue exactly at 60 ± margin is false,
            // and margin 0 never matches.
            if (hue > (60 - margin) && hue < (60 + margin))
            {
                return true;
            }
            else if (hue > (180 - margin) && hue < (180 + margin))
            {
                return true;
            }
            else if (hue > (300 - margin) && hue < (300 + margin))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Brightness of a color.
        /// </summary>
        /// 
        /// <remarks><para>This method calculates the brightness of a color
        /// using weighted red, green and blue components.</para></remarks>
        ///
        /// <param name="color">Color.</param>
        ///
        public static double BrightnessColor(this Color color)
        {
            // The weights sum to 1000, so the result is in 0..255 and white gives exactly 255.
            return (299.0 * color.R + 587.0 * color.G + 114.0 * color.B) / 1000.0;
        }

        /// <summary>
        /// Brightness difference.
        /// </summary>
        /// 
        /// <remarks><para>This method calculates difference between two colors
        /// based on their brightness,</para></remarks>
        ///
        /// <param name="color1">First color.</param>
        /// <param name="color2">Second color.</param>
        ///
        public static double DiffBrightness(Color color1, Color color2)
        {
            double b1 = BrightnessColor(color1);
            double b2 = BrightnessColor(color2);

            return Math.Abs(b1 - b2);
        }

        /// <summary>
        /// Luminance of color.
        /// </summary>
        /// 
        /// <remarks><para>This method calculates luminance of the color using
        /// standard coefficients for it.</para></remarks>
        ///
        /// <param name="color">Color.</param>
        ///
        private static double DiffLuminance(Color color)
        {
            // Approximates luminance with a plain 2.2 power per channel.
            return (0.2126 * Math.Pow(color.R / 255.0, 2.2) + 0.7152 * Math.Pow(color.G / 255.0, 2.2) + 0.0722 * Math.Pow(color.B / 255.0, 2.2));
        }

        private static double DiffLuminance2(Color color)
        {
            Func<double, double> channel = (v) =>
            {
                v /= 255.0;
                // Piecewise linearization: linear below 0.03928, a 2.4 power above; the weighted
                // sum lies in [0, 1].
                return (v <= (0.03928 )? v / 12.92 : Math.Pow((double)(v + 0.055) / 1.055, 2.4 ));
            };
            return 0.2126 * channel(color.R) + 0.7152 * channel(color.G) + 0.0722 * channel(color.B);
        }

        /// <summary>
        /// Constrast difference.
        /// </summary>
        /// 
        /// <remarks><para>This method calculates constrast between two colors
        /// based on their luminance,</para></remarks>
        ///
        /// <param name="color1">First color.</param>
        /// <param name="color2">Second color.</param>
        ///
        public static double DiffContrast(this Color color1, Color color2)
        {
            double l1 = DiffLuminance2(color1);
            double l2 = DiffLuminance2(color2);

            double lMax = Math.Max(l1, l2);
            double lMin = Math.Min(l1, l2);

            // The ratio lies in [1, 21]: black against white gives 1.05 / 0.05 = 21, and argument
            // order does not matter.
            return ((lMax + 0.05) / (lMin + 0.05));
        }

        /// <summary>
        /// Gaussian amplitude.
        /// </summary>
        /// 
        /// <remarks><para>This method calculates the ampldude offset of the gaussian curve using
        /// the specified amplitude, mid point and standard deviation.</para></remarks>
        /// <param name="x">x value.</param>
        /// <param name="amplitude">Gaussian amplitude.</param>
        /// <param name="midpoint">Gaussian mid point.</param>
        /// <param name="stdDev">Standard deviation.</param>
        /// <returns></returns>
        public static double Gaussian(double x, double amplitude, double midpoint, double stdDev)
        {
            // Returns the amplitude at x = midpoint and about 0.61 times the amplitude one stdDev
            // away.
            double exp = -(((x - midpoint) * (x - midpoint)) / (2 * (stdDev * stdDev)));
            return (amplitude * Math.Exp(exp));
        }

        public static double AngleDifference(double angle1, double angle2)
        {
            // C# % keeps the dividend's sign, so values below -180 are wrapped. For angles in [0,
            // 360] the result is the signed shortest turn in [-180, 180), e.g. from 350 to 10
            // gives 20.
            double difference = (angle2 - angle1 + 180) % 360 - 180;
            return difference < -180 ? difference + 360 : difference;
        }

        /// <summary>
        /// Helper method to ensure we have a proper 0.0 - 360.0 angle value
        /// </summary>
        /// <param name="angle"></param>
        public static double AngleFix(double angle)
        {
            // The result lies in [0, 360] and both ends occur: -30 gives 330, -360 gives 360, 720
            // gives 0, and 360 stays 360.
            if (angle < 0)
            {
                return 360 - Math.Abs(angle % 360);
            }
            else if (angle > 360)
            {
                return (angle % 360);
            }

            return angle;
        }

    }
}
