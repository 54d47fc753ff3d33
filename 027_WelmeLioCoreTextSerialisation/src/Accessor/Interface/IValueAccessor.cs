/*
 * Reads and writes one named member of an untyped object, with ReturnType describing it;
 * AcessorHelper.CreateContainer gives null for members whose ReadOnly is true.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IValueAccessor
    {
        ObjectAccessorCache Cache { get; }
         string Name {get;}

        TypeMeta ReturnType { get; }
        bool ReadOnly { get; }

        Object GetValue(object objSource);
        Object SetValue(Object objTarget, Object objValue);
        Object SetValueConvert(Object objTarget, Object objValue);
        Object EnterValue(Object objTarget);
    }
}
