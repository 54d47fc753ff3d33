using System;
using System.Drawing;

namespace WelmeLio.Core.Rendering.Shapes.Effects
{
    /// <summary>
    /// An asbtract class that represents the base implementation of all effects.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class Effect : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Represents the default constructor for this class.
        /// </summary>
        protected Effect()
        {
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
        }

        /// <summary>
        /// Represents a finalizer object that is called by the .Net Framework garbage collector class.
        /// The garbage collector checks for objects with active finalizers and calls them before releasing the resources.
        /// </summary>
        ~Effect()
        {
            //Call the overridden Dispose function with the manual dispose flag == false
            Dispose(false);
        }
        #endregion

        #region Intrinsic Properties

        /// <summary>
        /// Exports a <see cref="DrawingSurface"/> property that represents the canvas to which
        /// this effect is associated with. This property is read only and it's value is only
        /// set once this <see cref="Effect"/> is associated with a <see cref="DrawingSurface"/> with an
        /// [see cref="EffectsCollection"/>.Add component (or removed with the .Remove component).
        /// </summary>
        public DrawingSurface Owner
        {   //Should only have a getter
            // Null until the effect is added to a collection, and set back to null on Remove.
            get
            {
                return this.m_dsOwner;
            }
        }
        #endregion
        /// <summary>
        /// A public virtual function that must be defined by all dereived classes.
        /// This method renders an effect into the image referenced by the Graphics parameter.
        /// </summary>
        /// <param name="gSurface">A <see cref="Graphics"/> that indicates the image surface to which this effect will be applied to. The 
        /// graphics object will have the clip region protperly set before this call is made.</param>
        protected internal virtual void Apply(Graphics gSurface)
        {
        }

        
        /// <summary>
        /// Represents a common function used by inherited classes to recompute the fill color 
        /// whenever internal properties are changed.
        /// </summary>
        protected void MarkForRender()
        {
            // Before the effect is added to a surface, there is nothing to invalidate.
            if (this.m_dsOwner != null)
            {
                m_dsOwner.MarkForRender();
            }
        }

        /// <summary>
        /// Used to break existing links to the <See cref="DrawingSurface"/> that owns this fill.
        /// </summary>
        internal DrawingSurface _Owner
        {
            // Set only by EffectCollection.Add and Remove.
            set { m_dsOwner = value; }
        }

        /// <summary>
        /// Stored value that represents the owner of this effect.
        /// </summary>
        DrawingSurface m_dsOwner = null;
    }
}
