/*
 * Paints a label whose background is a linear gradient taken from BackColor. The gradient is
 * darker at both ends and has a narrow light band: Angle sets where the band sits, and Contrast
 * sets its width and brightness. Both values are clamped to 0..1, and Direction sets the
 * gradient's axis. The brush is rebuilt from the current size on every background paint, and the
 * style flags make the control double-buffered and redraw it on resize.
 */
using WelmeLio.Core.Rendering.ColorControl.Extensions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls
{
	public class LabelRounded : Label
	{
		private System.ComponentModel.IContainer components;
		private float m_fltAngle = 0.5f;
		private float m_fltContrast = 0.5f;
		private System.Drawing.Drawing2D.LinearGradientMode m_lgmDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

		public LabelRounded()
		{
			InitializeComponent();
			SetStyle(ControlStyles.UserPaint |
					 ControlStyles.ResizeRedraw |
					 ControlStyles.UserMouse |
					 ControlStyles.AllPaintingInWmPaint |
					 ControlStyles.OptimizedDoubleBuffer,
					true);
		}

		#region Public properties

		//==========================================================================
		public float Angle
		{
			get { return m_fltAngle; }
			set
			{
				// Out-of-range values are clamped, so 1.5 stores 1 and -0.3 stores 0. The stop
				// positions in CreateShadeBrush rely on this range.
				value = (value > 1) ? 1 : ((value < 0) ? 0 : value);
				if (!m_fltAngle.Equals(value))
				{
					m_fltAngle = value;
				}
			}
		}

		//==========================================================================
		public float Contrast
		{
			get { return m_fltContrast; }
			set
			{
				value = (value > 1) ? 1 : ((value < 0) ? 0 : value);
				if (!m_fltContrast.Equals(value))
				{
					m_fltContrast = value;
				}
			}
		}

		//==========================================================================
		public System.Drawing.Drawing2D.LinearGradientMode Direction
		{
			get { return m_lgmDirection; }
			set
			{
				if (!m_lgmDirection.Equals(value))
				{
					m_lgmDirection = value;
				}
			}
		}

		#endregion

		//==========================================================================
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base background is not painted. The gradient covers the whole client area, and
			// the brush is disposed after each paint.
			using (Brush brShade = CreateShadeBrush())
			{
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, Width, Height);
				e.Graphics.FillRectangle(brShade, rect);
			}
		}

		private Brush CreateShadeBrush()
		{
			System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(4);
			System.Drawing.Drawing2D.LinearGradientBrush gbShade =
				new System.Drawing.Drawing2D.LinearGradientBrush(new System.Drawing.Rectangle(0, 0, Width, Height),
				BackColor, BackColor, this.m_lgmDirection);

			// Width of the light band: Contrast 0 gives 0.05, and Contrast 1 gives 0, a sharp
			// edge.
			float fltLevel = ((1 - m_fltContrast) * 0.05f);

			blend.Positions[0] = 0f;
			blend.Colors[0] = BackColor.DarkenHSL(0.1f * m_fltAngle);
			// Places the band's start between fltLevel/2 and 1 - fltLevel/2. With Angle 0.5 and
			// Contrast 0.5, fltLevel is 0.025, so the band runs from 0.5 to 0.525.
			blend.Positions[1] = ((fltLevel / 2) + ((1 - fltLevel) * m_fltAngle));
			blend.Colors[1] = BackColor.LightenHSL(m_fltContrast * 0.3f);
			// Capped so the position never passes the final stop at 1. With Angle 1 and Contrast 0
			// the sum would be 0.975 + 0.05, so it is held at 1.
			blend.Positions[2] = Math.Min(1f, blend.Positions[1] + fltLevel);
			blend.Colors[2] = BackColor.LightenHSL(m_fltContrast * 0.3f);
			blend.Positions[3] = 1f;
			// The end nearer the band is darkened less. With Angle 0.8 the start darkens by 0.08
			// and the end by 0.02.
			blend.Colors[3] = BackColor.DarkenHSL(0.1f * (1 - m_fltAngle));
			gbShade.InterpolationColors = blend;
			return gbShade;
		}

		/// <summary>
		/// Fill Gentle Bevel
		/// </summary>
		/// <param name="g">Graphics context to draw on</param>
		/// <param name="colMid">Mid color</param>
		/// <param name="fltMidPoint">Midpoint (0 - 1)</param>
		private void FillGentleBevel(Graphics g, Color colMid, float fltMidPoint)
		{
			// Builds a vertical gradient with its lightest tint at 1 - fltMidPoint, so 0.3 puts
			// the highlight at 0.7 of the height. The border is light on the left and top and dark
			// on the right and bottom.
			ColorBlend cb = new ColorBlend();
			Color[] acol = { colMid,
				 ControlPaint.LightLight(colMid),
				 ControlPaint.Dark(colMid)
								};
			float[] aflt = { 0.0f, 1.0f - fltMidPoint, 1.0f };
			cb.Colors = acol;
			cb.Positions = aflt;

			LinearGradientBrush lBrush = new LinearGradientBrush(new Point(0, 0),
			new Point(0, Height), Color.White, Color.White);
			lBrush.InterpolationColors = cb;

			Rectangle kFrameRect = new Rectangle(0, 0, Width, Height);
			g.FillRectangle(lBrush, kFrameRect);
			ControlPaint.DrawBorder(g, kFrameRect, ControlPaint.LightLight(colMid), 1,
				ButtonBorderStyle.Outset, ControlPaint.LightLight(colMid), 1, ButtonBorderStyle.Outset,
				ControlPaint.DarkDark(colMid), 1, ButtonBorderStyle.Outset,
				ControlPaint.DarkDark(colMid), 1, ButtonBorderStyle.Outset);
			lBrush.Dispose();
		}

		private void FillStrangeGradient(Graphics g)
		{
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
			path.AddLine(0, 0, Width, 0);
			path.AddLine(Width, Height, Width, Height);
			path.AddLine(Width, Height, 0, Height);
			path.CloseFigure();

			System.Drawing.Drawing2D.PathGradientBrush pgb =
			new System.Drawing.Drawing2D.PathGradientBrush(path);

			pgb.CenterColor = Color.Orange;
			pgb.SurroundColors = new Color[] { Color.Blue, Color.Red, Color.Green };
			pgb.CenterPoint = new PointF(Width / 2, Height / 2);

			g.FillPath(pgb, path);
		}

		#region Designer stuff

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
