/*
 * Handles NameValueCollection containers, treating keys and values as strings, so KeyType and
 * ItemType are the same string TypeMeta. Entries move as DictionaryEntry values: they are built
 * from the collection's keys and their values when read, and unpacked into string arguments when
 * written. Containers of any other type read as empty or null and are ignored by Add.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors.Specialised
{
    public class DictionaryNameValueAccessor : IContainerAccessorDictionary
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;

        public ObjectAccessorCache Cache => this._objectAccessorCache;

        public TypeMeta ListType => this._typeMetaList;
        public TypeMeta ItemType => this._typeMetaItem;
        public TypeMeta KeyType => this._typeMetaItem;

        internal DictionaryNameValueAccessor(ObjectAccessorCache objectAccessorCache)
        {
            this._objectAccessorCache = objectAccessorCache;
            this._typeMetaList = this._objectAccessorCache.MetaCache[typeof(NameValueCollection)];
            this._typeMetaItem = this._objectAccessorCache.MetaCache[typeof(string)];
        }


        public object CreateInstance()
        {
            return new NameValueCollection();
        }

        public object CreateItemInstance()
        {
            return string.Empty;
        }

        public IEnumerable<object> FetchItems(object objContainer)
        {
            if (objContainer is NameValueCollection dictionaryContainer)
            {
                foreach (string key in dictionaryContainer.Keys)
                {
                    // The indexer joins all values stored under a key with commas, so a key added
                    // twice is fetched as one entry.
                    yield return new DictionaryEntry(key, dictionaryContainer[key]);
                }
            }
        }

        public object Item(object objContainer, object objKey)
        {
            // The key is cast to string, so a non-string key throws InvalidCastException. A
            // missing key gives null.
            return objContainer is NameValueCollection nameValueCollection ? nameValueCollection[(string) objKey]
                       : null;
        }

        public void Add(object objContainer, object objKey, object objValue)
        {
            if (objContainer is NameValueCollection nameValueCollection)
            {
                // NameValueCollection.Add appends to any existing values for the key rather than
                // replacing them.
                nameValueCollection.Add((string) objKey, (string) objValue);
            }
        }

        public void Add(object objContainer, object objValue)
        {
            // Values that are not DictionaryEntry are ignored. Non-string keys or values in an
            // entry throw InvalidCastException at the casts.
            if (objContainer is NameValueCollection dictionary && objValue is DictionaryEntry entry)
            {
                dictionary.Add((string) entry.Key, (string) entry.Value);
            }
        }

        public int Count(object objContainer)
        {
            return objContainer is NameValueCollection nameValueCollection ? nameValueCollection.Count : 0;
        }
    }
}
