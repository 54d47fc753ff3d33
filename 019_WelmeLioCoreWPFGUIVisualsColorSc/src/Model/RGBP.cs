using System.ComponentModel;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    /// <summary>
    /// Structure that represents an <b>red-green-blue (RGB)</b> color as a percent value.
    /// </summary>
	public struct RGBP
    {
        /// <summary>
        /// Channels are stored as fractions 0..1, not as 0..100, despite the percent wording.
        /// </summary>
        private double _red;
        private double _green;
        private double _blue;

        /// <summary>
        /// An initialized <see cref="RGBP"/> structure.
        /// </summary>
        public static readonly RGBP Empty = new RGBP();

        /// <summary>
        /// Initializes a new instance of the RGBP class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGBP(byte r, byte g, byte b)
        {
            // Dividing by 255.0 forces floating-point division; 128 becomes about 0.502. Byte
            // input cannot leave 0..1, so the trim changes nothing here.
            _red = RangeHelper.Trim(r / 255.0, 0, 1);
            _green = RangeHelper.Trim(g / 255.0, 0, 1);
            _blue = RangeHelper.Trim(b / 255.0, 0, 1);
        }

        /// <summary>
        /// Initializes a new instance of the RGBP class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGBP(int r, int g, int b)
        {
            // Ints use the same 0..255 scale; 300 gives about 1.18 and is clamped to 1, and
            // negative values go to 0.
            _red = RangeHelper.Trim(r / 255.0, 0, 1);
            _green = RangeHelper.Trim(g / 255.0, 0, 1);
            _blue = RangeHelper.Trim(b / 255.0, 0, 1);
        }

        /// <summary>
        /// Initializes a new instance of the RGBP class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGBP(double r, double g, double b)
        {
            // Double input is already a fraction and is only clamped, unlike the double
            // constructor of RGB, which expects 0..255.
            _red = RangeHelper.Trim(r, 0, 1);
            _green = RangeHelper.Trim(g, 0, 1);
            _blue = RangeHelper.Trim(b, 0, 1);
        }

        /// <summary>
        /// Gets or sets red component percent.
        /// </summary>
        [Description("Red component.")]
        public double Red
        {
            get { return _red; }
            set { _red = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Gets or sets green component percent.
        /// </summary>
        [Description("Green component.")]
        public double Green
        {
            get { return _green; }
            set { _green = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Gets or sets blue component percent.
        /// </summary>
        [Description("Blue component.")]
        public double Blue
        {
            get { return _blue; }
            set { _blue = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (RGBP)obj;
        }

        /// <summary>
        /// Returns the hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of unshifted hashes, so colors with swapped channels can share a hash.
            return _red.GetHashCode() ^
                    _green.GetHashCode() ^
                    _blue.GetHashCode();
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public static bool operator ==(RGBP item1, RGBP item2)
        {
            // Exact double comparison: values that took different conversion paths may not compare
            // equal.
            return item1.Red == item2.Red &&
                    item1.Green == item2.Green &&
                    item1.Blue == item2.Blue;
        }

        /// <summary>
        /// Not equal operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is not equal, <b>false</b> otherwise.</returns>
        public static bool operator !=(RGBP item1, RGBP item2)
        {
            return item1.Red != item2.Red ||
                    item1.Green != item2.Green ||
                    item1.Blue != item2.Blue;
        }
    }
}
