/*
 * Paints a Label's background as a shaded gradient made from BackColor, leaving the text to the
 * base Label. Angle and Contrast, each clamped to 0..1, and Direction feed CreateShadeBrush, which
 * OnPaintBackground calls on each paint to build a brush sized to the control. FillGentleBevel and
 * FillStrangeGradient are other fills drawn straight onto a Graphics.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using WelmeLio.Core.Rendering;
using WelmeLio.Core.Rendering.ColorControl.Extensions;

namespace WelmeLio.Core.Forms.Controls
{
	public partial class RoundedTitleBar : Label
	{
		private float				m_fltAngle				= 0.5f;
		private float				m_fltContrast			= 0.5f;
		private LinearGradientMode	m_lgmDirection	= LinearGradientMode.Vertical;

		public RoundedTitleBar()
		{
			InitializeComponent();

			// Painting happens in WM_PAINT into a double buffer, and ResizeRedraw repaints on each
			// resize so the gradient is rebuilt for the new size.
			SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.UserMouse | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );
		}

		public float Angle
		{
			get { return m_fltAngle; }
			set
			{
				// Clamps into 0..1, e.g. 1.5 becomes 1 and -0.2 becomes 0; Contrast follows the
				// same rule.
				value = ( ( value > 1f ) ? 1f : ( ( value < 0f ) ? 0f : value) );
				if (! m_fltAngle.Equals( value ))
				{
				    m_fltAngle = value;
				}
			}
		}

		public float Contrast
		{
			get { return m_fltContrast; }
			set
			{
				value = ( ( value > 1f ) ? 1f : ( ( value < 0f ) ? 0f : value) );
				if (! m_fltContrast.Equals( value ))
				{
				    m_fltContrast = value;
				}
			}
		}

		public LinearGradientMode Direction
		{
			get { return m_lgmDirection; }
			set
			{
				if (! m_lgmDirection.Equals( value ))
				{
				    m_lgmDirection = value;
				}
			}
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			using (Brush b = CreateShadeBrush())
			{
				Rectangle rc = new Rectangle( 0, 0, Width, Height );

				e.Graphics.FillRectangle( b, rc );
			}
		}

		private Brush CreateShadeBrush()
		{
			LinearGradientBrush Brush = null;
			ColorBlend colBlend = new ColorBlend( 4 );
			RectangleF rc = new Rectangle( 0, 0, Width, Height );

			Brush = new LinearGradientBrush( rc, BackColor, BackColor, m_lgmDirection );

			// Set up our blending of colors using Contrast and Angle
			float fltEdgePercent = ( ( 1 - m_fltContrast ) * 0.05f );
			colBlend.Positions[0]	= 0f;
			// The ends are darkened by 0.1 × Angle and 0.1 × (1 − Angle), so the end farther from
			// the light band is darker; at Angle 0.5 both get 0.05.
			colBlend.Colors[0]		= BackColor.DarkenHSL( ( 0.1f * m_fltAngle ) );
			// With Contrast 0.5 and Angle 0.5: band width = 0.5 × 0.05 = 0.025, this position =
			// 0.0125 + 0.975 × 0.5 = 0.5 and the next is 0.525, a thin light band at the middle.
			colBlend.Positions[1]	= ( fltEdgePercent / 2 ) + ( 1 - fltEdgePercent ) * m_fltAngle;
			colBlend.Colors[1]		= BackColor.LightenHSL( ( m_fltContrast * 0.3f ) );
			// Math.Min keeps the band end within 1: at Angle 1 the band starts at 0.9875 and would
			// otherwise end at 1.0125, but blend positions must run from 0 to 1.
			colBlend.Positions[2]	= Math.Min( 1f, colBlend.Positions[1] + fltEdgePercent );
			colBlend.Colors[2]		= BackColor.LightenHSL( ( m_fltContrast * 0.3f ) );
			colBlend.Positions[3]	= 1f;
			colBlend.Colors[3]		= BackColor.DarkenHSL( ( 0.1f * ( 1 - m_fltAngle ) ) );

			Brush.InterpolationColors = colBlend;

			return Brush;
		}

		/// <summary>
		/// Vertical gradient from colMid at the top, through a very light shade at 1 − fltMidPoint
		/// of the height, to a dark shade at the bottom, with a one-pixel outset border;
		/// fltMidPoint 0.3 puts the light peak 70% down.
		/// </summary>
		private void FillGentleBevel( Graphics g, Color colMid, float fltMidPoint  )
		{
			Rectangle rc = new Rectangle( 0, 0, Width, Height );

			Color[] arrColors = { colMid, ControlPaint.LightLight( colMid ), ControlPaint.Dark( colMid ) };
			float[] arrPosition = { 0f, ( 1 - fltMidPoint ), 1F };

			ColorBlend colBlend = new ColorBlend();
			colBlend.Colors = arrColors;
			colBlend.Positions = arrPosition;

			LinearGradientBrush br = new LinearGradientBrush( new Point(0, 0), new Point(0, Height), Color.White, Color.White );
			br.InterpolationColors = colBlend;

			g.FillRectangle( br, rc );

			ControlPaint.DrawBorder( g, rc, ControlPaint.LightLight( colMid ), 1, ButtonBorderStyle.Outset,
				ControlPaint.LightLight( colMid ), 1, ButtonBorderStyle.Outset,
				ControlPaint.DarkDark( colMid ), 1, ButtonBorderStyle.Outset,
				ControlPaint.DarkDark( colMid ), 1, ButtonBorderStyle.Outset );

			br.Dispose();
		}

		private void FillStrangeGradient(Graphics g)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddLine( 0, 0, Width, 0 );		// Top
			path.AddLine( Width, Height, Width, Height );
			path.AddLine( Width, Height, 0, Height );		// Bottom
			path.CloseFigure();

			PathGradientBrush brush = new PathGradientBrush( path );
			brush.CenterColor = Color.Orange;
			brush.SurroundColors = new Color[] { Color.Blue, Color.Red, Color.Green };
			// Integer division, so a width of 101 gives a centre X of 50.
			brush.CenterPoint = new PointF( Width / 2, Height / 2 );

			g.FillPath( brush, path );
		}
	}
}
