using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using WelmeLio.Core.Rendering.Shapes.Fill;
using WelmeLio.Core.Rendering.Shapes.Effects;

namespace WelmeLio.Core.Rendering.Shapes
{
    /// <summary>
    /// Implementes a common class that represents a Drawing Surface for the creation of effects.
    /// This class is an abstract class that cannot be instantiated directly.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class DrawingSurface : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Represents a protected constructor for this class.
        /// This class cannot be instantiated independently.
        /// </summary>
        /// <param name="intWidth">An <see cref="int"/> representing the width of the image area that comprises the <see cref="DrawingSurface"/>.</param>
        /// <param name="intHeight">An <see cref="int"/> representing the width of the image area that comprises the <see cref="DrawingSurface"/>.</param>
        protected DrawingSurface(int intWidth, int intHeight)
        {
            // A width or height of zero or less is raised to 1, since a Bitmap cannot be built
            // with an empty size. For example, (0, 50) gives a 1x50 surface.
            this.m_rectDest = new Rectangle(0, 0, intWidth, intHeight);
            if (this.m_rectDest.Width <= 0)
            {
                this.m_rectDest.Width = 1;
            }
            if (this.m_rectDest.Height <= 0)
            {
                this.m_rectDest.Height = 1;
            }
        }
        #endregion

