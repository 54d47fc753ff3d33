using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

/// <summary>
/// Base accessor to a container object - typically we need to evaluate the TYPE of container (Array,List,Queue)
/// </summary>
public interface IContainerAccessor : IAccessor
{
    //were set in one place, readonly afterwards
    TypeMeta ListType
    {
        get;
    }

    //were set in one place, readonly afterwards
    TypeMeta ItemType
    {
        get;
    }

    /// <summary>
    /// Create an instance of the item, to be added recursively		
    /// </summary>
    object CreateInstance();

    /// <summary>
    /// Some containers will store items of a different type, then return
    /// an instance of that type, whereas ObjectAccessor uses ReturnType
    /// </summary>
    object CreateItemInstance();

    //first grab our container and add items - different type of container objects have different functions to store
    void Add(object objContainer, object objValue);
    int Count(object objContainer);
    IEnumerable<object> FetchItems(object objContainer);
}
