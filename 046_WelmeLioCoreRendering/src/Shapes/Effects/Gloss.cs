/*
 * Paints a translucent white highlight over the upper part of its owner's drawing rectangle, in
 * one of three styles picked by GlossEffect. Coverage sets how far down the highlight reaches as a
 * fraction of the height, and only the Bubble style reads CornerRound. Every property setter calls
 * MarkForRender, which discards the owner's cached shape and image once the effect has been added
 * to a surface. Apply reads Owner.DrawingRect, so the effect must have an owner by then.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes.Effects
{
    /// <summary>
    /// Represents an effect that renders a highlight gloss on the shape.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Gloss : Effect
    {
        #region Constructors & Data Model
        private GlossEffect m_geEffect;
        private float m_fltCoverage = 0.4f;
        private int m_intCornerRound = 10;
        public Gloss(GlossEffect geEffect)
        {
            // Runs through the property setter; with no owner yet, MarkForRender does nothing.
            this.Effect = geEffect;
        }
        #endregion

        #region Intrinsic Properties
        public float Coverage
        {
            get
            {
                return m_fltCoverage;
            }
            set
            {   //Make sure the value is within bounds
                // Clamps to 0..1 before the change test, so 1.5 is stored as 1.0 and -0.2 as 0.0.
                value = (value > 1.0f) ? 1.0f : (value < 0.0f) ? 0.0f : value;
                if (!Object.Equals(this.m_fltCoverage, value))
                {
                    this.MarkForRender();
                    this.m_fltCoverage = value;
                }
            }
        }
        public GlossEffect Effect
        {
            get
            {
                return m_geEffect;
            }
            set
            {
                if (!Object.Equals(this.m_geEffect, value))
                {
                    this.MarkForRender();
                    this.m_geEffect = value;
                }
            }
        }
        public int CornerRound
        {
            get
            {
                return m_intCornerRound;
            }
            set
            {
                if (!Object.Equals(this.m_intCornerRound, value))
                {
                    this.MarkForRender();
                    this.m_intCornerRound = value;
                }
            }
        }
        #endregion

        #region Event Handlers
        protected internal override void Apply(Graphics gSurface)
        {
            // Linear is drawn by the flat routine; a value outside the three members draws
            // nothing.
            switch (this.m_geEffect)
            {
                case GlossEffect.Curved:
                    this.DrawGloss_Curved(gSurface, this.Owner.DrawingRect, m_fltCoverage);
                    break;
                case GlossEffect.Linear:
                    //Actually a flat
                    this.DrawGloss_Flat(gSurface, this.Owner.DrawingRect, m_fltCoverage);
                    break;
                case GlossEffect.Bubble:
                    this.DrawGloss_Rounded(gSurface, this.Owner.DrawingRect, this.m_intCornerRound, m_fltCoverage);
                    break;
            }
        }
        #endregion

        #region Utility
        void DrawGloss_Curved(Graphics gSurface, Rectangle rectDest, float fltCoverage)
        {
            //Create the highlight brush
            using (Brush brHighlight = new SolidBrush(Color.FromArgb(75, 255, 255, 255)))
            {
                // The ellipse is three times the rectangle in each direction and starts one width
                // to the left, so it is centred horizontally and its bottom lands at Height *
                // coverage. For a 100x40 rectangle at 0.4 it spans y -104 to 16, leaving a curved
                // lower edge 16 pixels down.
                int intStartX = 0 - rectDest.Width;
                int intStartY = -3 * rectDest.Height + (int)(rectDest.Height * fltCoverage);
                gSurface.FillEllipse(brHighlight, intStartX, intStartY, 3 * rectDest.Width, 3 * rectDest.Height);
            }
        }
        void DrawGloss_Flat(Graphics gSurface, Rectangle rectDest, float fltCoverage)
        {
            //Create the highlight brush
            using (Brush brHighlight = new SolidBrush(Color.FromArgb(75, 255, 255, 255)))
            {   //Reduce the height of the default area
                Rectangle rectUse = rectDest;
                // Keeps only the top band; 40 high at 0.4 gives 16, truncated toward zero.
                rectUse.Height = (int)(rectUse.Height * fltCoverage);
                gSurface.FillRectangle(brHighlight, rectUse);
            }
        }

        void DrawGloss_Rounded(Graphics gSurface, Rectangle rectDest, int intRounding, float fltCoverage)
        {
            //Create the highlight brush
            Rectangle rectUse = rectDest;
            // Insets every side by half the rounding, at least 1, before cutting the height.
            // Rounding 10 on a 100x40 rectangle at the origin gives (5,5,90,30), then a height of
            // 12.
            int intOffsetX = Math.Max(1, intRounding / 2);
            int intOffsetY = Math.Max(1, intRounding / 2);
            rectUse.Inflate(-1 * intOffsetX, -1 * intOffsetY);
            rectUse.Height = (int)(rectUse.Height * fltCoverage);

            using (GraphicsPath gpShape = SharedShapes.CreateRoundRectangle(rectUse, intRounding))
            {
                using (Brush brHighlight = new SolidBrush(Color.FromArgb(75, 255, 255, 255)))
                {
                    gSurface.FillPath(brHighlight, gpShape);
                }
            }
        }
        #endregion

        /// <summary>
        /// Described the types of gloss this object supports.
        /// </summary>
        public enum GlossEffect
        {
            Curved,
            Linear,
            Bubble
        }
    }
}
