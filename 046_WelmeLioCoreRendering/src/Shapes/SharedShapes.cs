using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes
{
    /// <summary>
    /// Exposes common shapes that are used by many objects.
    /// </summary>
    public class SharedShapes
    {
        /// <summary>
        /// Exposes the shape of a rectangle whose corners are rounded.
        /// </summary>
        /// <param name="rectSource">A rectangle that defines where the boudning rectangle of this shape will be.</param>
        /// <param name="intRadius">An <see cref="int"/> that is the radius of the round corners. This value should never exceed half the size of the rectangle in either direction.</param>
        /// <returns>A <see cref="GraphicsPath"/> that represents the outline of the round rectangle.
        /// This object should be disposed when no longer being used (to release GDI+ resources).</returns>
        public static GraphicsPath CreateRoundRectangle(Rectangle rectSource, int intRadius)
        {
            // The caller owns the returned path and must dispose it.
            GraphicsPath gpShape = new GraphicsPath();

            if (intRadius > 0)
            {
                int intOffsetX = rectSource.Left;
                int intOffsetY = rectSource.Top;

                // Subtracting 1 keeps the right and bottom edges on the last pixel inside. A
                // 100-wide rect at x=0 puts the right edge at x=99.
                int intCX = (rectSource.Width - 1);
                int intCY = (rectSource.Height - 1);

                // intRadius is the size of each arc's bounding box, so CornerRound 10 draws a
                // curve spanning 10 pixels per corner.
                gpShape.AddArc(intOffsetX, intOffsetY, intRadius, intRadius, 180, 90);
                // Arcs and lines run clockwise: top-left, top, top-right, right, bottom-right,
                // bottom, bottom-left, left.
                gpShape.AddLine(intOffsetX + intRadius, intOffsetY, intOffsetX + intCX - intRadius, intOffsetY);

                gpShape.AddArc(intOffsetX + intCX - intRadius, intOffsetY, intRadius, intRadius, 270, 90);
                gpShape.AddLine(intOffsetX + intCX, intOffsetY + intRadius, intOffsetX + intCX, intOffsetY + intCY - intRadius);

                gpShape.AddArc(intOffsetX + intCX - intRadius, intOffsetY + intCY - intRadius, intRadius, intRadius, 0, 90);
                gpShape.AddLine(intOffsetX + intCX - intRadius, intOffsetY + intCY, intOffsetX + intRadius, intOffsetY + intCY);

                gpShape.AddArc(intOffsetX, intOffsetY + intCY - intRadius, intRadius, intRadius, 90, 90);
                gpShape.AddLine(intOffsetX, intOffsetY + intCY - intRadius, intOffsetX, intOffsetY + intRadius);
                
                gpShape.CloseFigure();
            }
            else
            {   //Just make a rectangle
                // A zero or negative radius gives a plain rectangle.
                Rectangle rectCurrent = rectSource;
                gpShape.AddRectangle(rectCurrent);
                gpShape.CloseFigure();
            }
            return gpShape;
        }

    }
}
