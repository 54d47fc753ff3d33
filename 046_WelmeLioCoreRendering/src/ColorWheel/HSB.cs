using System.ComponentModel;

namespace WelmeLio.Core.Rendering.ColorWheel
{
    /// <summary>
    /// HSB stores a color as HSB componets.
    /// </summary>
    public struct HSB
    {
        /// <summary>
        /// Returns an empty HSB (0, 0, 0).
        /// </summary>
        public static readonly HSB Empty = new HSB();

        /// <summary>
        /// Compares two HSB colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// HSB item 1
        /// </param>
        /// <param name='item2'>
        /// HSB item 2
        /// </param>
        public static bool operator ==(HSB item1, HSB item2)
        {
            // Components are compared exactly as doubles, with no tolerance.
            return
                (item1.Hue == item2.Hue) &&
                (item1.Saturation == item2.Saturation) &&
                (item1.Brightness == item2.Brightness);
        }

        /// <summary>
        /// Compares two HSB colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// HSB item 1
        /// </param>
        /// <param name='item2'>
        /// HSB item 2
        /// </param>
        public static bool operator !=(HSB item1, HSB item2)
        {
            // This is the exact negation of ==, so the two operators never agree.
            return
                (item1.Hue != item2.Hue) ||
                (item1.Saturation != item2.Saturation) ||
                (item1.Brightness != item2.Brightness);
        }

        // Private data.
        private double hue;
        private double saturation;
        private double brightness;

        /// <summary>
        /// Returns or sets the hue component.
        /// </summary>
        [Description("Hue component")]
        public double Hue
        {
            get { return (this.hue); }

            set
            {
                // Hue is clamped, not wrapped: 370 becomes 360 and -10 becomes 0. Code that
                // rotates a hue must take the modulo itself.
                this.hue = (value > 360.0) ? 360.0 : ((value < 0.0) ? 0.0 : value);
            }
        }

        /// <summary>
        /// Returns or sets the saturation component.
        /// </summary>
        [Description("Saturation component")]
        public double Saturation
        {
            get { return (this.saturation); }

            set
            {
                this.saturation = (value > 1.0) ? 1.0 : ((value < 0.0) ? 0.0 : value);
            }
        }

        /// <summary>
        /// Returns or sets the brightness component.
        /// </summary>
        [Description("Brightness component")]
        public double Brightness
        {
            get { return (this.brightness); }

            set
            {
                this.brightness = (value > 1.0) ? 1.0 : ((value < 0.0) ? 0.0 : value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the HSB struct.
        /// </summary>
        /// <param name="h">Hue value.</param>
        /// <param name="s">Saturation value.</param>
        /// <param name="b">Brightness value.</param>
        public HSB(double h, double s, double b)
        {
            // The constructor clamps just as the setters do, so every HSB holds hue in 0..360 and
            // the other components in 0..1. The zeros of the default value already lie in range.
            this.hue = (h > 360.0) ? 360.0 : ((h < 0.0) ? 0.0 : h);
            this.saturation = (s > 1.0) ? 1.0 : ((s < 0.0) ? 0.0 : s);
            this.brightness = (b > 1.0) ? 1.0 : ((b < 0.0) ? 0.0 : b);
        }

        /// <summary>
        /// Determines whether the two objects are equal.
        /// </summary>
        /// <param name='obj'>
        /// true if the two objects are equal, otherwise false.
        /// </param>
        public override bool Equals(object obj)
        {
            // The exact type test means a boxed HSL with the same numbers never equals an HSB.
            if (obj == null || GetType() != obj.GetType()) return false;
            return this== (HSB)obj;
        }

        /// <summary>
        /// Returns the hascode for the HSB.
        /// </summary>
        /// <returns>
        /// The hashcode that represents the HSB object.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal values hash alike, but equal components cancel under XOR: (0, 0.2, 0.2) and
            // (0, 0.7, 0.7) share a hash.
            return this.Hue.GetHashCode() ^ this.Saturation.GetHashCode() ^ this.Brightness.GetHashCode();
        }
    }
}
