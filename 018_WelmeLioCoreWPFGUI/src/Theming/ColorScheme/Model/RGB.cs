using System.ComponentModel;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    /// <summary>
    /// RGB color space.
    /// </summary>
    /// 
	/// <remarks><para><see cref="RGB"/> structure defines RGB color space and provides
    /// some related routines. The stucture represents red, green and blue color components
    /// in [0, 255] range.</para></remarks>
    ///
	public struct RGB
    {
        /// <summary>
        /// Components are bytes, so every value is in [0, 255] by type; the byte constructor and
        /// the setters need no range check.
        /// </summary>
        private byte    _red;
        private byte    _green;
        private byte    _blue;

        /// <summary>
        /// Empty RGB value.
        /// </summary>
        public static readonly RGB Empty = new RGB( );

        /// <summary>
        /// Initializes a new instance of the <see cref="RGB"/> structure.
        /// </summary>
        /// 
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        public RGB( byte r, byte g, byte b ) : this( )
        {
            _red    = r;
            _green  = g;
            _blue   = b;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RGB"/> structure.
        /// </summary>
        /// 
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        /// <remarks><para><note>The class ensures color component correctness by performing
        /// their scaling into [0, 255] range.</note></para></remarks>
        ///
        public RGB( int r, int g, int b ) : this( )
        {
            // Bringing an int into [0, 255] is left to RangeHelper.ToByte; the double constructor
            // relies on it the same way.
            _red    = Helper.RangeHelper.ToByte( r );
            _green  = Helper.RangeHelper.ToByte( g );
            _blue   = Helper.RangeHelper.ToByte( b );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RGB"/> structure.
        /// </summary>
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        /// <remarks><para><note>The class ensures color component correctness by performing
        /// their scaling into [0, 255] range.</note></para></remarks>
        ///
        public RGB( double r, double g, double b ) : this( )
        {
            _red    = Helper.RangeHelper.ToByte( r );
            _green  = Helper.RangeHelper.ToByte( g );
            _blue   = Helper.RangeHelper.ToByte( b );
        }

        /// <summary>
        /// Red component.
        /// </summary>
        [System.ComponentModel.Description( "Red component." )]
        public byte Red
        {
            get { return _red; }
            set { _red = value; }
        }

        /// <summary>
        /// Green component.
        /// </summary>
        [System.ComponentModel.Description( "Green component." )]
        public byte Green
        {
            get { return _green; }
            set { _green = value; }
        }

        /// <summary>
        /// Blue component.
        /// </summary>
        [System.ComponentModel.Description( "Blue component." )]
        public byte Blue
        {
            get { return _blue; }
            set { _blue = value; }
        }

        /// <summary>
        /// The method has the same semantic as for <see cref="Point"/> and <see cref="Size"/>
        /// structures.
        /// </summary>
        ///
        /// <param name="obj">Other object to compare this one with.</param>
        ///
        public override bool Equals( object obj )
        {
            // The exact type check means a boxed RGBP, YUV or Color never equals an RGB, even with
            // matching component values.
            if ( ( obj == null ) || ( GetType( ) != obj.GetType( ) ) )
            {
                return false;
            }
            // Equality is component-wise, so Equals and == always agree.
            return ( this == (RGB) obj );
        }

        /// <summary>
        /// Returns a value based on all members.
        /// </summary>
        public override int GetHashCode()
        {
            return Red.GetHashCode() ^ Green.GetHashCode() ^ Blue.GetHashCode();
        }

        /// <summary>
        /// Comparison operator, see <see cref="Equals(object)"/> for details.
        /// </summary>
        /// 
        public static bool operator == ( RGB item1, RGB item2 )
        {
            return ( ( item1.Red == item2.Red ) && ( item1.Green == item2.Green ) && ( item1.Blue == item2.Blue ) );
        }

        /// <summary>
        /// Inverse comparison operator, see <see cref="Equals(object)"/> for details.
        /// </summary>
        /// 
        public static bool operator != ( RGB item1, RGB item2 )
        {
            // Written as the exact negation of ==; a change to one operator must be mirrored in
            // the other.
            return ( ( item1.Red != item2.Red ) || ( item1.Green != item2.Green ) || ( item1.Blue != item2.Blue ) );
        }
    }
}
