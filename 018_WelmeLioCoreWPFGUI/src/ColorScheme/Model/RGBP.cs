using WelmeLio.Core.WPFGUI.ColorScheme.Helper;
using System;
using System.ComponentModel;

namespace WelmeLio.Core.WPFGUI.ColorScheme.Model
{
    /// <summary>
    /// Double precission RGB Structure
    /// </summary>
    public struct RGBP
    {
        #region Public Shared Fields

        /// <summary>
        /// Empty RGB instance
        /// </summary>
        public static readonly RGBP Empty;

        #endregion

        #region Private Fields

        private double _red;

        private double _green;

        private double _blue;

        #endregion

        #region Public Constructors

        /// <summary>
        /// initialize a RGB structure with byte values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGBP(byte r, byte g, byte b)
        {
            // Dividing by 255.0 maps a byte onto the zero-to-one scale, so 255 becomes 1.0 and 128
            // becomes about 0.502; the trim only keeps the result within bounds.
            _red = RangeHelper.Trim(r / 255.0, 0.0, 1.0);
            _green = RangeHelper.Trim(g / 255.0, 0.0, 1.0);
            _blue = RangeHelper.Trim(b / 255.0, 0.0, 1.0);
        }

        /// <summary>
        /// initialize a RGB structure with integer values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGBP(int r, int g, int b)
        {
            // Integers outside 0 to 255 are clamped after scaling, so 300 gives 1.0 and -10 gives
            // 0.0.
            _red = RangeHelper.Trim(r / 255.0, 0.0, 1.0);
            _green = RangeHelper.Trim(g / 255.0, 0.0, 1.0);
            _blue = RangeHelper.Trim(b / 255.0, 0.0, 1.0);
        }

        /// <summary>
        /// initialize a RGB structure with double values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGBP(double r, double g, double b)
        {
            // These values are taken as fractions already, not as 0 to 255, so 128.0 is clamped to
            // 1.0 here, while the integer constructor would give about 0.502.
            _red = RangeHelper.Trim(r, 0, 1);
            _green = RangeHelper.Trim(g, 0, 1);
            _blue = RangeHelper.Trim(b, 0, 1);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the red component
        /// </summary>
        [Description("Red component.")]
        public double Red
        {
            get { return _red; }
            // Each setter clamps again, so every component stays from 0 to 1 after any assignment.
            set { _red = RangeHelper.Trim(value, 0.0, 1.0); }
        } 

        /// <summary>
        /// Gets or sets the green component
        /// </summary>
        [Description("Green component.")]
        public double Green
        {
            get { return _green; }
            set { _green = RangeHelper.Trim(value, 0.0, 1.0); }
        }

        /// <summary>
        /// Gets or sets the blue component
        /// </summary>
        [Description("Blue component.")]
        public double Blue
        {
            get { return _blue; }
            set { _blue = RangeHelper.Trim(value, 0.0, 1.0); }
        }

        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            // Comparing exact runtime types means a boxed RGB or YUV with the same numbers never
            // equals an RGBP.
            if (obj == null || GetType() != obj.GetType()) return false;

            var item2 = (RGBP)obj;
            return this == item2;
        }

        public override int GetHashCode()
        {
            // XOR of the component hashes gives the same value when components swap places, so (1,
            // 0, 0) and (0, 1, 0) collide; equality is unchanged.
            return Red.GetHashCode() ^ Green.GetHashCode() ^ Blue.GetHashCode();
        }

        #endregion

        #region Public Operators 

        public static bool operator ==(RGBP item1, RGBP item2)
        {
            // Exact double comparison means values that differ only by rounding, such as a byte
            // converted and converted back, compare as unequal.
            return (item1.Red == item2.Red && item1.Green == item2.Green && item1.Blue == item2.Blue);
        }
        public static bool operator !=(RGBP item1, RGBP item2)
        {
            // Written as the exact negation of ==, so the two operators must be changed together.
            return item1.Red != item2.Red || item1.Green != item2.Green || item1.Blue != item2.Blue;
        }

        #endregion
    }
}
