using System.ComponentModel;

namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    /// <summary>
    /// RGB color space for floating point numbers.
    /// </summary>
    /// 
	/// <remarks><para><see cref="RGBP"/> structure defines RGB color space for floating
    /// point numbers. The stucture represents red, green and blue color components
    /// in [0, 1] range.</para></remarks>
    ///
	public struct RGBP
    {
        /// <summary>
        /// Invariant: every component lies in [0, 1]; each constructor and setter passes its value
        /// through Trim to keep it.
        /// </summary>
        private double    _red;
        private double    _green;
        private double    _blue;

        /// <summary>
        /// Empty RGBP value.
        /// </summary>
        public static readonly RGBP Empty = new RGBP( );

        /// <summary>
        /// Initializes a new instance of the <see cref="RGBP"/> structure.
        /// </summary>
        /// 
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        public RGBP( byte r, byte g, byte b ) : this( )
        {
            // A byte divided by 255.0 is already within [0, 1], e.g. 128 gives about 0.502, so the
            // trim never changes these values.
            _red    = Helper.RangeHelper.Trim( r / 255.0, 0, 1 );
            _green  = Helper.RangeHelper.Trim( g / 255.0, 0, 1 );
            _blue   = Helper.RangeHelper.Trim( b / 255.0, 0, 1 );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RGBP"/> structure.
        /// </summary>
        /// 
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        /// <remarks><para><note>The class ensures color component correctness by performing
        /// their scaling into [0, 1] range.</note></para></remarks>
        ///
        public RGBP( int r, int g, int b ) : this( )
        {
            // Ints are read on the 0..255 scale, not 0..1: 300 gives 1.176 and is trimmed to 1,
            // and -5 is trimmed to 0.
            _red    = Helper.RangeHelper.Trim( r / 255.0, 0, 1 );
            _green  = Helper.RangeHelper.Trim( g / 255.0, 0, 1 );
            _blue   = Helper.RangeHelper.Trim( b / 255.0, 0, 1 );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RGBP"/> structure.
        /// </summary>
        /// <param name="r">Red component.</param>
        /// <param name="g">Green component.</param>
        /// <param name="b">Blue component.</param>
        /// 
        /// <remarks><para><note>The class ensures color component correctness by performing
        /// their scaling into [0, 1] range.</note></para></remarks>
        ///
        public RGBP( double r, double g, double b ) : this( )
        {
            // Doubles are taken as already on the 0..1 scale: 128.0 is trimmed to 1 rather than
            // divided by 255.
            _red    = Helper.RangeHelper.Trim( r, 0, 1 );
            _green  = Helper.RangeHelper.Trim( g, 0, 1 );
            _blue   = Helper.RangeHelper.Trim( b, 0, 1 );
        }

        /// <summary>
        /// Red component.
        /// </summary>
        [System.ComponentModel.Description( "Red component." )]
        public double Red
        {
            get { return _red; }
            set { _red = Helper.RangeHelper.Trim( value, 0, 1 ); }
        }

        /// <summary>
        /// Green component.
        /// </summary>
        [System.ComponentModel.Description( "Green component." )]
        public double Green
        {
            get { return _green; }
            set { _green = Helper.RangeHelper.Trim( value, 0, 1 ); }
        }

        /// <summary>
        /// Blue component.
        /// </summary>
        [System.ComponentModel.Description( "Blue component." )]
        public double Blue
        {
            get { return _blue; }
            set { _blue = Helper.RangeHelper.Trim( value, 0, 1 ); }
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
            // Only another boxed RGBP can match; an RGB holding the same colour is a different
            // type and compares unequal.
            if ( ( obj == null ) || ( GetType( ) != obj.GetType( ) ) )
            {
                return false;
            }
            return ( this == (RGBP) obj );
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
        public static bool operator == ( RGBP item1, RGBP item2 )
        {
            // Exact floating-point comparison: 0.502 and the 128 / 255 produced by the byte
            // constructor are unequal.
            return ( ( item1.Red == item2.Red ) && ( item1.Green == item2.Green ) && ( item1.Blue == item2.Blue ) );
        }

        /// <summary>
        /// Inverse comparison operator, see <see cref="Equals(object)"/> for details.
        /// </summary>
        /// 
        public static bool operator != ( RGBP item1, RGBP item2 )
        {
            return ( ( item1.Red != item2.Red ) || ( item1.Green != item2.Green ) || ( item1.Blue != item2.Blue ) );
        }
    }
}
