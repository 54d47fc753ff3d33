/*
 * Handles arrays by collecting items in an ArrayList rather than the array type itself:
 * CreateInstance, Add, Item and Count all act on an ArrayList, while ItemType keeps the element
 * type passed in. Reading works on any enumerable, so items can be fetched from a real array, but
 * the indexed and counting members only recognise an ArrayList. Only the item constructor delegate
 * is built lazily and cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static WelmeLio.Core.Text.Serialisation.Accessor.Common.Compiled;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.ContainerAccessors.Specialised
    {
    /// <summary>
    /// An accessora ble to work with any object that supports IEnumerable and has
    /// a supporting 'Add(Item)' method and 'int Count' property.
    /// </summary>
    public class ArrayAccessor : IContainerAccessorList
        {
        #region Private Members and Constructor
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;
        private CreateObject _createObject;

        internal ArrayAccessor(ObjectAccessorCache objectAccessorCache, Type typeItem)
            {
            _objectAccessorCache = objectAccessorCache;
            // ListType reports ArrayList's meta, not the array type's.
            _typeMetaList = _objectAccessorCache.MetaCache[typeof(ArrayList)];
            _typeMetaItem = _objectAccessorCache.MetaCache[typeItem];
            }
        #endregion // Private Members and Constructor
        
        #region IContainerAccessor Members
        public ObjectAccessorCache Cache
            { get { return _objectAccessorCache; } }

        public TypeMeta ListType
            { get { return _typeMetaList; } }

        public TypeMeta ItemType
            { get { return _typeMetaItem; } }

        public virtual IEnumerable<object> FetchItems(object objContainer)
            {
            // if item can't be cast to generic IEnumerable approach, 
            // then try non-generic enumeration approach
            IEnumerable items = objContainer as IEnumerable;
            // Returns null when the object is not enumerable; a real array passes through as a
            // deferred object sequence.
            return items == null ? null : items.Cast<object>();
            }

        public object Item(object objContainer, int intIndex)
            {
            ArrayList list = objContainer as ArrayList;
            // Returns null for anything other than an ArrayList; an index outside the list throws
            // from the ArrayList indexer.
            return list == null ? null : list[intIndex];
            }

        public void Add(object objContainer, object objValue)
            {
            ArrayList list = objContainer as ArrayList;
            // A container that is not an ArrayList is silently ignored, and the value is not
            // checked against ItemType.
            if (list != null)
                {
                list.Add(objValue);
                }
            }

        public int Count(object objContainer)
            {
            ArrayList list = objContainer as ArrayList;
            // Returns 0 for anything that is not an ArrayList, including a real array.
            return list == null ? 0 : list.Count;
            }

        public object CreateInstance()
            {
            return new ArrayList();
            }

        public object CreateItemInstance()
            {
            // Compiled on the first call and cached, with EmptyContructor as the fallback, as in
            // ContainerAccessor.
            return (_createObject ?? (_createObject = Common.Compiled.CreateConstructor(_typeMetaItem.Type) ?? EmptyContructor))();
            }
        #endregion // IContainerAccessor Members
        }
    }
