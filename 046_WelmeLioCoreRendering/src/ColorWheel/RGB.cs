using System.ComponentModel;

namespace WelmeLio.Core.Rendering.ColorWheel
{
    /// <summary>
    /// RGB stores a color as three integer channels, each clamped to 0..255, the same range as a
    /// System.Drawing.Color channel.
    /// </summary>
    public struct RGB
    {
        /// <summary>
        /// Returns an empty RGB (0, 0, 0).
        /// </summary>
        public static readonly RGB Empty = new RGB();

        /// <summary>
        /// Compares two RGB colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// RGB item 1.
        /// </param>
        /// <param name='item2'>
        /// RGB item 2.
        /// </param>
        public static bool operator ==(RGB item1, RGB item2)
        {
            // Channels are ints, so the comparison is exact.
            return
                (item1.Red == item2.Red) &&
                (item1.Green == item2.Green) &&
                (item1.Blue == item2.Blue);
        }

        /// <summary>
        /// Compares two RGB colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// RGB item 1.
        /// </param>
        /// <param name='item2'>
        /// RGB item 2.
        /// </param>
        public static bool operator !=(RGB item1, RGB item2)
        {
            return
                (item1.Red != item2.Red) ||
                (item1.Green != item2.Green) ||
                (item1.Blue != item2.Blue);
        }

        // Private data.
        private int red;
        private int green;
        private int blue;

        /// <summary>
        /// Returns or sets red component.
        /// </summary>
        [Description("Red component.")]
        public int Red
        {
            get { return (this.red); }

            set
            {
                // Out-of-range values are clamped, not wrapped: 300 becomes 255 and -5 becomes 0.
                this.red = (value > 255) ? 255 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Returns or sets green component.
        /// </summary>
        [Description("Green component.")]
        public int Green
        {
            get { return (this.green); }

            set
            {
                this.green = (value > 255) ? 255 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Returns or sets blue component.
        /// </summary>
        [Description("Blue component.")]
        public int Blue
        {
            get { return (this.blue); }

            set
            {
                this.blue = (value > 255) ? 255 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the RGB class.
        /// </summary>
        /// <param name="R">Red value.</param>
        /// <param name="G">Green value.</param>
        /// <param name="B">Blue value.</param>
        public RGB(int R, int G, int B)
        {
            // The constructor clamps just as the setters do, so every RGB holds channels in
            // 0..255.
            this.red = (R > 255) ? 255 : ((R < 0) ? 0 : R);
            this.green = (G > 255) ? 255 : ((G < 0) ? 0 : G);
            this.blue = (B > 255) ? 255 : ((B < 0) ? 0 : B);
        }

        /// <summary>
        /// Determines whether the two objects are equal.
        /// </summary>
        /// <param name='obj'>
        /// true if the two objects are equal, otherwise false.
        /// </param>
        public override bool Equals(object obj)
        {
            // A boxed struct of any other type is never equal, even with the same numbers.
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (RGB)obj;
        }

        /// <summary>
        /// Returns the hascode for the RGB.
        /// </summary>
        /// <returns>
        /// The hashcode that represents the RGB object.
        /// </returns>
        public override int GetHashCode()
        {
            // An int's hash is the int itself, so the hash is R ^ G ^ B. Any gray, with equal
            // channels, hashes to its own channel value, and (1, 2, 3) hashes to 0.
            return this.Red.GetHashCode() ^ this.Green.GetHashCode() ^ this.Blue.GetHashCode();
        }
    }
}
