namespace WelmeLio.Core.WPFGUI.Theming.ColorScheme.Model
{
    /// <summary>
    /// YUV color space.
    /// </summary>
    /// 
	/// <remarks><para><see cref="YUV"/> structure defines YUV color space. The structure
    /// represents Y, U, V components. Y member is limited to [0, 1] range, but U and V
    /// members are limited to [-0.436, 0.436] and [-0.615, 0.615] range respectivelly.</para>
    /// 
    /// <para>Encoding uses the following values of red, green and blue coefficients:
    /// <list type="bullet">
    /// <item><term>WR</term> - <term>0.299</term></item>
    /// <item><term>WG</term> - <term>0.587</term></item>
    /// <item><term>WB</term> - <term>0.114</term></item>
    /// </list></para></remarks>
    ///
	public struct YUV
    {
        /// <summary>
        /// Invariant: Y in [0, 1], U in [-0.436, 0.436], V in [-0.615, 0.615]; the constructor and
        /// every setter trim to these bounds.
        /// </summary>
        private double     _y;
        private double     _u;
        private double     _v;
        
        /// <summary>
        /// Empty YUV value.
        /// </summary>
        public static readonly YUV Empty = new YUV( );

        /// <summary>
        /// Initializes a new instance of the <see cref="YUV"/> structure.
        /// </summary>
        /// 
        /// <param name="y">Y component of YUV space.</param>
        /// <param name="u">U component of YUV space.</param>
        /// <param name="v">V component of YUV space.</param>
        /// 
        /// <remarks><para><note>The class ensures correctness of Y, U and V values by performing
        /// their scaling into appropriate range.</note></para></remarks>
        ///
        public YUV( double y, double u, double v ) : this( )
        {
            _y = Helper.RangeHelper.Trim( y, 0, 1 );
            // U and V have different bounds, so the same input can survive in V and be cut in U:
            // 0.5 stays 0.5 as V but becomes 0.436 as U.
            _u = Helper.RangeHelper.Trim( u, -0.436, 0.436 );
            _v = Helper.RangeHelper.Trim( v, -0.615, 0.615 );
        }

        /// <summary>
        /// Y component.
        /// </summary>
        /// 
        /// <remarks><para>Y coordinate is limited to [0, 1] range.</para></remarks>
        /// 
        public double Y
        {
            get { return _y; }
            set { _y = Helper.RangeHelper.Trim( value, 0, 1 ); }
        }

        /// <summary>
        /// U component.
        /// </summary>
        /// 
        /// <remarks><para>U coordinate is limited to [-0.436, 0.436] range.</para></remarks>
        ///
        public double U
        {
            get { return _u; }
            // The setter applies the same bounds as the constructor, so a value assigned later
            // cannot escape the range either.
            set { _u = Helper.RangeHelper.Trim( value, -0.436, 0.436 ); }
        }

        /// <summary>
        /// V component.
        /// </summary>
        /// 
        /// <remarks><para>V coordinate is limited to [-0.615, 0.615] range.</para></remarks>
        ///
        public double V
        {
            get { return _v; }
            set { _v = Helper.RangeHelper.Trim( value, -0.615, 0.615 ); }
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
            // Only another boxed YUV can match; the exact type check rejects every other type.
            if ( ( obj == null ) || ( GetType( ) != obj.GetType( ) ) )
            {
                return false;
            }
            return ( this == (YUV) obj );
        }

        /// <summary>
        /// Returns a value based on all members.
        /// </summary>
        public override int GetHashCode()
        {
            return Y.GetHashCode() ^ U.GetHashCode() ^ V.GetHashCode();
        }

        /// <summary>
        /// Comparison operator, see <see cref="Equals(object)"/> for details.
        /// </summary>
        /// 
        public static bool operator == ( YUV item1, YUV item2 )
        {
            // Exact comparison of trimmed values: two inputs beyond the same bound, such as U 0.5
            // and U 0.9, end up equal.
            return ( ( item1.Y == item2.Y ) && ( item1.U == item2.U ) && ( item1.V == item2.V ) );
        }

        /// <summary>
        /// Inverse comparison operator, see <see cref="Equals(object)"/> for details.
        /// </summary>
        /// 
        public static bool operator != ( YUV item1, YUV item2 )
        {
            return ( ( item1.Y != item2.Y ) || ( item1.U != item2.U ) || ( item1.V != item2.V ) );
        }
    }
}
