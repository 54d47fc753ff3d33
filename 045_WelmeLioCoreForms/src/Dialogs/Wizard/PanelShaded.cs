/*
 * Paints a background fading left to right from the active-caption gradient color to transparent,
 * with a dark two-pixel line along the bottom edge.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Dialogs.Wizard
{
	public class PanelShaded : Panel
	{
		public PanelShaded()
			: base()
		{
			// ResizeRedraw repaints the whole panel on resize, so the gradient is stretched to the
			// new width.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);

			using (Brush brsShadow = new System.Drawing.Drawing2D.LinearGradientBrush(
				new RectangleF(0, 0, this.Width, 1),
				SystemColors.GradientActiveCaption, Color.Transparent,
				System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
			{
				e.Graphics.FillRectangle(brsShadow, 0, 0, this.Width, this.Height);
			}

			using (Pen penNormal = new Pen(SystemColors.ControlDarkDark, 2))
			{
				e.Graphics.DrawLine(penNormal, 0, this.Height - 1, this.Width, this.Height - 1);
			}
		}
	}
}
