/*
 * Holds a CIE XYZ colour as three doubles, and every write, in the constructor or the X, Y and Z
 * setters, passes through RangeHelper.Trim with the same bounds for each component. Equals and
 * both operators share one exact three-component test.
 */
using System;
using System.Runtime.InteropServices;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CIEXYZ
    {
        public static readonly CIEXYZ Empty   = new CIEXYZ(0, 0, 0);
        /// <summary>
        /// The upper Trim bounds used below (0.9505, 1 and 1.089) are exactly this value's
        /// components.
        /// </summary>
        public static readonly CIEXYZ D65 = new CIEXYZ(0.9505, 1, 1.089); // White Balance - CIE Standard Illuminant D65

        private double _x;
        private double _y;
        private double _z;

        public CIEXYZ(double x, double y, double z)
        {
            _x = RangeHelper.Trim(x, 0d, 0.9505d); 
            _y = RangeHelper.Trim(y, 0d, 1.0000d); 
            _z = RangeHelper.Trim(z, 0d, 1.089d); 
        }

        public double X 
        {
            get { return _x; }
            set { _x = RangeHelper.Trim(value, 0d, 0.9505d); }
        }
        public double Y
        {
            get { return _y; }
            set { _y = RangeHelper.Trim(value, 0d, 1.0000d); }
        }
        public double Z
        {
            get { return _z; }
            set { _z = RangeHelper.Trim(value, 0d, 1.089d); }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || GetType() != obj.GetType()) { return false; }

            return this == (CIEXYZ)obj;
        }

        public override int GetHashCode()
        {
            // Combines the component hashes with XOR, so values that are equal under == have equal
            // components and therefore equal hashes.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public static bool operator ==(CIEXYZ item1, CIEXYZ item2)
        {
            return item1.X == item2.X && item1.Y == item2.Y && item1.Z == item2.Z;
        }

        public static bool operator !=(CIEXYZ item1, CIEXYZ item2)
        {
            return !(item1.X == item2.X && item1.Y == item2.Y && item1.Z == item2.Z);
        }
    }
}
