/*
 * Holds a YUV colour as three doubles, each passed through RangeHelper.Trim with fixed bounds both
 * in the constructor and in every setter, so stored components stay inside those bounds. Equality
 * compares all three components exactly, and the hash combines their hashes.
 */
using WelmeLio.Core.WPFGUI.ColorScheme.Helper;
using System;

namespace WelmeLio.Core.WPFGUI.ColorScheme.Model
{
    /// <summary>
    /// YUV structure
    /// </summary>
    public struct YUV
    {
        #region Public Shared Fields

        /// <summary>
        /// Never assigned, so it is the default struct with Y, U and V all zero.
        /// </summary>
        public static readonly YUV Empty;
        #endregion

        #region Private Fields

        private double _y;

        private double _u;

        private double _v;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initialize a YUV structure
        /// </summary>
        public YUV(double y, double u, double v)
        {
            _y = RangeHelper.Trim(y, 0.0, 1.0); ;
            _u = RangeHelper.Trim(u, -0.436, 0.436);
            // These bounds must match the ones in the U and V setters, or constructed and assigned
            // values would be limited differently.
            _v = RangeHelper.Trim(v, -0.615, 0.615);
        }

        #endregion

        #region Public Properties

        public double Y
        {
            get { return _y; }
            set { _y = RangeHelper.Trim(value, 0.0, 1.0); }
        }
        public double U
        {
            get { return _u; }
            set { _u = RangeHelper.Trim(value, -0.436, 0.436); }
        }
        public double V
        {
            get { return _v; }
            set { _v = RangeHelper.Trim(value, -0.615, 0.615); }
        }


        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var item2 = (YUV)obj;
            // Delegates to the == operator, which uses exact double comparison, so values
            // differing only by rounding are unequal.
            return this == item2;
        }

        public override int GetHashCode()
        {
            return Y.GetHashCode() ^ U.GetHashCode() ^ V.GetHashCode();
        }
        #endregion

        #region Public Operators 

        public static bool operator ==(YUV item1, YUV item2)
        {
            return (item1.Y == item2.Y && item1.U == item2.U && item1.V == item2.V);
        }

        public static bool operator !=(YUV item1, YUV item2)
        {
            return (item1.Y != item2.Y || item1.U != item2.U || item1.V != item2.V);
        }

        #endregion

    }
}
