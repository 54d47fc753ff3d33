/*
 * Binds ContainerAccessor to single-item containers: a one-parameter Add receives each item, and
 * the indexer is called with an int position. All reflection and the choice of Add happen in the
 * base constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static WelmeLio.Core.Text.Serialisation.Accessor.Common.Compiled;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.ContainerAccessors
    {
    /// <summary>
    /// An accessora ble to work with any object that supports IEnumerable and has
    /// a supporting 'Add(Item)' method and 'int Count' property.
    /// </summary>
    public class ListAccessor : ContainerAccessor, IContainerAccessorList
        {
        #region Private Members and Constructor
        internal ListAccessor(ObjectAccessorCache objectAccessorCache, Type typeList)
            : base(objectAccessorCache, typeList)
            {
            }
        #endregion // Private Members and Constructor
        
        #region IContainerAccessorArray Members
        /// <summary>
        /// The int is boxed and passed to the get_Item delegate the base selected; no range check
        /// is made here, so bounds are left to the indexer.
        /// </summary>
        public object Item(object objContainer, int intIndex)
            { return ItemCaller(objContainer, intIndex); }
        #endregion // IContainerAccessorArray Members

        #region Overloaded Members
        /// <summary>
        /// Passes the item unconverted to the Add the base chose, whose parameter matched the
        /// list's first generic argument.
        /// </summary>
        public override void Add(object objContainer, object objItem)
            { AddCaller(objContainer, objItem); }

        /// <summary>
        /// Makes the base keep only one-parameter Add overloads and check parameter 0.
        /// </summary>
        protected override int NumberAddParameters
            { get { return 1; } }
        #endregion // Overloaded Members
        }
    }
