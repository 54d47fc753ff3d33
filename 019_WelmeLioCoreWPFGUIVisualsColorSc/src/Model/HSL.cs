using System.ComponentModel;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    /// <summary>
    /// Structure that represents a <b>hue-saturation-luminance (HSL)</b> color.
    /// </summary>
    public struct HSL
    {
        /// <summary>
        /// Every component is kept inside its range by the constructor and setters, so no stored
        /// value is ever outside hue 0..360 or saturation and luminance 0..1.
        /// </summary>
        private double _hue;
        private double _saturation;
        private double _luminance;

        /// <summary>
        /// An initialized <see cref="HSL"/> structure.
        /// </summary>
        public static readonly HSL Empty = new HSL();

        /// <summary>
        /// Initializes a new instance of the HSL class.
        /// </summary>
        /// <param name="h">Hue value.</param>
        /// <param name="s">Saturation value.</param>
        /// <param name="l">Luminance value.</param>
        public HSL(double h, double s, double l)
        {
            // Out-of-range input is clamped, not rejected; a hue of 370 becomes 360, it does not
            // wrap to 10.
            _hue = RangeHelper.Trim(h, 0, 360);
            _saturation = RangeHelper.Trim(s, 0, 1);
            _luminance = RangeHelper.Trim(l, 0, 1);
        }

        /// <summary>
        /// Gets or sets HSL hue.
        /// </summary>
        [Description("Hue component")]
        public double Hue
        {
            get { return _hue; }
            // The setter clamps as well, so callers that add to Hue must wrap the angle first, as
            // ShiftHue does with AngleFix.
            set { _hue = RangeHelper.Trim(value, 0, 360); }
        }

        /// <summary>
        /// Gets or sets HSL saturation.
        /// </summary>
        [Description("Saturation component")]
        public double Saturation
        {
            get { return _saturation; }
            set { _saturation = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Gets or sets HSL luminance.
        /// </summary>
        [Description("Luminance component")]
        public double Luminance
        {
            get { return _luminance; }
            set { _luminance = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Comparing runtime types first keeps a boxed value of another type from reaching the
            // cast, which would throw.
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (HSL)obj;
        }

        /// <summary>
        /// Returns the hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the three hashes lets equal values hash alike, but swapped components also
            // collide.
            return Hue.GetHashCode() ^
                    Saturation.GetHashCode() ^
                    Luminance.GetHashCode();
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public static bool operator ==(HSL item1, HSL item2)
        {
            // Exact double comparison: two colors that differ only by rounding in a conversion
            // count as unequal.
            return	item1.Hue == item2.Hue &&
                    item1.Saturation == item2.Saturation &&
                    item1.Luminance == item2.Luminance;
        }

        /// <summary>
        /// Not equal operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is not equal, <b>false</b> otherwise.</returns>
        public static bool operator !=(HSL item1, HSL item2)
        {
            return item1.Hue != item2.Hue ||
                    item1.Saturation != item2.Saturation ||
                    item1.Luminance != item2.Luminance;
        }
    }
}
