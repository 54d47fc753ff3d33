/*
 * Contract for reaching an object's members by name, enumerable over its value accessors, and able
 * to create instances of ObjectType.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IObjectAccessor : IAccessor, IEnumerable<IValueAccessor>
    {
        TypeMeta ObjectType { get;}
        Object CreateInstance();
        IValueAccessor this[String strName] { get;}
        IValueAccessor GetAccessor(String strName);
        bool HasAccessor(String strName);
    }

}
