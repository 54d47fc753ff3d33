/*
 * Extends container access with keyed lookup and a key-value Add, with KeyType describing the
 * keys.
 */
using System;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Interface
{
    public interface IContainerAccessorDictionary : IContainerAccessor
    {
        TypeMeta KeyType { get; }

        Object Item (Object objContainer, Object objKey);
        void Add(Object objContainer, Object objKey, Object objValue);
    }
}
