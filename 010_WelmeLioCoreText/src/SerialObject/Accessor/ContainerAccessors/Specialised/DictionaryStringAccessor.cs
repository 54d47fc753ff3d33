/*
 * Handles StringDictionary containers with string keys and values, exposing the same string
 * TypeMeta as both KeyType and ItemType. Entries are read as the DictionaryEntry values the
 * dictionary enumerates and written through its Add. Containers of any other type read as empty or
 * null and are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors.Specialised
{
    public class DictionaryStringAccessor : IContainerAccessorDictionary
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;

        public ObjectAccessorCache Cache => this._objectAccessorCache;

        public TypeMeta ListType => this._typeMetaList;
        public TypeMeta ItemType => this._typeMetaItem;
        public TypeMeta KeyType => this._typeMetaItem;

        internal DictionaryStringAccessor(ObjectAccessorCache objectAccessorCache)
        {
            this._objectAccessorCache = objectAccessorCache;
            this._typeMetaList = this._objectAccessorCache.MetaCache[typeof(StringDictionary)];
            this._typeMetaItem = this._objectAccessorCache.MetaCache[typeof(string)];
        }


        public object CreateInstance()
        {
            return new StringDictionary();
        }

        public object CreateItemInstance()
        {
            return string.Empty;
        }

        public IEnumerable<object> FetchItems(object objContainer)
        {
            if (objContainer is StringDictionary dictionaryContainer)
            {
                // StringDictionary stores keys in lower case, so fetched keys may differ in case
                // from those that were added.
                foreach (DictionaryEntry entry in dictionaryContainer)
                {
                    yield return entry;
                }
            }
        }

        public object Item(object objContainer, object objKey)
        {
            // A missing key gives null; a non-string key throws InvalidCastException at the cast.
            return objContainer is StringDictionary stringDictionary ? stringDictionary[(string) objKey] : null;
        }

        public void Add(object objContainer, object objKey, object objValue)
        {
            if (objContainer is StringDictionary stringDictionary)
            {
                // StringDictionary.Add throws ArgumentException when the key is already present,
                // including keys that differ only in case.
                stringDictionary.Add((string) objKey, (string) objValue);
            }
        }

        public void Add(object objContainer, object objValue)
        {
            // Values that are not DictionaryEntry are skipped; an entry with a non-string key or
            // value throws at the casts.
            if (objContainer is StringDictionary dictionary && objValue is DictionaryEntry entry)
            {
                dictionary.Add((string) entry.Key, (string) entry.Value);
            }
        }

        public int Count(object objContainer)
        {
            return objContainer is StringDictionary stringDictionary ? stringDictionary.Count : 0;
        }
    }
}
