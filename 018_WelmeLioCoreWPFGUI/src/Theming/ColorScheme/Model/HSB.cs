/*
 * Holds a hue, saturation and brightness colour. Hue passes through RangeHelper.Trim with bounds 0
 * and 360, and saturation and brightness with 0 and 1, both in the constructor and in every
 * setter. Equals and the operators share an exact component comparison, and GetHashCode XORs the
 * same three values. The Description attributes attach text that System.ComponentModel can read.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct HSB
    {
        /// <summary>
        /// Parameterless struct construction, so all three fields start at zero without going
        /// through Trim.
        /// </summary>
        public static readonly HSB Empty = new HSB();

        private double _hue;
        private double _saturation;
        private double _brightness;

        public HSB(double h, double s, double b)
        {
            _hue = RangeHelper.Trim(h, 0, 360);
            _saturation = RangeHelper.Trim(s, 0, 1);
            _brightness = RangeHelper.Trim(b, 0, 1);
        }

        [Description("Hue component")]
        public double Hue
        {
            get { return this._hue; }
            set { this._hue = RangeHelper.Trim(value, 0, 360); }
        }

        [Description("Saturation component")]
        public double Saturation
        {
            get { return this._saturation; }
            set { this._saturation = RangeHelper.Trim(value, 0, 1); }
        }

        [Description("Brightness component")]
        public double Brightness
        {
            get { return this._brightness; }
            set { this._brightness = RangeHelper.Trim(value, 0, 1); }
        }

        public override bool Equals(Object obj)
        {
            // Null or a non-HSB argument returns false before the unboxing cast can run.
            if (obj == null || GetType() != obj.GetType()) { return false; }

            return this == (HSB)obj;
        }

        public override int GetHashCode()
        {
            return Hue.GetHashCode() ^ Saturation.GetHashCode() ^ Brightness.GetHashCode();
        }

        public static bool operator ==(HSB item1, HSB item2)
        {
            return item1.Hue == item2.Hue && item1.Saturation == item2.Saturation && item1.Brightness == item2.Brightness;
        }

        public static bool operator !=(HSB item1, HSB item2)
        {
            return !(item1.Hue == item2.Hue && item1.Saturation == item2.Saturation && item1.Brightness == item2.Brightness);
        }
    }
}
