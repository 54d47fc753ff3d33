/*
 * Presents a StringDictionary to the serialiser as a dictionary with string keys and string
 * values, with type descriptions taken from the cache at construction. FetchItems yields the
 * dictionary's own DictionaryEntry pairs, and the two-argument Add accepts such a pair back. A
 * container of another type gives null, zero or no items, and nothing is added to it.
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
    public class DictionaryStringAccessor : IContainerAccessorDictionary
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        private readonly TypeMeta _typeMetaItem;
        
        internal DictionaryStringAccessor(ObjectAccessorCache objectAccessorCache)
        {
            _objectAccessorCache = objectAccessorCache;
            // ItemType and KeyType share the string TypeMeta.
            _typeMetaList = _objectAccessorCache.MetaCache[typeof(StringDictionary)];
            _typeMetaItem = _objectAccessorCache.MetaCache[typeof(string)];
          }
        public ObjectAccessorCache Cache => _objectAccessorCache;
        public TypeMeta ListType => _typeMetaList;
        public TypeMeta ItemType => _typeMetaItem;
        public TypeMeta KeyType => _typeMetaItem;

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
            StringDictionary strInstance= objContainer as StringDictionary;

            if (strInstance != null)
            {
                // StringDictionary stores keys in lower case, so a key added as "Name" comes back
                // as "name".
                foreach (DictionaryEntry entry in strInstance)
                {
                    yield return entry;
                }
            }
        }

        public object Item(object objContainer, object objKey)
        {
            StringDictionary strInstance = objContainer as StringDictionary;

            if (strInstance != null)
            {
                // Lookup ignores case and returns null for a missing key; a key that isn't a
                // string throws InvalidCastException.
                return strInstance[(string)objKey];
            }

            return null;
        }

        public void Add(object objContainer, object objKey, object objValue)
        {
            StringDictionary strInstance = objContainer as StringDictionary;

            if (strInstance != null)
            {
                // Keys compare without case, so adding "NAME" after "Name" throws
                // ArgumentException, and a null key throws ArgumentNullException.
                strInstance.Add((string)objKey, (string)objValue);
            }
        }

        public void Add(object objContainer, object objValue)
        {
            StringDictionary strInstance = objContainer as StringDictionary;

            // Anything other than a DictionaryEntry is ignored.
            if(strInstance != null && objValue is DictionaryEntry)
            {
                DictionaryEntry dcEntry = (DictionaryEntry)objValue;
                strInstance.Add((string)dcEntry.Key, (string)dcEntry.Value); 
            }       
        }

        public int Count(object objContainer)
        {
            StringDictionary strInstance = objContainer as StringDictionary;

            if (strInstance != null)
            {
                return strInstance.Count; 
            }

            return 0;
        }
    }

}
