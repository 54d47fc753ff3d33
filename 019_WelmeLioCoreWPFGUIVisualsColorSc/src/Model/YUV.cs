using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Model
{
    /// <summary>
    /// Structure that represents a <b>Y(UV)</b> color.
    /// </summary>
	public struct YUV
    {
        /// <summary>
        /// U and V are signed and have asymmetric bounds, so the default struct (all zero) is black
        /// with no chroma.
        /// </summary>
        private double _y;
        private double _u;
        private double _v;

        /// <summary>
        /// An initialized <see cref="YUV"/> structure.
        /// </summary>
        public static readonly YUV Empty = new YUV();

        /// <summary>
        /// Initializes a new instance of the <see cref="YUV"/> class.
        /// </summary>
        /// <param name="y">Y value.</param>
        /// <param name="u">U value.</param>
        /// <param name="v">V value.</param>
        public YUV(double y, double u, double v)
        {
            // Y is luma in 0..1, U is clamped to ±0.436 and V to ±0.615; values outside are
            // trimmed, not scaled.
            _y = RangeHelper.Trim(y, 0, 1);
            _u = RangeHelper.Trim(u, -0.436, 0.436);
            _v = RangeHelper.Trim(v, -0.615, 0.615);
        }

        /// <summary>
        /// Gets or sets Y component.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = RangeHelper.Trim(value, 0, 1); }
        }

        /// <summary>
        /// Gets or sets U component.
        /// </summary>
        public double U
        {
            get { return _u; }
            // The setter uses the same bounds as the constructor, so U and V stay in range
            // whichever way they are set.
            set { _u = RangeHelper.Trim(value, -0.436, 0.436); }
        }

        /// <summary>
        /// Gets or sets V component.
        /// </summary>
        public double V
        {
            get { return _v; }
            set { _v = RangeHelper.Trim(value, -0.615, 0.615); }
        }

        /// <summary>
        /// Determines whether the specified object is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with this instance.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;
            return this == (YUV)obj;
        }

        /// <summary>
        /// Returns the hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            // XOR of the three hashes; equal values always hash alike.
            return Y.GetHashCode() ^
                    U.GetHashCode() ^
                    V.GetHashCode();
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is equal, <b>false</b> otherwise.</returns>
        public static bool operator ==(YUV item1, YUV item2)
        {
            // Exact double comparison of the clamped components.
            return item1.Y == item2.Y &&
                    item1.U == item2.U &&
                    item1.V == item2.V;

        }

        /// <summary>
        /// Not equal operator.
        /// </summary>
        /// <param name="item1">The value to compare with <paramref name="item2" />.</param>
        /// <param name="item2">The value to compare with <paramref name="item1" />.</param>
        /// <returns><b>true</b> if object is not equal, <b>false</b> otherwise.</returns>
        public static bool operator !=(YUV item1, YUV item2)
        {
            return item1.Y != item2.Y ||
                    item1.U != item2.U ||
                    item1.V != item2.V;
        }
    }
}
