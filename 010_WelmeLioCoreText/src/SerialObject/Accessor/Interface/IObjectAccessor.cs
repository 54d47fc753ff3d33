using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.SerialObject.Accessor.Interface;

/// <summary>
/// Can be based on an object - or could be a dynamic wrapper
/// </summary>
public interface IObjectAccessor : IAccessor, IEnumerable<IValueAccessor>
{
    /// <summary>
    /// The type meta information for this accessor
    /// </summary>
    TypeMeta ObjectType
    {
        get;
    }

    /// <summary>
    /// access the stored value accessors for this object
    /// </summary>
    IValueAccessor this[string strName]
    {
        get;
    }

    //create an instance from the object class
    object CreateInstance();

    /// <summary>
    /// Return the accessor by the field name
    /// </summary>
    IValueAccessor GetAccessor(string strName);

    /// <summary>
    /// Have we got the accessor already 
    /// </summary>
    bool HasAccessor(string strName);
}
