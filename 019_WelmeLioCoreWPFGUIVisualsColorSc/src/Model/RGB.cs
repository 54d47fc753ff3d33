using System.ComponentModel;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    /// <summary>
    /// Structure that represents an <b>red-green-blue (RGB)</b> color.
    /// </summary>
	public struct RGB
    {
        /// <summary>
        /// Bytes hold each channel in 0..255 with no further checks; the int and double
        /// constructors do the clamping before storing.
        /// </summary>
        private byte _red;
        private byte _green;
        private byte _blue;

        /// <summary>
        /// An initialized <see cref="RGB"/> structure.
        /// </summary>
        public static readonly RGB Empty = new RGB();

        /// <summary>
        /// Initializes a new instance of the RGB class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGB(byte r, byte g, byte b)
        {
            // Byte input is already in range and is stored as given.
            _red = r;
            _green = g;
            _blue = b;
        }

        /// <summary>
        /// Initializes a new instance of the RGB class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGB(int r, int g, int b)
        {
            // Int input goes through ToByte so values below 0 or above 255 cannot wrap around as a
            // plain byte cast would.
            _red = RangeHelper.ToByte(r);
            _green = RangeHelper.ToByte(g);
            _blue = RangeHelper.ToByte(b);
        }

        /// <summary>
        /// Initializes a new instance of the RGB class.
        /// </summary>
        /// <param name="r">Red value.</param>
        /// <param name="g">Green value.</param>
        /// <param name="b">Blue value.</param>
        public RGB(double r, double g, double b)
        {
            // Double input is taken on the 0..255 scale, not 0..1; pass 0.5 and the channel comes
            // out near zero, not mid-grey.
            _red = RangeHelper.ToByte(r);
            _green = RangeHelper.ToByte(g);
            _blue = RangeHelper.ToByte(b);
        }

        /// <summary>
        /// Gets or sets red component.
        /// </summary>
        [Description("Red component.")]
        public byte Red
        {
            get { return _red; }
            set { _red = value; }
        }

        /// <summary>
        /// Gets or sets green component.
        /// </summary>
        [Description("Green component.")]
        public byte Green
        {
            get { return _green; }
            set { _green = value; }
        }

        /// <summary>
        /// Gets or sets blue component.
        /// </summary>
        [Description("Blue component.")]
        public byte Blue
        {
            get { return _blue; }
            set { _blue = value; }
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (RGB)obj;
        }

        /// <summary>
        /// Returns the hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            // The channels are XORed unshifted, so for example (1,2,3) and (3,2,1) get the same
            // hash; equality still tells them apart.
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
        public static bool operator ==(RGB item1, RGB item2)
        {
            // Channel-by-channel byte comparison, so equality here is exact.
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
        public static bool operator !=(RGB item1, RGB item2)
        {
            return item1.Red != item2.Red ||
                    item1.Green != item2.Green ||
                    item1.Blue != item2.Blue;
        }
    }
}
