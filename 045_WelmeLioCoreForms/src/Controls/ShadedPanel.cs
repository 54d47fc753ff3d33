/*
 * Paints a panel background as a linear gradient taken from BackColor, darker at the ends with a
 * light band. Angle places the band, and Contrast sets its width and brightness; both are clamped
 * to 0..1. The brush is built from the current Width and Height on every background paint, so a
 * resize invalidates the panel to redraw the gradient at its new size. Double buffering is
 * switched on in InitializeComponent.
 */
using WelmeLio.Core.Rendering.ColorControl.Extensions;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Forms.Controls
{
	public class ShadedPanel : Panel
	{
		private System.ComponentModel.IContainer components;
		private float m_fltAngle = 0.5f;
		private float m_fltContrast = 0.5f;
		private System.Drawing.Drawing2D.LinearGradientMode m_lgmDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

		public ShadedPanel()
		{
			InitializeComponent();
		}

		#region Public properties

		//==========================================================================
		public float Angle
		{
			get { return m_fltAngle; }
			set
			{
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
		public LinearGradientMode Direction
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
			using (Brush brShade = CreateShadeBrush())
			{
				Rectangle rect = new Rectangle(0, 0, Width, Height);
				e.Graphics.FillRectangle(brShade, rect);
			}
		}

		//==========================================================================
		protected override void OnSizeChanged(EventArgs e)
		{
			// Invalidates the whole panel, because the gradient depends on the full size and not
			// just on the newly exposed area.
			Invalidate();
			base.OnSizeChanged(e);
		}

		//==========================================================================
		private Brush CreateShadeBrush()
		{
			ColorBlend blend = new ColorBlend(4);
			LinearGradientBrush gbShade =
			  new LinearGradientBrush(new Rectangle(0, 0, Width, Height),
				  BackColor, BackColor, this.m_lgmDirection);

			// Contrast 0.2 gives a band 0.04 wide, lightened by 0.06. Contrast 0.8 gives a band
			// 0.01 wide, lightened by 0.24.
			float fltLevel = ((1 - m_fltContrast) * 0.05f);

			blend.Positions[0] = 0f;
			blend.Colors[0] = BackColor.DarkenHSL(0.1f * m_fltAngle);
			// With Angle 0 the band starts at fltLevel/2, and with Angle 1 at 1 - fltLevel/2, so
			// it slides across the panel. Angle 0.25 with fltLevel 0.04 gives 0.02 + 0.24 = 0.26.
			blend.Positions[1] = ((fltLevel / 2) + ((1 - fltLevel) * m_fltAngle));
			blend.Colors[1] = BackColor.LightenHSL(m_fltContrast * 0.3f);
			// Capped at 1, the last stop, so the positions stay in ascending order and end at 1.
			blend.Positions[2] = Math.Min(1f, blend.Positions[1] + fltLevel);
			blend.Colors[2] = BackColor.LightenHSL(m_fltContrast * 0.3f);
			blend.Positions[3] = 1f;
			blend.Colors[3] = BackColor.DarkenHSL(0.1f * (1 - m_fltAngle));
			gbShade.InterpolationColors = blend;
			return gbShade;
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
			this.SuspendLayout();
			//
			// TitleBar
			//
			this.DoubleBuffered = true;
			this.Name = "TitleBar";
			this.ResumeLayout(false);

		}

		#endregion
	}
}