        #region Destructor
        ///<summary>
        ///Releases the unmanaged resources used by the MyObj and optionally releases the managed resources.
        ///</summary> 
        public void Dispose()
        {
            //Call the overridden Dispose function with the manual dispose flag == true
            Dispose(true);

            //Since this is a manual dispose, call the GC class to exclude the finalizer from the finalization queue to prevent the finalizer from executing. 
            //Because we have taken care of all the resources here, it is appropriate to cancel the finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Represents a common function that can be overriden to implement specific disposal rules.
        /// </summary>
        /// <param name="bManual"></param>
        protected virtual void Dispose(bool bManual)
        {
            // The cached path and image are released only on a manual dispose. The finalizer path
            // touches no other managed objects.
            if (bManual)
            {
                if (m_gpShape != null)
                {
                    m_gpShape.Dispose();
                    m_gpShape = null;
                }
                this.KillImage();
            }
        }

        /// <summary>
        /// Represents a finalizer object that is called by the .Net Framework garbage collector class.
        /// The garbage collector checks for objects with active finalizers and calls them before releasing the resources.
        /// </summary>
        ~DrawingSurface()
        {
            //Call the overridden Dispose function with the manual dispose flag == false
            Dispose(false);
        }
        #endregion

        #region Intrinsic Properties

        /// <summary>
        /// Represents the shape area of the DrawingSurface.
        /// This value is defined by the constructor, and cannot be changed.
        /// </summary>
        public Rectangle DrawingRect
        {   //This is really only needed for render
            get
            {
                // Set once in the constructor and never changed. Shapes, fills and effects all
                // size themselves from it.
                return m_rectDest;
            }
        }

        /// <summary>
        /// Represents a <see cref="Color"/> property that is expsed as the background color of the image.
        /// </summary>
        public Color PageColor
        {
            get
            {
                return m_colPage;
            }
            set
            {
                // Only a real change invalidates the cached image. The same pattern holds for
                // every setter below.
                if (!object.Equals(m_colPage, value))
                {
                    this.MarkForRender();
                    m_colPage = value;
                }
            }
        }

        /// <summary>
        /// An <see cref="int"/> that represents the with of the border to be applied to the drawing surface.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return this.m_intWidthBorder;
            }
            set
            {
                if (!object.Equals(m_intWidthBorder, value))
                {
                    this.MarkForRender();
                    m_intWidthBorder = value;
                }
            }
        }

        /// <summary>
        /// A <see cref="Color"/> that represents the color of the border on this Drawing surface.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return this.m_colBorder;
            }
            set
            {
                if (!object.Equals(m_colBorder, value))
                {
                    this.MarkForRender();
                    m_colBorder = value;
                }
            }
        }
        /// <summary>
        /// A <see cref="DashStyle"/> that represents the dash pattern to be used in a shapes border.
        /// </summary>
        public DashStyle BorderStyle
        {
            get
            {
                return this.m_dsStyleBorder;
            }
            set
            {
                if (!object.Equals(m_dsStyleBorder, value))
                {
                    this.MarkForRender();
                    m_dsStyleBorder = value;
                }
            }
        }

        /// <summary>
        /// A <see cref="bool"/> that exppses whether rendering should be smoothed or rough.
        /// </summary>
        public bool Smoothing
        {
            get
            {
                return this.m_bSmoothing;
            }
            set
            {
                if (!object.Equals(m_bSmoothing, value))
                {
                    this.MarkForRender();
                    m_bSmoothing = value;
                }
            }
        }

        /// <summary>
        /// Represents the <see cref="Fill" /> object that is used to define
        /// the interior of this <see cref="DrawingSurface " />.
        /// </summary>
        public Fill.Fill Background
        {
            get
            {
                return this.m_filBackground;

            }
            set
            {
                if (!Object.Equals(m_filBackground, value))
                {
                    this.MarkForRender();
                    // The old fill is detached so its later changes no longer invalidate this
                    // surface. The new one gets this surface as owner so its setters do. A fill
                    // has a single owner, so sharing one fill makes it point at the last surface
                    // assigned.
                    if (m_filBackground != null)
                    {
                        m_filBackground._Owner = null;
                    }
                    m_filBackground = value;
                    if (m_filBackground != null)
                    {
                        m_filBackground._Owner = this;
                    }
                }
            }
        }

        /// <summary>
        /// Provides access to the <see cref="EffectCollection">EffectsCollection</see> used for rendering.
        /// </summary>
        public EffectCollection Effects
        {
            get
            {
                // Created on first read. HaveEffects also treats an empty or never-created
                // collection as "no effects".
                if (m_ecEffects == null)
                {
                    m_ecEffects = new EffectCollection(this);
                }
                return m_ecEffects;
            }
        }

        /// <summary>
        /// Represents the <see cref="Image"/> that this object generates.
        /// </summary>
        public Image Image
        {   //Should only be named in this fashion- the call to create image might not work for all systems.
            get
            {
                // Cached until MarkForRender disposes it. A reference kept by a caller across a
                // setting change points at a disposed image.
                if (m_imgDest == null)
                {
                    m_imgDest = this.GenerateImage();
                }
                return m_imgDest;
            }
        }

        /// <summary>
        /// Creates a new object that is the current image. Use this function if you just need an image
        /// and do not intere to store the image for repeated future use.
        /// </summary>
        /// <returns></returns>
        public Image CreateImage()
        {
            // Builds a new bitmap on every call without caching it. The caller owns the result and
            // must dispose it.
            return this.GenerateImage();
        }
        #endregion

        #region Virtual Interface
        /// <summary>
        /// A protected virtual function that returns a <see cref="GraphicsPath"/> object that represents
        /// the outline of this <see cref="DrawingSurface"/> object.
        /// </summary>
        protected internal virtual GraphicsPath CreateDrawingShape(Rectangle rectDest)
        {
            // Returns null here, so drawable shapes must override it. The result feeds Region,
            // FillPath and DrawPath.
            return null;
        }

        /// <summary>
        /// Render the back part of the image
        /// </summary>
        /// <param name="gSurface"></param>
        protected virtual void OnRenderBack(Graphics gSurface)
        {
            if (this.m_filBackground != null)
            {   //Fill the display area
                m_filBackground.Apply(gSurface);
            }
        }

        /// <summary>
        /// Allows inheritors to clip or apply effects before the drawing effects are applied
        /// </summary>
        /// <param name="gSurface"></param>
        protected virtual void OnBeginEffects(Graphics gSurface)
        {
        }

        /// <summary>
        /// Allows inheritors to clip or apply effects after the drawing effects are applied
        /// </summary>
        /// <param name="gSurface"></param>
        protected virtual void OnEndEffects(Graphics gSurface)
        {
            // Drops whatever clip OnBeginEffects set, so the border drawn in OnRenderFore is not
            // cut off.
            gSurface.ResetClip();
        }

        /// <summary>
        /// Render the front of the Image
        /// (typically the border)
        /// </summary>
        /// <param name="gSurface"></param>
        protected virtual void OnRenderFore(Graphics gSurface)
        {
            if (this.BorderWidth > 0)
            {   //We use a system defined shape to allow more sharing of code between shapes
                using (Pen penBorder = new Pen(this.BorderColor, this.BorderWidth))
                {   //Use the center to make the drawn border on the outside of the shape
                    //If we only use the drawing shape, we will clip off 1/2 of the border as it will be interpreted as an interior border.
                    //To make this border actually be rendered on the outside of the shape we have to shrink the drawn shape by
                    //     half the width of the pen and make the shape still get displayed on the outside of the border.
                    //  The shrinkage of the drawing shape is handled by the CreateDrawingShape function
                    penBorder.Alignment = PenAlignment.Center;
                    penBorder.DashStyle = this.BorderStyle;
                    // The path belongs to the surface cache and must not be disposed here.
                    gSurface.DrawPath(penBorder, this.GetDrawingShape(gSurface));
                }
            }
            return;
        }
        #endregion

        protected internal GraphicsPath GetDrawingShape(Graphics gSurface)
        {
            if (m_gpShape == null)
            {   //We have to reset the surface to make sure the shape is created correctly.
                gSurface.ResetClip();
                // The path stays cached in m_gpShape until MarkForRender or Dispose, so every
                // stage of one render uses the same instance.
                m_gpShape = this.CreateDrawingShape(this.DrawingRect);
            }
            return m_gpShape;
        }
        protected internal void MarkForRender()
        {
            // Fills and effects call this through their Owner. Dropping both caches makes the next
            // Image read rebuild the outline and the bitmap.
            if (m_gpShape != null)
            {
                m_gpShape.Dispose();
                m_gpShape = null;
            }
            this.KillImage();
        }

        /// <summary>
        /// Represents the core shape-drawing routine.
        /// </summary>
        /// <returns></returns>
        private Image GenerateImage()
        {
            Image imgResult = null;
            Graphics gSurface = null;
            try
            {
                // ARGB keeps the alpha channel, so the area cleared by ClearBackground stays
                // transparent.
                imgResult = new Bitmap(m_rectDest.Width, m_rectDest.Height, PixelFormat.Format32bppArgb);
                gSurface = Graphics.FromImage(imgResult);
                if (m_bSmoothing)
                {
                    gSurface.SmoothingMode = SmoothingMode.HighQuality;
                    gSurface.CompositingMode = CompositingMode.SourceOver;
                    gSurface.CompositingQuality = CompositingQuality.HighQuality;
                }

                //Clear the background
                this.ClearBackground(gSurface);

                //Render the back part
                this.OnRenderBack(gSurface);

                //Apply effects
                if (this.HaveEffects())
                {
                    // Order matters: the back fill first, then effects inside the clip from
                    // OnBeginEffects, then the clip is reset and the border is drawn on top.
                    int intIndex = 0;
                    //Clip the outside border if needed
                    this.OnBeginEffects(gSurface);

                    // Effects are applied in insertion order, so later ones paint over earlier
                    // ones.
                    for (intIndex = 0; intIndex < m_ecEffects.Count; intIndex++)
                    {   //Make sure we have an object
                        m_ecEffects[intIndex].Apply(gSurface);
                    }
                    this.OnEndEffects(gSurface);
                }

                //Render the front part
                OnRenderFore(gSurface);

                gSurface.Flush(FlushIntention.Flush);
            }
            catch (Exception)
            {
            }
            finally
            {   //If this is not done, we will not commit the image to memory which can cause a crash, or create errors
                if (gSurface != null)
                {
                    gSurface.Dispose();
                    gSurface = null;
                }
            }
            // This is null only when the Bitmap itself could not be created. A failure after that
            // returns the image as drawn so far.
            return imgResult;
        }

        private void ClearBackground(Graphics gSurface)
        {
            // Alpha is forced to 0, so the page area is fully transparent and keeps only the RGB
            // of PageColor. White becomes (0,255,255,255).
            using (SolidBrush objBrush = new SolidBrush(Color.FromArgb(0, m_colPage)))
            {
                gSurface.FillRectangle(objBrush, this.m_rectDest);
            }
        }
        private bool HaveEffects()
        {
            // With no effects, OnBeginEffects and OnEndEffects are not called at all.
            return (m_ecEffects != null && m_ecEffects.Count > 0);
        }
        private void KillImage()
        {
            if (m_imgDest != null)
            {   //Hm.. have a problem, if we do something that doesn't cause a color change or a 
                // size change, can cause crash for some image types.
                m_imgDest.Dispose();
                m_imgDest = null;
            }
        }
        /// <summary>
        /// Replaced in the constructor with the clamped size.
        /// </summary>
        Rectangle m_rectDest = new Rectangle(0, 0, 0, 0);
        Color m_colPage = Color.White;
        Image m_imgDest = null;
        int m_intWidthBorder = 1;
        Color m_colBorder = Color.DarkGray;
        DashStyle m_dsStyleBorder = DashStyle.Solid;
        bool m_bSmoothing = true;
        Fill.Fill m_filBackground = null;
        EffectCollection m_ecEffects = null;
        GraphicsPath m_gpShape = null;
    }
}
