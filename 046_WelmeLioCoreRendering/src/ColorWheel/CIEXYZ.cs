namespace WelmeLio.Core.Rendering.ColorWheel
{
    /// <summary>
    /// CIE XYZ stores a color as CIE XYZ componets.
    /// </summary>
    public struct CIEXYZ
    {
        /// <summary>
        /// Returns an empty CIE XYZ (0, 0, 0).
        /// </summary>
        public static readonly CIEXYZ Empty = new CIEXYZ();

        /// <summary>
        /// Return D65 Standard referent (2 degree, XYZ)
        /// </summary>
        public static readonly CIEXYZ D65 = new CIEXYZ(0.9505, 1.0000, 1.0890);

        /// <summary>
        /// Compares two CIE XYZ colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// CIE XYZ item 1
        /// </param>
        /// <param name='item2'>
        /// CIE XYZ item 2
        /// </param>
        public static bool operator ==(CIEXYZ item1, CIEXYZ item2)
        {
            // Exact double comparison, with no tolerance.
            return
                (item1.X == item2.X) &&
                (item1.Y == item2.Y) &&
                (item1.Z == item2.Z);
        }

        /// <summary>
        /// Compares two CIE XYZ colors.
        /// </summary>
        /// <return>True if equal, otherwise false.</return>
        /// <param name='item1'>
        /// CIE XYZ item 1
        /// </param>
        /// <param name='item2'>
        /// CIE XYZ item 2
        /// </param>
        public static bool operator !=(CIEXYZ item1, CIEXYZ item2)
        {
            return
                (item1.X != item2.X) ||
                (item1.Y != item2.Y) ||
                (item1.Z != item2.Z);
        }

        // Private data.
        private double x;
        private double y;
        private double z;

        /// <summary>
        /// Returns or sets the X component.
        /// </summary>
        public double X
        {
            get { return (this.x); }

            set
            {
                // X is capped at the D65 white point's X of 0.9505, so D65 sits at the upper bound
                // of all three components.
                this.x = (value > 0.9505) ? 0.9505 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Returns or sets the Y component.
        /// </summary>
        public double Y
        {
            get { return (this.y); }

            set
            {
                // Y is capped at 1.0, the white point's Y.
                this.y = (value > 1.0000) ? 1.0000 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Returns or sets the Z component.
        /// </summary>
        public double Z
        {
            get { return (this.z); }

            set
            {
                // Z is capped at 1.0890, above 1 because the white point's Z is.
                this.z = (value > 1.0890) ? 1.0890 : ((value < 0) ? 0 : value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the CIEXYZ class.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="z">Z value.</param>
        public CIEXYZ(double x, double y, double z)
        {
            // These are the same clamps as the setters: (1.2, 0.5, -0.1) is stored as (0.9505,
            // 0.5, 0).
            this.x = (x > 0.9505) ? 0.9505 : ((x < 0) ? 0 : x);
            this.y = (y > 1.0000) ? 1.0000 : ((y < 0) ? 0 : y);
            this.z = (z > 1.0890) ? 1.0890 : ((z < 0) ? 0 : z);
        }

        /// <summary>
        /// Determines whether the two objects are equal.
        /// </summary>
        /// <param name='obj'>
        /// true if the two objects are equal, otherwise false.
        /// </param>
        public override bool Equals(object obj)
        {
            // The exact type test keeps any other boxed struct from comparing equal.
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (CIEXYZ)obj;
        }

        /// <summary>
        /// Returns the hascode for the CIE XYZ.
        /// </summary>
        /// <returns>
        /// The hashcode that represents the CIE XYZ object.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal components cancel under XOR, so X == Y leaves only Z's hash.
            return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Z.GetHashCode();
        }
    }
}
