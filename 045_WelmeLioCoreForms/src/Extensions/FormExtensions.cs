using System;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	public static class FormExtensions
	{
		/// <summary>
		/// Find a StatusStrip within the control hierarchy.
		/// </summary>
		/// <param name="frmSource">Parent form to search within.</param>
		/// <returns>Statur strip instance or null.</returns>
		public static StatusStrip FindStatusStrip(this Form frmSource)
		{
			// Direct children only, so a StatusStrip nested inside a panel is not found. The cast
			// of null gives null.
			return (StatusStrip)frmSource.FindControlOfType(typeof(StatusStrip), false);
		}

		/// <summary>
		/// Align a form on the screen relative to a reference form and return the new location in 
		/// coordinates relative to the screen.
		/// </summary>
		/// <param name="frmOwner">The source form.</param>
		/// <param name="rectScreenAnchor">The area to be relative to.</param>
		/// <param name="raHorizontal">The alignment to use in the horizontal dimension</param>
		/// <param name="raVirtical">The alignment to ise in the virtical dimension</param>
		/// <param name="bInside">true if the alignment is going to be inside of the contianer rectangle.</param>
		/// <param name="sizeTarget">The size of the item to align.</param>
		/// <returns>A rectangle in screen coordinates, kept within the screen of the source form.</returns>
		public static Rectangle GetRelativeScreenPosition(this Form frmOwner,
			Rectangle rectScreenAnchor,
			RelativeAlignment raHorizontal, RelativeAlignment raVirtical,
			bool bInside, Size sizeTarget)
		{
			// Example: anchor X 100, width 200; target width 50. Near gives 100 inside or 50
			// outside, Middle gives 100 + 150/2 = 175, and Far gives 250 inside or 300 outside. An
			// unlisted alignment leaves that coordinate at 0 before clamping.
			Rectangle rectReturn = new Rectangle(Point.Empty, sizeTarget);

			switch (raHorizontal)
			{
				case RelativeAlignment.Near:
					rectReturn.X = bInside ? rectScreenAnchor.Left : rectScreenAnchor.Left - sizeTarget.Width;
					break;
				case RelativeAlignment.Middle:
					rectReturn.X = rectScreenAnchor.Left + ((rectScreenAnchor.Width - sizeTarget.Width) / 2);
					break;
				case RelativeAlignment.Far:
					rectReturn.X = bInside ? rectScreenAnchor.Right - sizeTarget.Width : rectScreenAnchor.Right;
					break;
			}

			switch (raVirtical)
			{
				case RelativeAlignment.Near:
					rectReturn.Y = bInside ? rectScreenAnchor.Top : rectScreenAnchor.Top - sizeTarget.Height;
					break;
				case RelativeAlignment.Middle:
					rectReturn.Y = rectScreenAnchor.Top + ((rectScreenAnchor.Height - sizeTarget.Height) / 2);
					break;
				case RelativeAlignment.Far:
					rectReturn.Y = bInside ? rectScreenAnchor.Bottom - sizeTarget.Height : rectScreenAnchor.Bottom;
					break;
			}

			// Kept on the screen that holds the form, not the anchor. Max runs before Min, so a
			// target larger than the screen lines up with the right or bottom edge and may start
			// before the left or top. Example: screen 0..1920, X 1900, width 50 gives 1870.
			Screen scrActive = Screen.FromControl(frmOwner);
			rectReturn.X = Math.Max(rectReturn.X, scrActive.Bounds.Left);
			rectReturn.X = Math.Min(rectReturn.X, scrActive.Bounds.Right - rectReturn.Width);
			rectReturn.Y = Math.Max(rectReturn.Y, scrActive.Bounds.Top);
			rectReturn.Y = Math.Min(rectReturn.Y, scrActive.Bounds.Bottom - rectReturn.Height);

			return rectReturn;
		}

		public enum RelativeAlignment
		{
			Near,
			Middle,
			Far
		};
	}
}
