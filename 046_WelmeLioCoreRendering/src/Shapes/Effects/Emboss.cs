using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes.Effects
{
    /// <summary>
    /// Implements an <see cref="Effect">effect</see> that paints an embossed border around the boundary of an object.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Emboss : Effect
    {
        /// <summary>
        /// Strength is 0..1 and becomes the edge alpha. The default 0.4 gives 102.
        /// </summary>
        private int m_intWidth = 2;
        private float m_fltStrength = 0.4f;
        private ContentAlignment m_caLightDirection = ContentAlignment.TopLeft;

        #region Constructors, Destructors

        public Emboss(int intWidth)
            : this(intWidth, 0.4f, ContentAlignment.TopLeft)
        {
        }
        public Emboss(int intWidth, float fltStrength)
            : this(intWidth, fltStrength, ContentAlignment.TopLeft)
        {
        }
        /// <summary>
        /// Going through the setters clamps Strength to 0..1.
        /// </summary>
        public Emboss(int intWidth, float fltStrength, ContentAlignment caLightDirection)
        {
            this.Width = intWidth;
            this.Strength = fltStrength;
            this.LightDirection = caLightDirection;
        }
        #endregion

        #region Model
        /// <summary>
        /// Represents the width of the emboss border
        /// </summary>
        public int Width
        {
            get
            {
                return m_intWidth;
            }
            set
            {
                if (!Object.Equals(this.m_intWidth, value))
                {
                    this.MarkForRender();
                    this.m_intWidth = value;
                }
            }
        }

        /// <summary>
        /// Represents the lightness/darkness of the emboss border
        /// </summary>
        public float Strength
        {
            get
            {
                return m_fltStrength;
            }
            set
            {   //Make sure the value is within bounds
                value = (value > 1.0f) ? 1.0f : (value < 0.0f) ? 0.0f : value;
                if (!Object.Equals(this.m_fltStrength, value))
                {
                    this.MarkForRender();
                    this.m_fltStrength = value;
                }
            }
        }

        /// <summary>
        /// Represents the direction the light for this object.
        /// </summary>
        public ContentAlignment LightDirection
        {
            get
            {
                return m_caLightDirection;
            }
            set
            {
                if (!Object.Equals(this.m_caLightDirection, value))
                {
                    this.MarkForRender();
                    this.m_caLightDirection = value;
                }
            }
        }
        #endregion

        #region Event Handlers
        protected internal override void Apply(Graphics gSurface)
        {
            // Works from the full DrawingRect and lets CreateDrawingShape apply any border inset.
            this.DrawEmboss(gSurface, this.Owner.DrawingRect);
        }
        #endregion

        #region Utility

        /// <summary>
        /// Helper routine that creates an emboss affect on the existing shape.
        /// NOTE- checks to see if there is a clipping region before trying to draw.
        /// </summary>
        /// <param name="gSurface"></param>
        /// <param name="rectDest"></param>
        private void DrawEmboss(Graphics gSurface, Rectangle rectDest)
        {
            // The clip set by OnBeginEffects is saved so it can be restored after each pass.
            Region rgnClip = gSurface.Clip;
            int intWidth = 0;
            int intOffsetX = 0;
            int intOffsetY = 0;

            // A Width of zero or less still shifts by 1 pixel.
            intWidth = Math.Max(1, this.Width);

            ContentAlignment caAlign = m_caLightDirection;
            // The offset points toward the light. TopLeft with Width 2 gives (2,2), while
            // MiddleCenter gives no shift.
            switch (caAlign)
            {   //To maintain the light source, we shift the dark edge and the light edge on oposite sides.
                case ContentAlignment.BottomCenter:     //north arrow
                    intOffsetX = 0;
                    intOffsetY = -1 * intWidth;
                    break;
                case ContentAlignment.BottomLeft:       //north west arrow
                    intOffsetX = 1 * intWidth;
                    intOffsetY = -1 * intWidth;
                    break;
                case ContentAlignment.BottomRight:      //north east arrow
                    intOffsetX = -1 * intWidth;
                    intOffsetY = -1 * intWidth;
                    break;
                case ContentAlignment.MiddleCenter:     //circle
                    intOffsetX = 0;
                    intOffsetY = 0;
                    break;
                case ContentAlignment.MiddleLeft:       //west arrow
                    intOffsetX = 1 * intWidth;
                    intOffsetY = 0;
                    break;
                case ContentAlignment.MiddleRight:      //east arrow
                    intOffsetX = -1 * intWidth;
                    intOffsetY = 0;
                    break;
                case ContentAlignment.TopCenter:        //south arrow 5 times
                    intOffsetX = 0;
                    intOffsetY = 1 * intWidth;
                    break;
                case ContentAlignment.TopLeft:          //south west arrow 5 times
                    intOffsetX = 1 * intWidth;
                    intOffsetY = 1 * intWidth;
                    break;
                case ContentAlignment.TopRight:         //south east arrow 5 times
                    intOffsetX = -1 * intWidth;
                    intOffsetY = 1 * intWidth;
                    break;
            }

            //Shift the left edge over by the difference
            rectDest.Offset(-1 * intOffsetX, -1 * intOffsetY);

            //Make sure the draw area is valid
            using (GraphicsPath gpDraw = this.Owner.CreateDrawingShape(rectDest))
            {
                // Excluding the shifted outline leaves only the strip of the shape it no longer
                // covers, on the side away from the light. That strip is darkened.
                gSurface.ExcludeClip(new Region(gpDraw));
                // Alpha = Strength·255, e.g. 0.4 gives 102. Black darkens the strip.
                using (Brush penDark = new SolidBrush(Color.FromArgb((int)(m_fltStrength * 255), 0, 0, 0)))
                {
                    gSurface.FillRectangle(penDark, this.Owner.DrawingRect);
                }
            }
            gSurface.ResetClip();
            // Restores the saved clip so the bright pass starts from the same region.
            gSurface.Clip = rgnClip;

            //Move the right edge over by the difference. We should actually move twice the width to keep the outside edge dimension
            rectDest.Offset(2 * intOffsetX, 2 * intOffsetY);
            // With TopLeft and Width 2, the dark pass used the outline at (-2,-2) and the bright
            // pass uses it at (3,3). The strip brightened is therefore on the side facing the
            // light.
            rectDest.Offset(1, 1);

            //Make sure the draw area is valid
            using (GraphicsPath gpDraw = this.Owner.CreateDrawingShape(rectDest))
            {
                gSurface.ExcludeClip(new Region(gpDraw));
                // White at the same alpha lightens the strip facing the light.
                using (Brush penBright = new SolidBrush(Color.FromArgb((int)(m_fltStrength * 255), 255, 255, 255)))
                {
                    gSurface.FillRectangle(penBright, this.Owner.DrawingRect);
                }
            }
            gSurface.ResetClip();
            gSurface.Clip = rgnClip;
        }
        #endregion
    }
}
