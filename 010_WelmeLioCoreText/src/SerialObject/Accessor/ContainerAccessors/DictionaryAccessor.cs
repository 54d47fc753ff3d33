/*
 * Adapts dictionary-like types whose Add takes a key and a value. Entries travel as
 * DictionaryEntry values: FetchItems yields them from any non-generic IDictionary, and Add unpacks
 * them into the compiled two-argument Add call. Key and value types come from the Add overload
 * chosen during base construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors
{
    public class DictionaryAccessor : ContainerAccessor, IContainerAccessorDictionary
    {
        private TypeMeta _typeMetaKey;

        internal DictionaryAccessor(ObjectAccessorCache objectAccessorCache, Type typeList) : base(
                                                                                                   objectAccessorCache
                                                                                                 , typeList)
        {
        }

        public TypeMeta KeyType => this._typeMetaKey;

        /// <summary>
        /// Being an iterator, this yields an empty sequence rather than null when the container is
        /// not an IDictionary.
        /// </summary>
        public override IEnumerable<object> FetchItems(object objContainer)
        {
            if (objContainer is IDictionary dictionary)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    yield return entry;
                }
            }
        }

        public object Item(object objContainer, object objKey)
        {
            return this.ItemCaller(objContainer, objKey);
        }

        /// <summary>
        /// Values that are not DictionaryEntry are ignored without error.
        /// </summary>
        public override void Add(object objContainer, object objKeyValuePair)
        {
            if (objKeyValuePair is DictionaryEntry pair)
            {
                this.Add(objContainer, pair);
            }
        }

        public void Add(object objContainer, DictionaryEntry dictionaryEntry)
        {
            // Entries with a null key are dropped instead of being passed to Add.
            if (dictionaryEntry.Key == null)
            {
                return;
            }

            this.AddCaller(objContainer, dictionaryEntry.Key, dictionaryEntry.Value);
        }

        public void Add(object objContainer, object objKey, object objValue)
        {
            if (objKey == null)
            {
                return;
            }

            this.AddCaller(objContainer, objKey, objValue);
        }

        protected override int NumberAddParameters => 2;

        /// <summary>
        /// Checks the key at position 0 here, then lets the base check the value at position 1. For
        /// Add(string, int) on a generic dictionary of string to int, both match, and only then is
        /// KeyType set to string.
        /// </summary>
        protected override TypeMeta ProcessAddParameters(ParameterInfo[] aParamInfos)
        {
            TypeMeta typeMeta = null;
            int ixPos = 0;

            ParameterInfo info = aParamInfos[ixPos];
            bool bFound = true;

            if (this.ListType.IsGeneric)
            {
                bFound = this.ListType.GetGenericType(ixPos) == info.ParameterType;
            }

            if (bFound)
            {
                typeMeta = base.ProcessAddParameters(aParamInfos);
                if (typeMeta != null)
                {
                    this._typeMetaKey = this.Cache.MetaCache[info.ParameterType];
                }
            }

            return typeMeta;
        }
    }
}
