using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using WelmeLio.Core.Rendering.ColorControl.Extensions;

namespace WelmeLio.Core.Rendering.Shapes.Fill
{
    /// <summary>
    /// An abstract class that implements the common base functionality for all fills used by this library.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Fill
    {
        /// <summary>
        /// Represents the <see cref="DrawingSurface"/> that owns this fill.
        /// This property is null if this object has not been associated with a Drawing Surface.
        /// </summary>
        public DrawingSurface Owner
        {
            get
            {
                return this.m_dsOwner;
            }
        }
        /// <summary>
        /// A <see cref="Color">color</see> property that defines the main color setting for this fill.
        /// This is the default color used.
        /// </summary>
        public Color BackColor
        {
            get
            {
                return m_colBack;
            }
            set
            {
                if (!Object.Equals(m_colBack, value))
                {
                    // When attached, a real change invalidates the owner's cached image.
                    this.MarkForRender();
                    m_colBack = value;
                }
            }
        }

        /// <summary>
        /// Represents a common virtul function that must be defined by all inheritors.
        /// This method applies the operation of this fill generator on the surface
        /// represented by the given <see cref="Graphics"/> variable.
        /// </summary>
        /// <param name="gSurface">A <see cref="Graphics"/> object that identifies the image that will be filled.
        /// A clip region <em>must</em> be properly established before calling this function.</param>
        protected internal virtual void Apply(Graphics gSurface)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="colBack"></param>
        protected Fill(Color colBack)
        {
            // No owner exists yet during construction, so MarkForRender has no effect here.
            this.BackColor = colBack;
        }

        /// <summary>
        /// Represents a common function used by inherited classes to recompute the fill color 
        /// whenever internal properties are changed.
        /// </summary>
        protected void MarkForRender()
        {
            // A fill not yet assigned to a surface has nothing to invalidate.
            if (this.m_dsOwner != null)
            {
                m_dsOwner.MarkForRender();
            }
        }
        Color m_colBack = Color.LightGray;

        /// <summary>
        /// Used to break existing links to the <See cref="DrawingSurface"/> that owns this fill.
        /// </summary>
        internal DrawingSurface _Owner
        {
            // Set only by DrawingSurface.Background, which keeps the fill and surface links in
            // step.
            set { m_dsOwner = value; }
        }
        DrawingSurface m_dsOwner = null;
    }

    /// <summary>
    /// Implements a fill class that creates a flat bar..
    /// </summary>
    public class Flat : Fill
    {
        /// <summary>
        /// Implements a constructor for this object.
        /// <param name="colBack">The <see cref="Color"/> value that defines the background color for this fill.</param></param>
        /// </summary>
        public Flat(Color colBack) : 
            base(colBack)
        {
        }

        /// <summary>
        /// Protected override that implements the apply function for this fill.
        /// </summary>
        /// <param name="gSurface">An Image Surfce</param>
        protected internal override void Apply(Graphics gSurface)
        {   //Just fill the entire surface
            // Paints only inside the owner's outline. Owner is set whenever this runs from
            // OnRenderBack.
            using (SolidBrush objBrush = new SolidBrush(this.BackColor))
            {
                gSurface.FillPath(objBrush, this.Owner.GetDrawingShape(gSurface));
            }
        }
    }

    /// <summary>
    /// Implements a rounded fill class.
    /// </summary>
    public class Rounded : Fill
    {
        #region Constructors & Destructors
        /// <summary>
        /// Constructor with color only - defaults to vertical contrast.
        /// <param name="colBack">The <see cref="Color"/> value that defines the main color of this object.</param></param>
        /// </summary>
        public Rounded(Color colBack) :
            base(colBack)
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="colBack">The <see cref="Color"/> value that defines the main color of this object.</param></param>
        public Rounded(Color colBack, float fltAngle)
            : this(colBack, fltAngle, 0.6f, LinearGradientMode.Vertical)
        {
        }
        public Rounded(Color colBack, float fltAngle, float fltContrast)
            : this(colBack, fltAngle, fltContrast, LinearGradientMode.Vertical)
        {
        }
        /// <summary>
        /// Angle and Contrast go through their setters, so constructor arguments are clamped to
        /// 0..1 too.
        /// </summary>
        public Rounded(Color colBack, float fltAngle, float fltContrast, LinearGradientMode lgmDirection)
            : base(colBack)
        {
            this.Angle = fltAngle;
            this.Contrast = fltContrast;
            this.Direction = lgmDirection;
        }
        #endregion

