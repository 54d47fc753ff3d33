/*
 * Holds a hue, saturation and luminance colour. Hue passes through RangeHelper.Trim with bounds 0
 * and 360, and the other two with 0 and 1, in the constructor and in each setter alike. Because it
 * is a mutable struct, SchemeColorRange reuses a single local copy and changes Saturation and
 * Luminance on it between conversions. Equals and the operators share an exact three-component
 * test, and the hash is an XOR of the same three values.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using WelmeLio.Core.WPFGUI.Theming.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct HSL
    {
        /// <summary>
        /// Default struct value: all components are zero and are set without Trim.
        /// </summary>
        public static readonly HSL Empty = new HSL();

        private double _hue;
        private double _saturation;
        private double _luminance;

        public HSL(double h, double s, double l)
        {
            _hue = RangeHelper.Trim(h, 0, 360);
            _saturation = RangeHelper.Trim(s, 0, 1);
            _luminance = RangeHelper.Trim(l, 0, 1);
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
            // The setters re-apply the constructor's bounds, so a value changed after construction
            // keeps the same range.
            set { this._saturation = RangeHelper.Trim(value, 0, 1); }
        }

        [Description("Luminance component")]
        public double Luminance
        {
            get { return this._luminance; }
            set { this._luminance = RangeHelper.Trim(value, 0, 1); }
        }

        public override bool Equals(Object obj)
        {
            // Null or a non-HSL argument returns false before the unboxing cast.
            if (obj == null || GetType() != obj.GetType()) { return false; }

            return this == (HSL)obj;
        }

        public override int GetHashCode()
        {
            return Hue.GetHashCode() ^ Saturation.GetHashCode() ^ Luminance.GetHashCode();
        }

        public static bool operator ==(HSL item1, HSL item2)
        {
            return item1.Hue == item2.Hue && item1.Saturation == item2.Saturation && item1.Luminance == item2.Luminance;
        }

        public static bool operator !=(HSL item1, HSL item2)
        {
            return !(item1.Hue == item2.Hue && item1.Saturation == item2.Saturation && item1.Luminance == item2.Luminance);
        }
    }
}
