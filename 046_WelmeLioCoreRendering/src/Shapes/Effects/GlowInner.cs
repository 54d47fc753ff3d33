/*
 * Paints a soft elliptical glow for the owning shape: a radial gradient that runs from a partly
 * opaque center in the chosen color out to full transparency at the edge. The ellipse is built
 * from the owner's DrawingRect, shifted half its size toward LightDirection and then enlarged.
 * Setting Color or LightDirection calls MarkForRender only when the value actually changes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes.Effects {
    /// <summary>
    /// Effect Glow on inside side of shape implemented by drawing a ellipse gradiated toward center to the edge of its surounding Rectangle
    /// Handy for simulating a drop shadow
    /// </summary>
    public class GlowInner : Effect {

        /// <summary>
        /// Defaults to BottomCenter, which pushes the glow downward.
        /// </summary>
        public GlowInner(Color colGlow ) : this(colGlow, ContentAlignment.BottomCenter) {}

        public GlowInner(Color colGlow, ContentAlignment caGlowAlignment) {
            Color = colGlow;
            LightDirection = caGlowAlignment;
        }

        private Color m_colGlow = Color.Transparent;
        private ContentAlignment m_caLightDirection = ContentAlignment.BottomCenter;
        public Color Color {
            get => m_colGlow;
            set {
                if (!object.Equals(m_colGlow, value)) {
                    MarkForRender();
                    m_colGlow = value;
                }
            }
        }

        public ContentAlignment LightDirection {

            get => m_caLightDirection;

            set {
                if (!object.Equals(m_caLightDirection, value)) {
                    MarkForRender();
                    m_caLightDirection = value;
                }
            }
        }


      


        protected internal override void Apply(Graphics gSurface) {
            DrawGlow(gSurface, Owner.DrawingRect,m_caLightDirection,m_colGlow);
        }

        /// <summary>
        /// rectDest is a struct copy, so offsetting and inflating it never moves the owner's
        /// rectangle. For example, a 90 by 60 rectangle at 0,0 with BottomCenter moves down 30 to y
        /// 30; Inflate(30, 20) then gives an ellipse box at -30,10 sized 150 by 100 and centered at
        /// 45,60. MiddleCenter, and any other value not listed, falls to the default and stays
        /// centered on the shape.
        /// </summary>
        protected static void DrawGlow(Graphics gSurface,Rectangle rectDest, ContentAlignment alPlacement, Color colGlow) {
            using (GraphicsPath gpGlow = new GraphicsPath()) {
                switch (alPlacement) {
                    case ContentAlignment.BottomCenter:
                        rectDest.Offset(0, rectDest.Height / 2);
                        break;
                    case ContentAlignment.BottomLeft:
                        rectDest.Offset(-1 * (rectDest.Width / 2), rectDest.Height / 2);
                        break;
                    case ContentAlignment.BottomRight:
                        rectDest.Offset(rectDest.Width / 2, rectDest.Height / 2);
                        break;
                    case ContentAlignment.MiddleLeft:
                        rectDest.Offset(-1 * (rectDest.Width / 2), 0);
                        break;
                    case ContentAlignment.MiddleRight:
                        rectDest.Offset(rectDest.Width / 2, 0);
                        break;
                    case ContentAlignment.TopCenter:
                        rectDest.Offset(0, -1 * (rectDest.Height / 2));
                        break;
                    case ContentAlignment.TopLeft:
                        rectDest.Offset(-1 * (rectDest.Width / 2), -1 * (rectDest.Height / 2));
                        break;
                    case ContentAlignment.TopRight:
                        rectDest.Offset(rectDest.Width / 2, -1 * (rectDest.Height / 2));
                        break;
                    default:
                        break;
                }
                rectDest.Inflate(rectDest.Width / 3, rectDest.Height / 3);
                gpGlow.AddEllipse(rectDest);
                gpGlow.CloseFigure();
                using (PathGradientBrush br = new PathGradientBrush(gpGlow)) {
                    // Focus 1.0 puts the full center color at the center point and fades linearly
                    // to the surround color at the ellipse edge. An alpha of 180 at the center and
                    // 0 at the rim gives the soft falloff.
                    br.SetBlendTriangularShape(1.0F);
                    br.CenterPoint = new PointF((rectDest.Left + rectDest.Right) / 2F, (rectDest.Top + rectDest.Bottom) / 2F);
                    br.CenterColor = Color.FromArgb(180, colGlow);
                    br.SurroundColors = new Color[] { Color.FromArgb(0, colGlow) };
                    gSurface.FillPath(br, gpGlow);
                }

            }
        }
    }
}
