/*
 * Holds a CMYK colour as four doubles, each passed through RangeHelper.Trim with bounds 0 and 1
 * whenever the constructor or a setter writes it. Equals, == and != all compare the four
 * components exactly, and GetHashCode combines the same four values so it agrees with them.
 */
using System;
using System.Runtime.InteropServices;
using WelmeLio.Core.WPFGUI.Visuals.ColorScheme.Helper;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CMYK
    {
        /// <summary>
        /// Uses the parameterless struct constructor, so all four fields are zero and never pass
        /// through Trim.
        /// </summary>
        public static readonly CMYK Empty = new CMYK();

        private double _c;
        private double _m;
        private double _y;
        private double _k;

        public CMYK(double c, double m, double y, double k)
        {
            _c = RangeHelper.Trim(c, 0, 1); 
            _m = RangeHelper.Trim(m, 0, 1); 
            _y = RangeHelper.Trim(y, 0, 1); 
            _k = RangeHelper.Trim(k, 0, 1); 
        }


        public double Cyan
        {
            get { return _c; }
            set { _c = RangeHelper.Trim(value, 0, 1); }
        }
        public double Magenta
        {
            get { return _m; }
            set { _m = RangeHelper.Trim(value, 0, 1); }
        }
        public double Yellow
        {
            get { return _y; }
            set { _y = RangeHelper.Trim(value, 0, 1); }
        }
        public double Black
        {
            get { return _k; }
            set { _k = RangeHelper.Trim(value, 0, 1); }
        }

        public override bool Equals(Object obj)
        {
            // Only a boxed CMYK reaches the cast, because null or any other type returns false
            // first.
            if (obj == null || GetType() != obj.GetType()) { return false; }

            return this == (CMYK)obj;
        }

        public override int GetHashCode()
        {
            return Cyan.GetHashCode() ^ Magenta.GetHashCode() ^ Yellow.GetHashCode() ^ Black.GetHashCode();
        }

        public static bool operator ==(CMYK item1, CMYK item2)
        {
            return item1.Cyan == item2.Cyan && item1.Magenta == item2.Magenta && item1.Yellow == item2.Yellow && item1.Black == item2.Black;
        }

        public static bool operator !=(CMYK item1, CMYK item2)
        {
            // Negates the same four-way test as ==, so the two operators can never both be true.
            return !(item1.Cyan == item2.Cyan && item1.Magenta == item2.Magenta && item1.Yellow == item2.Yellow && item1.Black == item2.Black);
        }
    }
}
