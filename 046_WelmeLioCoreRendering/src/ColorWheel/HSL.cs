using System.ComponentModel;

namespace WelmeLio.Core.Rendering.ColorWheel
{
    /// <summary>
    /// HSL stores a color as HSL componets.
    /// </summary>
    public struct HSL
    {
        /// <summary>
        /// Returns an empty HSL (0, 0, 0).
        /// </summary>
        public static readonly HSL Empty = new HSL();

        /// <summary>
        /// Compares two HSL colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// HSL item 1
        /// </param>
        /// <param name='item2'>
        /// HSL item 2
        /// </param>
        public static bool operator ==(HSL item1, HSL item2)
        {
            // Exact double comparison, with no tolerance for rounding.
            return
                (item1.Hue == item2.Hue) &&
                (item1.Saturation == item2.Saturation) &&
                (item1.Luminance == item2.Luminance);
        }

        /// <summary>
        /// Compares two HSL colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// HSL item 1
        /// </param>
        /// <param name='item2'>
        /// HSL item 2
        /// </param>
        public static bool operator !=(HSL item1, HSL item2)
        {
            // This is the exact negation of ==.
            return
                (item1.Hue != item2.Hue) ||
                (item1.Saturation != item2.Saturation) ||
                (item1.Luminance != item2.Luminance);
        }

        // Private data.
        private double hue;
        private double saturation;
        private double luminance;

        /// <summary>
        /// Returns or sets the hue component.
        /// </summary>
        [Description("Hue component")]
        public double Hue
        {
            get { return (this.hue); }

            set
            {
                // Hue is clamped, not wrapped, so 400 becomes 360. Callers such as Invert take %
                // 360 before assigning.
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
        /// Returns or sets the luminance component.
        /// </summary>
        [Description("Luminance component")]
        public double Luminance
        {
            get { return (this.luminance); }

            set
            {
                // Because this clamps to 0..1, the extension methods can add or subtract luminance
                // without range checks; 0.9 + 0.3 is stored as 1.0.
                this.luminance = (value > 1.0) ? 1.0 : ((value < 0.0) ? 0.0 : value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the HSL struct.
        /// </summary>
        /// <param name="h">Hue value.</param>
        /// <param name="s">Saturation value.</param>
        /// <param name="l">Luminance value.</param>
        public HSL(double h, double s, double l)
        {
            // These clamps match the setters, so a value built either way stays in range.
            this.hue = (h > 360.0) ? 360.0 : ((h < 0.0) ? 0.0 : h);
            this.saturation = (s > 1.0) ? 1.0 : ((s < 0.0) ? 0.0 : s);
            this.luminance = (l > 1.0) ? 1.0 : ((l < 0.0) ? 0.0 : l);
        }

        /// <summary>
        /// Determines whether the two objects are equal.
        /// </summary>
        /// <param name='obj'>
        /// true if the two objects are equal, otherwise false.
        /// </param>
        public override bool Equals(object obj)
        {
            // A boxed HSB with the same numbers is never equal, because the types differ.
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (HSL)obj;
        }

        /// <summary>
        /// Returns the hascode for the HSL.
        /// </summary>
        /// <returns>
        /// The hashcode that represents the HSL object.
        /// </returns>
        public override int GetHashCode()
        {
            // With XOR, equal saturation and luminance cancel out, leaving only the hue's hash.
            return this.Hue.GetHashCode() ^ this.Saturation.GetHashCode() ^ this.Luminance.GetHashCode();
        }
    }
}
