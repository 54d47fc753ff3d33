/*
 * Presents a NameValueCollection to the serialiser as a dictionary with string keys and string
 * values, taking both type descriptions from the cache at construction. Items travel as
 * DictionaryEntry pairs: FetchItems yields one pair per key, and the two-argument Add accepts one
 * back. Every method tolerates a container of another type by returning null, zero or nothing and
 * by adding nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.Accessor.Common;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;

namespace WelmeLio.Core.Text.Serialisation.Accessor.ContainerAccessors.Specialised
{ 
    public class DictionaryNameValueAccessor : IContainerAccessorDictionary
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;
        
        internal DictionaryNameValueAccessor(ObjectAccessorCache objectAccessorCache)
        {
            _objectAccessorCache = objectAccessorCache;
            // The string TypeMeta serves as both ItemType and KeyType.
            _typeMetaList = _objectAccessorCache.MetaCache[typeof(NameValueCollection)];
            _typeMetaItem = _objectAccessorCache.MetaCache[typeof(string)];
          }
        public ObjectAccessorCache Cache => _objectAccessorCache;
        public TypeMeta ListType => _typeMetaList;
        public TypeMeta ItemType => _typeMetaItem;
        public TypeMeta KeyType => _typeMetaItem;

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
            NameValueCollection nmvInstance = objContainer as NameValueCollection;

            if (nmvInstance != null)
            {
                foreach (string key in nmvInstance.Keys)
                {
                    // The indexer joins multiple values with commas, so after Add("a","1") and
                    // Add("a","2") this yields a single entry ("a", "1,2").
                    yield return new DictionaryEntry(key, nmvInstance[key]);
                }
            }
        }

        public object Item(object objContainer, object objKey)
        {
            NameValueCollection nmvInstance = objContainer as NameValueCollection;

            if (nmvInstance != null)
            {
                // The key is cast to string, so a key of another type throws InvalidCastException.
                return nmvInstance[(string)objKey];
            }

            return null;
        }

        public void Add(object objContainer, object objKey, object objValue)
        {
            NameValueCollection nmvInstance = objContainer as NameValueCollection;

            if (nmvInstance != null)
            {
                // Adding to an existing key appends another value rather than replacing the old
                // one.
                nmvInstance.Add((string)objKey, (string)objValue);
            }
        }

        public void Add(object objContainer, object objValue)
        {
            NameValueCollection nmvInstance = objContainer as NameValueCollection;

            // A value that isn't a DictionaryEntry is skipped without error.
            if(nmvInstance != null && objValue is DictionaryEntry)
            {
                DictionaryEntry dcEntry = (DictionaryEntry)objValue;
                nmvInstance.Add((string)dcEntry.Key, (string)dcEntry.Value); 
            }       
        }

        public int Count(object objContainer)
        {
            NameValueCollection nmvInstance = objContainer as NameValueCollection;

            if(nmvInstance != null)
            {
                // Counts distinct keys, not values.
                return nmvInstance.Count;
            }

            return 0;
        }
    }

}