        #region Model
        /// <summary>
        /// This property describes the angle of the light source.
        /// It should vary from 0 - 1, representing the start angle of the light ->
        /// so 0.5 means the light comes from 45 degrees above the horizontal (vertically from the top edge), to 45 degrees from the bottom.
        /// </summary>
        public float Angle
        {
            get
            {
                return m_fltAngle;
            }
            set
            {   //Make sure the value is within bounds
                // Clamped to 0..1. For example, 1.5 becomes 1 and -0.2 becomes 0.
                value = (value > 1.0f) ? 1.0f : (value < 0.0f) ? 0.0f : value;
                if (!Object.Equals(this.m_fltAngle, value))
                {
                    this.MarkForRender();
                    this.m_fltAngle = value;
                }
            }
        }

        /// <summary>
        /// Represents the contrast
        /// </summary>
        public float Contrast
        {
            get
            {
                return m_fltContrast;
            }
            set
            {   //Make sure the value is within bounds
                value = (value > 1.0f) ? 1.0f : (value < 0.0f) ? 0.0f : value;
                if (!Object.Equals(this.m_fltContrast, value))
                {
                    this.MarkForRender();
                    this.m_fltContrast = value;
                }
            }
        }

        /// <summary>
        /// Represents the direction the light for this object.
        /// </summary>
        public LinearGradientMode Direction
        {
            get
            {
                return m_lgmDirection;
            }
            set
            {
                if (!Object.Equals(this.m_lgmDirection, value))
                {
                    this.MarkForRender();
                    this.m_lgmDirection = value;
                }
            }
        }

        float m_fltAngle = 0.5f;
        float m_fltContrast = 0.6f;
        LinearGradientMode m_lgmDirection = LinearGradientMode.Vertical;
        #endregion

        #region Event Handlers
        /// <summary>
        /// Event handler that renders the shape using rounded gradients.
        /// </summary>
        /// <param name="gSurface"></param>
        protected internal override void Apply(Graphics gSurface)
        {   //Just fill the entire surface
            // Both calls return the same cached path, so the brush bounds match the filled area.
            using (Brush brBrush = this.CreateShadeBrush_Smooth(this.Owner.GetDrawingShape(gSurface)))
            {
                gSurface.FillPath(brBrush, this.Owner.GetDrawingShape(gSurface));
            }
        }
        #endregion

        #region Helper Routines
        /// <summary>
        /// Represents a utility function used to create the shade gradient used to blend the fill with a fill colors.
        /// </summary>
        /// <param name="gpSource"></param>
        /// <returns></returns>
        private Brush CreateShadeBrush_Smooth(GraphicsPath gpSource)
        {
            // Four stops give dark, highlight, highlight, dark along the gradient direction.
            ColorBlend cbColor = new ColorBlend(4);
            LinearGradientBrush lgbColor = new LinearGradientBrush(
                gpSource.GetBounds(),
                this.BackColor,
                this.BackColor,
                this.m_lgmDirection);

            //Create sequence (every degree)
            //  That means 45 pixels is equal to one loop of our lighting effect.
            float fltHighlight = (1.0f - m_fltContrast) * .05f;
            // With Contrast 0.6 and Angle 0.5, fltHighlight = 0.4·0.05 = 0.02. The highlight stops
            // then sit at 0.01 + 0.98·0.5 = 0.5 and 0.52. Contrast 1 makes both stops coincide.
            cbColor.Positions[0] = 0;
            cbColor.Colors[0] = this.BackColor.DarkenHSL(0.6f * m_fltAngle);

            //For first highlight
            cbColor.Positions[1] = fltHighlight / 2 + (1.0f - fltHighlight) * m_fltAngle;
            cbColor.Colors[1] = this.BackColor.LightenHSL(m_fltContrast * 1.0f);

            //for second highlight
            cbColor.Positions[2] = Math.Min(1.0f, cbColor.Positions[1] + fltHighlight);
            cbColor.Colors[2] = this.BackColor.LightenHSL(m_fltContrast * 1.0f);

            // ColorBlend positions must start at 0 and end at 1, or assigning InterpolationColors
            // throws.
            cbColor.Positions[3] = 1;
            cbColor.Colors[3] = this.BackColor.DarkenHSL(0.6f * (1 - m_fltAngle));

            lgbColor.InterpolationColors = cbColor;

            // The caller disposes the brush. Apply does this with a using block.
            return lgbColor;
        }
        #endregion

    }
}
