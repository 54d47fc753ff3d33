/*
 * Serves array-typed values through an ArrayList. Containers are created as ArrayList and every
 * read or write acts only on one, while ItemType comes from the element type given to the
 * constructor. Item instances are built with a compiled constructor for that element type, cached
 * on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using WelmeLio.Core.Text.SerialObject.Accessor.Common;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors.Specialised
{
    public class ArrayAccessor : IContainerAccessorList
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;

        private Compiled.CreateObject _createObject;

        public ObjectAccessorCache Cache => this._objectAccessorCache;

        public TypeMeta ListType => this._typeMetaList;
        public TypeMeta ItemType => this._typeMetaItem;

        internal ArrayAccessor(ObjectAccessorCache objectAccessorCache, Type typeItem)
        {
            this._objectAccessorCache = objectAccessorCache;
            // ListType describes ArrayList, not the array type itself.
            this._typeMetaList = this._objectAccessorCache.MetaCache[typeof(ArrayList)];
            this._typeMetaItem = this._objectAccessorCache.MetaCache[typeItem];
        }

        public virtual IEnumerable<object> FetchItems(object objContainer)
        {
            return objContainer is IEnumerable enumerable ? enumerable.Cast<object>() : null;
        }

        public object Item(object objContainer, int intIndex)
        {
            // A container that is not an ArrayList gives null here and 0 from Count, and Add
            // ignores it.
            return objContainer is ArrayList list ? list[intIndex] : null;
        }

        public void Add(object objContainer, object objValue)
        {
            if (objContainer is ArrayList list)
            {
                list.Add(objValue);
            }
        }

        public int Count(object objContainer)
        {
            return objContainer is ArrayList list ? list.Count : 0;
        }

        public object CreateInstance()
        {
            return new ArrayList();
        }

        public object CreateItemInstance()
        {
            if (this._createObject == null)
            {
                // Compiled once and reused; EmptyContructor makes later calls return null when the
                // element type has no usable constructor.
                this._createObject =
                    Compiled.CreateConstructor(this._typeMetaItem.Type) ?? Compiled.EmptyContructor;
            }

            return this._createObject();
        }
    }
}
