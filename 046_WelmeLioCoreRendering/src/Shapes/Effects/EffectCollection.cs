using System;
using System.Collections.Generic;

using WelmeLio.Core.Rendering.Shapes;

namespace WelmeLio.Core.Rendering.Shapes.Effects
{
    /// <summary>
    /// A collection of Effects to be applied to a <see cref="DrawingSurface"/>
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public class EffectCollection
    {
        #region Constructors
        /// <summary>
        /// This constructor is protected, and not  accessed by the user directly.
        /// </summary>
        /// <param name="dsOwner"></param>
        internal EffectCollection(DrawingSurface dsOwner)
        {
            // Every effect added through this collection gets this surface as its Owner.
            this.m_dsOwner = dsOwner;
        }
        #endregion

        #region Intrinsic Properties
        /// <summary>
        /// The number of effects in this collection. This value is READ ONLY.
        /// </summary>
        public int Count
        {
            get
            {
                return m_lstEffects.Count;
            }
        }
        #endregion

        #region Action

        /// <summary>
        /// This function is used to add an <see cref="Effect"/> to the <see cref="DrawingSurface"/>.
        /// </summary>
        /// <param name="eftAdd"></param>
        public void Add(Effect eftAdd)
        {
            //Set the owner of the effect
            eftAdd._Owner = this.m_dsOwner;
            // Adding one effect to two collections leaves its Owner pointing at the last surface.
            // A null effect throws NullReferenceException before reaching the list.
            m_lstEffects.Add(eftAdd);
        }

        public void Remove(Effect eftRemove)
        {
            // The Owner is cleared even when the effect was not in the list.
            m_lstEffects.Remove(eftRemove);
            eftRemove._Owner = null;
        }
        #endregion

        #region Indexers
        public Effect this[int intIndex]
        {
            get
            {   //Let the list handle boundaries
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
                return m_lstEffects[intIndex];
            }
        }
        #endregion

        #region Data Model
        DrawingSurface m_dsOwner = null;
        /// <summary>
        /// Internal storage object for the collection of effects.
        /// </summary>
        List<Effect> m_lstEffects = new List<Effect>();
        #endregion
    }
}
