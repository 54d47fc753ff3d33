/*
 * Contract for handling a collection through untyped objects: create an empty container or item,
 * enumerate or count its items, and append one item.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IContainerAccessor : IAccessor
    {
        TypeMeta ListType { get; }
        TypeMeta ItemType { get; }
        Object CreateInstance();
        Object CreateItemInstance();
        IEnumerable<Object> FetchItems(Object objContainer);
        int Count(Object objContainer);
        void Add(Object objContainer, Object objValue);
    }
}
