using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelmeLio.Core.Rendering.Shapes
{
    /// <summary>
    /// Implements a shape class that derives from the class DrawingSurface.
    /// This class implements a rounded rectangle in the Drawing Surface.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Box : DrawingSurface
    {
        #region Constructors
        /// <summary>
        /// Represents the default constructor for this class.
        /// </summary>
        public Box(int intWidth, int intHeight)
            : base(intWidth, intHeight)
        {
        }
        #endregion

        #region Destructor
        ///<summary>
        ///Releases the unmanaged resources used by the MyObj and optionally releases the managed resources.
        ///</summary> 
        ///<param name="bManual">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool bManual)
        {
            base.Dispose(bManual);
        }
        #endregion

        #region Interface

        /// <summary>
        /// Gets or sets an <see cref="int"/> property that represents the radius of the rounded corners on this box shape.
        /// </summary>
        public int CornerRound
        {
            get
            {   //Have no error checking here, will happen when the shape is created
                return m_intCornerRound;
            }
            set
            {   //Have no error checking here, will happen when the shape is created
                // A real change discards the cached outline and image, so the next Image read
                // redraws with the new corners.
                if (!Object.Equals(m_intCornerRound, value))
                {
                    MarkForRender();
                    m_intCornerRound = value;
                }
            }
        }

        /// <summary>
        /// Helper function that returns a <see cref="GraphicsPath">shape</see> that represents the
        /// outline of this <see cref="DrawingSurface"/> object.
        /// </summary>
        /// <param name="rectDest"></param>
        /// <returns></returns>
        protected internal override GraphicsPath CreateDrawingShape(Rectangle rectDest)
        {
            Rectangle rectCurrent = rectDest;

            //Only Box and Title use their own rectangle, 
            //other shapes use the space for borders.
            if (this.BorderWidth > 0)
            {
                // The outline shrinks by half the border width on every side. BorderWidth 4 turns
                // a 100x40 rect into 96x36 at (2,2), and the center-aligned pen reaches back to
                // the outer edge. Integer division makes widths 3 and 2 shrink by the same 1
                // pixel.
                rectCurrent.Inflate(-1 * (this.BorderWidth / 2), -1 * (this.BorderWidth / 2));
            }

            return SharedShapes.CreateRoundRectangle(rectCurrent, this.CornerRound);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Overriden method that clips the drawing surface.
        /// </summary>
        /// <param name="gSurface"></param>
        protected override void OnBeginEffects(Graphics gSurface)
        {
            if (this.CornerRound > 0)
            {   //Clip the outside border, no need if the border is only square
                // Effects are clipped to the rounded outline so they don't paint into the corners
                // outside the curve. OnEndEffects in the base resets this clip before the border
                // is drawn.
                gSurface.Clip = new Region(this.GetDrawingShape(gSurface));
            }
            return;
        }
        #endregion

        #region Data Model
        /// <summary>
        /// The value is passed to CreateRoundRectangle as the size of each corner arc's bounding
        /// box.
        /// </summary>
        int m_intCornerRound = 10;
        #endregion
    }
}
