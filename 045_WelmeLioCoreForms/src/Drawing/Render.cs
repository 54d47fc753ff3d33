using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using WelmeLio.Windows.API.API;

namespace WelmeLio.Core.Forms.Drawing
{
    /// <summary>
    /// Functions for rendering stuff
    /// </summary>
    public class Render
    {
        /// <summary>
        /// Sets up an attribute for mapping an image to black and white
        /// </summary>
        public static ImageAttributes GetBlackAndWhiteImageAttribute()
        {
            // Set up the ImageMatrix
            float[][] fltaAtt =
            {
                new[] {0.299f, 0.299f, 0.299f,  0,  0 },
                new[] {0.587f, 0.587f, 0.587f,  0,  0 },
                new[] {0.114f, 0.114f, 0.114f,  0,  0 },
                new[] { 0, 0, 0, 1, (float) 0},
                new[] { 0, 0, 0, 0, (float) 1}
            };

            // Each row gives how much one input channel adds to the output red, green and blue.
            // Rows 0 to 2 use the 0.299/0.587/0.114 luma weights, so all three outputs get the
            // same grey. Row 3 keeps alpha, and row 4 adds no offset. Pure red (255,0,0) becomes
            // about (76,76,76).
            ColorMatrix colorMatrix = new ColorMatrix(fltaAtt);
            ImageAttributes imageAttributes = new ImageAttributes();
            // ColorAdjustType.Bitmap limits the matrix to bitmap drawing. The caller owns the
            // returned attributes and must dispose them.
            imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

            return (imageAttributes);
        }

        /// <summary>
        /// Creates a new graphics path that describes a rounded rectangle
        /// </summary>
        /// <param name="rect">Rectangle describing the area to fit the round corners onto</param>
        /// <param name="size">Radius of each corner - must be smaller than the height and the width</param>
        /// <returns>If successful, will always return a valid path</returns>
        public static GraphicsPath CreateRoundRectPath(Rectangle rect, Size size)
        {
            // Each corner arc fills a size.Width by size.Height box, so straight edges start half
            // that distance in from the corners. For a 100 by 50 rectangle and size 20 by 20, the
            // top edge runs from x=10 to x=90. The caller disposes the returned path.
            var path = new GraphicsPath();

            path.AddLine(rect.Left + size.Width / 2, rect.Top, rect.Right - size.Width / 2, rect.Top);
            path.AddArc(rect.Right - size.Width, rect.Top, size.Width, size.Height, 270, 90);
            path.AddLine(rect.Right, rect.Top + size.Height / 2, rect.Right, rect.Bottom - size.Width / 2);
            path.AddArc(rect.Right - size.Width, rect.Bottom - size.Height, size.Width, size.Height, 0, 90);
            path.AddLine(rect.Right - size.Width / 2, rect.Bottom, rect.Left + size.Width / 2, rect.Bottom);
            path.AddArc(rect.Left, rect.Bottom - size.Height, size.Width, size.Height, 90, 90);
            path.AddLine(rect.Left, rect.Bottom - size.Height / 2, rect.Left, rect.Top + size.Height / 2);
            path.AddArc(rect.Left, rect.Top, size.Width, size.Height, 180, 90);

            return path;
        }

        /// <summary>
        /// Takes a color and desaturates it ie: converts it to grey scale version of the same color
        /// </summary>
        public static Color DesaturateColor(Color colDesaturate)
        {
            // The weights 0.3, 0.6 and 0.1 add up to 1, so the grey stays within 0 to 255, and the
            // cast truncates. Multiplying by 0x010101 copies the grey into red, green and blue,
            // and the OR sets alpha to 255 whatever the input alpha was. (200,100,50) gives 125,
            // which is 0xFF7D7D7D.
            int intGray = (int)(colDesaturate.R * 0.3 + colDesaturate.G * 0.6 + colDesaturate.B * 0.1);

            return Color.FromArgb(unchecked((int)0xFF000000) | 0x010101 * intGray);
        }

