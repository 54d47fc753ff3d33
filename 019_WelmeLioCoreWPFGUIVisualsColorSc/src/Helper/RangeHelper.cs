using System;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper
{
    /// <summary>
    /// Keeps color components inside their ranges.
    /// </summary>
    public static class RangeHelper
    {
        /// <summary>
        /// Clamps a value to min..max.
        /// </summary>
        public static double Trim(this double value, double min, double max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Clamps an integer to 0..255.
        /// </summary>
        public static byte ToByte(int value)
        {
            if (value < 0) return 0;
            if (value > 255) return 255;
            return (byte)value;
        }

        /// <summary>
        /// Rounds a value on the 0..255 scale and clamps it to a byte.
        /// </summary>
        public static byte ToByte(double value)
        {
            return (byte)Math.Round(Trim(value, 0, 255));
        }
    }
}
