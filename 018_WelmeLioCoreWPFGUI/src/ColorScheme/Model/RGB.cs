using WelmeLio.Core.WPFGUI.ColorScheme.Helper;
using System.ComponentModel;

namespace WelmeLio.Core.WPFGUI.ColorScheme.Model
{
    /// <summary>
    /// RGB type using bytes
    /// </summary>
    public struct RGB
    {
        #region Public Shared Fields

        /// <summary>
        /// Empty RGB instance
        /// </summary>
        public static readonly RGB Empty; 

        #endregion

        #region Private Fields

        private byte _red;

        private byte _green;

        private byte _blue;


        #endregion

        #region Public Constructors

        /// <summary>
        /// initialize a RGB structure with byte values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGB(byte r, byte g, byte b)
        {
            _red = r;
            _green = g;
            _blue = b;
        }

        /// <summary>
        /// initialize a RGB structure with integer values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGB(int r, int g, int b)
        {
            // Integers are passed through RangeHelper.ToByte rather than cast, so values outside 0
            // to 255 do not wrap around as an unchecked cast would.
            _red = RangeHelper.ToByte(r);
            _green = RangeHelper.ToByte(g);
            _blue = RangeHelper.ToByte(b);
        }

        /// <summary>
        /// initialize a RGB structure with double values
        /// </summary>
        /// <param name="r">Red Component</param>
        /// <param name="g">Green Component</param>
        /// <param name="b">Blue Component</param>
        public RGB(double r, double g, double b)
        {
            // Doubles are passed as they are, on the 0 to 255 scale, so 0.5 is not half intensity
            // as it is for RGBP.
            _red = RangeHelper.ToByte(r);
            _green = RangeHelper.ToByte(g);
            _blue = RangeHelper.ToByte(b);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the red component
        /// </summary>
        [Description("Red component.")]
        public byte Red { get { return _red; } set { _red = value; } } 

        /// <summary>
        /// Gets or sets the green component
        /// </summary>
        [Description("Green component.")]
        public byte Green { get { return _green; } set { _green = value; } }

        /// <summary>
        /// Gets or sets the blue component
        /// </summary>
        [Description("Blue component.")]
        public byte Blue { get { return _blue; } set { _blue = value; } }

        #endregion

        #region Public Methods

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var item2 = (RGB)obj;
            return this == item2;
        }

        public override int GetHashCode()
        {
            // Byte hashes are the byte values themselves, so this hash is the XOR of the three
            // components and, for example, gray (n, n, n) hashes to n.
            return Red.GetHashCode() ^ Green.GetHashCode() ^ Blue.GetHashCode(); 
        }

       

        #endregion

        #region Public Operators

        public static bool operator ==(RGB item1, RGB item2)
        {
            // Equality is component-wise and exact, which is reliable for bytes.
            return (item1.Red == item2.Red && item1.Green == item2.Green && item1.Blue == item2.Blue);
        }
        public static bool operator !=(RGB item1, RGB item2)
        {
            return item1.Red != item2.Red || item1.Green != item2.Green || item1.Blue != item2.Blue;
        } 
        #endregion
    }
}