        /// <summary>
        /// Takes colors and desaturates them ie: converts each to grey scale version of the same color
        /// </summary>
        public static Color[] DesaturateColors(params Color[] colorsToDesaturate)
        {
            var aColorReturn = new Color[colorsToDesaturate.Length];

            for (int intIndex = 0; intIndex < colorsToDesaturate.Length; intIndex++)
            {
                // Same formula as DesaturateColor, applied to each entry; an empty array gives an
                // empty array.
                int intGray = (int)(colorsToDesaturate[intIndex].R * 0.3 + colorsToDesaturate[intIndex].G * 0.6 + colorsToDesaturate[intIndex].B * 0.1);

                aColorReturn[intIndex] = Color.FromArgb(unchecked((int)0xFF000000) | 0x010101 * intGray);
            }

            return aColorReturn;
        }

        /// <summary>
        /// Takes colors and lightens them
        /// </summary>
        public static Color[] LightenColors(params Color[] colorsToLighten)
        {
            var aColorReturn = new Color[colorsToLighten.Length];

            for (int intIndex = 0; intIndex < colorsToLighten.Length; intIndex++)
            {
                aColorReturn[intIndex] = ControlPaint.Light(colorsToLighten[intIndex]);
            }

            return aColorReturn;
        }
        
        /// <summary>
        /// Draws a rectangle that fades to transparency.
        /// </summary>
        /// <param name="grSurface">The surface to draw on</param>
        /// <param name="rectDest">The rectangle of the inner border (The drawing is outside this border)</param>
        /// <param name="colSolid">The color of the inner border (The drawing fades to transparency away from this border)</param>
        /// <param name="nBorder">The radius of the fade away from the inner border</param>
        public static void DrawRectangleGlow(Graphics grSurface, Rectangle rectDest, Color colSolid, int nBorder)
        {
            Color colTransparent = Color.FromArgb(0, colSolid);

            GraphicsPath grPath = new GraphicsPath();
            // rectDest is a struct copy, so inflating it leaves the caller's rectangle unchanged.
            // Each side grows by nBorder.
            rectDest.Inflate(nBorder, nBorder);
            grPath.AddRectangle(rectDest);

            PathGradientBrush pgbBrush = new PathGradientBrush(grPath);
            // A PathGradientBrush blends from the path's edge (position 0) to its centre (position
            // 1), so this ratio puts the solid colour on the original rectangle's edge, with
            // transparency beyond it. For example, a 100 by 40 rectangle inflated by 10 becomes
            // 120 by 60, and 10 / 30 gives about 0.33.
            float fBorderRatio = nBorder / (Math.Min(rectDest.Width, rectDest.Height) / 2f);

            pgbBrush.InterpolationColors = new ColorBlend
            {
                Colors = new[] { colTransparent, colSolid, colTransparent, colTransparent },
                Positions = new[] { 0f, fBorderRatio, fBorderRatio, 1f },
            };


            Pen pen = new Pen(pgbBrush, nBorder * 1.4f);

            // DrawRectangle covers Width + 1 by Height + 1 pixels, so one is taken off each to
            // keep the outline inside the inflated rectangle.
            rectDest.Width--;
            rectDest.Height--;

            grSurface.DrawRectangle(pen, rectDest);

            pen.Dispose();
            grPath.Dispose();
            pgbBrush.Dispose();
        }

        /// <summary>
        /// Converts an icon handle into a bitmap
        /// </summary>
        public static Bitmap IconHandleToImage(IntPtr hIcon)
        {
	        // The Icon made by FromHandle does not own hIcon, so disposing it leaves the handle
	        // for the caller to destroy. The returned bitmap belongs to the caller.
	        using (System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(hIcon))
	        {
		        Bitmap bitmap = new Bitmap(icon.Width, icon.Height, PixelFormat.Format32bppArgb);

		        using (Graphics graphics = Graphics.FromImage(bitmap))
		        {
			        Rectangle rect = new Rectangle(0, 0, icon.Width, icon.Height);
			        graphics.FillRectangle(Brushes.Transparent, rect);
			        graphics.DrawIconUnstretched(icon, rect);
		        }

		        bitmap.MakeTransparent(Color.Transparent);

		        return (bitmap);
	        }
        }
    }
}
